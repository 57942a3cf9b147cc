// The idle game's start: Unity's part for it. It registers the two scenes, routes the `console` command to
// the game's debug console, and runs the command loop from the welcome screen. Saves and settings go to
// $GAME_DATA_PATH (else the host's data folder); $IDLE_API_URL points the game's web calls at a server.
using IngameDebugConsole;
using UnityEngine;

namespace IdleGame.Example
{
    public static class IdleScenes
    {
        /// <summary>Registers the scene builders (the game loads "WelcomeScene" and "MainScene").</summary>
        public static void Register()
        {
            Host.RegisterScene("WelcomeScene", WelcomeScene.Build);
            Host.RegisterScene("MainScene", MainScene.Build);
            Host.Console = line =>
            {
                DebugLogConsole.ExecuteCommand(line);
                return "ran " + line;
            };
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            IdleScenes.Register();
            Host.Main("WelcomeScene", args);
        }
    }
}
