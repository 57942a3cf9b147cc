// The platformer's start: registers the scenes (Unity's part: their objects and wiring), then runs
// the command loop of the engine stand-in on standard input. PlayerPrefs live in $GAME_DATA_PATH if set.
using UnityEngine;

namespace PlatformerExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            PlatformerScenes.Register();
            Host.Main("Scenes/Main", args);
        }
    }
}
