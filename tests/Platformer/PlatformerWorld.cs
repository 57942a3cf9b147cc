using System;
using System.IO;
using PlatformerExample;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Platformer
{
    /// <summary>A fresh world for the platformer's tests: the engine reset, a data folder, the output caught, the scenes registered.</summary>
    internal static class PlatformerWorld
    {
        /// <summary>Starts a fresh world on the data folder (a new one unless given); returns what the game prints.</summary>
        public static StringWriter Fresh(string dataFolder = null)
        {
            Host.Reset();
            Host.PersistentDataPath = dataFolder ?? NewFolder();
            var output = new StringWriter();
            Host.Out = output;
            PlatformerScenes.Register();
            return output;
        }

        /// <summary>The text of the UI Text on the active object named so.</summary>
        public static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "platformer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
