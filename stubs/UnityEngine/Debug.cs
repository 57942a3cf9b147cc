// Stand-in for UnityEngine's Debug (and ILogger, LogType): messages print to Host.Out as
// "[log] ...", "[warning] ...", "[error] ..." (and to Player.log in the data folder, as a player does);
// errors and exceptions are also kept in Host.Errors.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        static readonly Logger logger = new Logger();

        public static ILogger unityLogger { get { return logger; } }

        // A release player, not a development build.
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            string text = exception.GetType().FullName + ": " + exception.Message;
            Host.Errors.Add(text);
            string where = FirstFrames(exception.StackTrace, 4);
            Print("[error] " + text + (where.Length > 0 ? "\n" + where : ""));
            Application.RaiseLog(text, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        // Errors always print and are kept; logs and warnings follow unityLogger.logEnabled.
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            bool error = type == LogType.Error || type == LogType.Assert;
            if (error) Host.Errors.Add(text);
            else if (!logger.logEnabled) return;
            string tag = error ? "[error] " : type == LogType.Warning ? "[warning] " : "[log] ";
            Print(tag + text);
            Application.RaiseLog(text, "", type);
        }

        // A line to Host.Out and, as Unity's player does, to Player.log in Application.persistentDataPath.
        static void Print(string line)
        {
            Host.Out.WriteLine(line);
            try
            {
                if (logFile == null)
                {
                    logFile = new StreamWriter(Path.Combine(Application.persistentDataPath, "Player.log"), !truncateLog) { AutoFlush = true };
                    truncateLog = false;
                }
                logFile.WriteLine(line);
            }
            catch (IOException) { }
        }

        static StreamWriter logFile;
        static bool truncateLog = true;

        // The next line starts a new Player.log (a new run: Host.Reset, or another data folder).
        internal static void StartLogFile()
        {
            logFile?.Dispose();
            logFile = null;
            truncateLog = true;
        }

        static string FirstFrames(string stack, int count)
        {
            if (string.IsNullOrEmpty(stack)) return "";
            string[] lines = stack.Split('\n');
            return string.Join("\n", lines, 0, Math.Min(count, lines.Length)).TrimEnd();
        }
    }
}
