/*
 * Refreshes world data in its own Game instance on Awake, calls
 * AnalyticsManager.EnterWorldChooserScreen, and gives that instance's world list to GetWorlds
 * callers.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldChooser : MonoBehaviour
{

    private Game game = new Game();

    void Awake()
    {
        game.RefreshWorldsInfo();
        AnalyticsManager.EnterWorldChooserScreen();
    }

    /** 
     * A method for item instantiation
     */
    public IList<World> GetWorlds()
    {
        return game.GetWorlds();
    }
}
