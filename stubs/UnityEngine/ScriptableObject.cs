// Stand-in for UnityEngine's ScriptableObject: a data object outside every scene.
// CreateInstance runs its Awake and OnEnable, as Unity does; Destroy runs OnDisable and OnDestroy.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = CreateUnawakened(type);
            so.Awaken();
            return so;
        }

        // For data loading: fields are filled in before Awake/OnEnable run.
        internal static ScriptableObject CreateUnawakened(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFieldRules.FillEmpty(so);
            so.name = "";
            return so;
        }

        internal void Awaken()
        {
            Messages.Call(this, "Awake");
            Messages.Call(this, "OnEnable");
        }

        internal void OnDestroyedByEngine()
        {
            Messages.Call(this, "OnDisable");
            Messages.Call(this, "OnDestroy");
        }
    }
}
