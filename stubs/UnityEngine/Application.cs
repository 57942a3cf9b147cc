// Stand-in for UnityEngine's Application (and RuntimePlatform, SystemLanguage): facts about the
// running player, the data folder, Quit and OpenURL (both print what they do), and log events.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6,
        Czech = 7, Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13,
        French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20,
        Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static string dataFolder;

        // Name of the running program (the example's assembly), used for the default data folder.
        public static string productName
        {
            get { return (Assembly.GetEntryAssembly()?.GetName().Name) ?? "Game"; }
        }

        public static string companyName { get { return "DefaultCompany"; } }
        public static string identifier { get { return "com." + companyName + "." + productName; } }
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;

        // Where the player keeps its data (PlayerPrefs, saves): Host.PersistentDataPath sets it;
        // else $GAME_DATA_PATH; else ~/.local/share/UnityGames/<productName>.
        public static string persistentDataPath
        {
            get
            {
                if (dataFolder == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    dataFolder = !string.IsNullOrEmpty(env) ? env : Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "UnityGames", productName);
                }
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
        }

        internal static void SetPersistentDataPath(string path) { dataFolder = path; }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        internal static bool quitRequested;

        public static void Quit()
        {
            Host.Out.WriteLine("[quit]");
            quitRequested = true;
        }

        public static void OpenURL(string url) { Host.Out.WriteLine("[open url] " + url); }

        static bool raising;   // a handler that logs does not raise the event again

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (raising) return;
            raising = true;
            try
            {
                // A handler that throws is logged (not raised again) and the others still run, as in Unity.
                foreach (LogCallback handler in logMessageReceived?.GetInvocationList() ?? new Delegate[0])
                {
                    try { handler(condition, stackTrace, type); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            finally { raising = false; }
        }

        internal static void ClearEvents() { logMessageReceived = null; }
    }
}
