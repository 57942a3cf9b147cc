/*
 * Walks or builds a nested path of tokens and changes the given token in place: each missing key
 * gets a new empty T. For example, ValidatePath(state, "Instances", "1") on {} leaves
 * {"Instances":{"1":{}}} and returns the inner object. Existing values along the path must already
 * be of type T for the cast to succeed.
 */
using Newtonsoft.Json.Linq;

namespace _Project.Scripts.Persistence
{
    public static class JsonUtil
    {
        public static T ValidatePath<T>(T state, params string[] path) where T : JToken, new()
        {
            var current = state;

            foreach (var key in path)
            {
                if (current[key] == null)
                {
                    //no nullable types wanted, override with empty
                    current = (T)(current[key] = new T()!);
                }
                else
                {
                    current = (T)current[key];
                }
            }

            return current;
        }
    }
}
