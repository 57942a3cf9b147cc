/*
 * Contract for components whose state is saved; by default each is stored under its game instance
 * in the local file, unless the implementer overrides that.
 */
using Newtonsoft.Json.Linq;

namespace _Project.Scripts.Persistence
{
    public interface ISaveable
    {
        string GetSaveSectionId();
        JToken CaptureState();
        void RestoreState(JToken state);

        public bool IsGameInstance()
        {
            return true;
        }

        public bool IsGlobal()
        {
            return false;
        }
    }
}
