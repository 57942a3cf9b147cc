using System;
using System.IO;
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Shops.Currencies;
using IdleGame.Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Idle
{
    /// <summary>
    /// Playing the idle game's start (examples/IdleGame) from a test, as a player of the typed start would: a fresh
    /// world, clicks, keys, and reading what the game shows. Used by the test classes through
    /// <c>using static Tests.Idle.IdlePlay;</c>.
    /// </summary>
    internal static class IdlePlay
    {
        /// <summary>
        /// A fresh world with its data folder (a new temp folder unless one is given) and the first save slot;
        /// returns that folder.
        /// </summary>
        public static string FreshWorld(string folder = null)
        {
            Host.Reset();
            folder ??= Path.Combine(Path.GetTempPath(), "idle-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Host.PersistentDataPath = folder;
            SaveFileIO.SaveId = 1;
            return folder;
        }

        /// <summary>A fresh world (see <see cref="FreshWorld"/>) on the welcome screen after <paramref name="wait"/> seconds.</summary>
        public static string Welcome(string folder = null, float wait = 0.2f)
        {
            folder = FreshWorld(folder);
            IdleScenes.Register();
            SceneManager.LoadScene("WelcomeScene");
            Host.Run(wait);
            return folder;
        }

        /// <summary>The welcome screen (see <see cref="Welcome"/>), then the first save slot's game.</summary>
        public static string NewGame(string folder = null, float welcomeWait = 0.2f)
        {
            folder = Welcome(folder, welcomeWait);
            Click("SaveMenuEntry(Clone)#1/PlayButton");
            Host.Run(1f);
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            return folder;
        }

        /// <summary>A click on the object named so (see Host.Click), which must reach a handler, then a frame.</summary>
        public static void Click(string target)
        {
            Assert.True(Host.Click(target), "click " + target);
            Host.Step();
        }

        /// <summary>A key pressed for a frame and released for a frame, with a modifier held along if one is given.</summary>
        public static void Key(KeyCode key, KeyCode modifier = KeyCode.None)
        {
            if (modifier != KeyCode.None) Host.KeyDown(modifier);
            Host.KeyDown(key);
            Host.Step();
            Host.KeyUp(key);
            if (modifier != KeyCode.None) Host.KeyUp(modifier);
            Host.Step();
        }

        /// <summary>The TMP text of the object found at the path.</summary>
        public static string Text(string path) => GameObject.Find(path).GetComponent<TMP_Text>().text;

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        public static DustSO Dust(DustTypeId id) => Find<DustManager>().GetDustSOById(id);

        public static ICurrencyContainer CurrencyContainer(CurrencyId id) => Find<CurrencyManager>().GetCurrencyContainer(id);

        /// <summary>The amount held of a currency.</summary>
        public static double Currency(CurrencyId id) => CurrencyContainer(id).CurrencyAmount;
    }
}
