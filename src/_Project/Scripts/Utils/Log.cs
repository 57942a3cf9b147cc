/*
 * Thin wrappers that send a message to Unity's console as either a normal log entry or an error.
 */
using UnityEngine;

namespace _Project.Scripts.Utils
{
    public static class Log
    {
        public static void Debug(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void Error(object message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
