/*
 * Fills the grid with one LevelItem per level of the world in ChooseLevelArguments.selectedWorld,
 * and enables only AVAILABLE levels. A click stores the world, the index and hasNext in static
 * LevelArguments fields and asks the TransitionManager to load that level.
 */
using System;
using UnityEngine;

public class LevelsGrid : MonoBehaviour
{

    public GameObject levelSelectItem;
    public TransitionManager transitionManager;

    private readonly String LevelChooseManagerName = "LevelChooseManager";

    private Game game;
    private bool levelSelected;

    void Start()
    {
        World world = ChooseLevelArguments.selectedWorld;
        int worldLevelsCount = world.GetLevelsCount();

        Debug.Log("World selected: " + world.GetName());

        for (int i = 0; i < worldLevelsCount; i++)
        {
            // Copied on each iteration so every click delegate captures its own index rather than
            // the shared loop variable.
            int levelIndex = i;
            // False only for the last level, e.g. index 9 of 10.
            bool hasNext = levelIndex < worldLevelsCount - 1;
            LevelStatus levelStatus = world.GetLevelStatus(i);
            String title = GetTitleForIndex(i);
            bool interactable = levelStatus == LevelStatus.AVAILABLE;

            LevelItem levelItem = Instantiate(levelSelectItem, transform).GetComponent<LevelItem>();
            levelItem.SetTitle(title);
            levelItem.SetInteractable(interactable);
            levelItem.SetOnClickListener(delegate
            {
                // The flag is never reset, so only the first click on any item of this grid starts
                // a transition.
                if (!levelSelected)
                {
                    levelSelected = true;
                    SelectLevel(world, levelIndex, hasNext);
                    
                    // Play menu-button sound on click
                    SoundManager.PlayOnce(Audio.UI_BUTTON_CLICK);
                }
            });
        }
    }

    private void SelectLevel(World world, int index, bool hasNext)
    {
        Debug.LogFormat("Selecting level. World: {0}, index: {1}, has next: {2}", world.GetName(), index, hasNext);

        LevelArguments.world = world;
        LevelArguments.levelIndex = index;
        LevelArguments.hasNext = hasNext;

        transitionManager.GoToLevel(world, index);
    }

    private String GetTitleForIndex(int index) {
        // Pads the one-based number to two digits: index 0 gives "01", index 9 gives "10".
        return (index + 1) < 10 ? "0" + (index + 1) : "" + (index + 1);
    }
}
