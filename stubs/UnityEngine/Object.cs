// Stand-in for UnityEngine's Object: the base of everything the engine owns.
// Unity's null rules: a destroyed object compares equal to null and converts to false.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId;
        string objectName = "";
        internal bool destroyed;

        public Object()
        {
            instanceId = nextId++;
            Engine.AllObjects.Add(this);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value ?? ""; }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !IsAlive(this);
        }

        public override int GetHashCode() { return instanceId; }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return IsAlive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, null, null);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Unity accepts only a root object, or a component on one, and logs a warning for
            // anything else. This stub takes the whole root of whatever object it is given and
            // moves it without a warning.
            Engine.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType<T>(false); }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return (T)FindObjectOfType(typeof(T), includeInactive);
        }

        public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            return Engine.FindObjects(type, includeInactive).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return Engine.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            return Engine.FindObjects(type, includeInactive).ToArray();
        }
    }
}

namespace UnityEngine
{
    using System.Collections;
    using System.Reflection;
    using UnityEngine.Events;

    // Unity's serialization rules: which fields of a type are serialized (and so copied by Instantiate
    // and read from data files).
    internal static class SerializedFieldRules
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        // Fields of a serializable type that Unity would save: in a game type the public or [SerializeField]
        // ones, not [NonSerialized], const or readonly; in a stand-in engine type all its own data fields
        // (runtime helpers of other types stay as its constructor made them).
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                                && t != typeof(Transform); t = t.BaseType)
            {
                bool engineType = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    if (!engineType && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))) continue;
                    list.Add(f);
                }
            }
            found = list.ToArray();
            cache[type] = found;
            return found;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (IsList(t)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableElement(Type t)
        {
            // This stub counts decimal as serializable, unlike Unity, whose serializer does not
            // save decimal fields. Such fields are therefore copied by Instantiate here but would
            // not be in Unity.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t)) return false;
            return IsSerializableClassOrStruct(t);
        }

        // A [Serializable] class or struct of the games or the stand-ins (Vector3, Color, UnityEvent, ...).
        internal static bool IsSerializableClassOrStruct(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsValueType && t.Assembly == engineAssembly) return true;
            return t.IsSerializable;
        }

        // As Unity's serializer does for a new script or data object: a serialized field of a game type left
        // null gets an empty list, an empty array or a new instance of its [Serializable] class.
        internal static void FillEmpty(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == engineAssembly || f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                object value = null;
                if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (IsList(t)) value = Activator.CreateInstance(t);
                else if (!t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && IsSerializableClassOrStruct(t)
                         && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(t, true);
                    FillEmpty(value, depth + 1);
                }
                else if (t == typeof(string)) value = "";
                if (value != null) f.SetValue(target, value);
            }
        }

        // "<Name>k__BackingField" (an auto-property with [field: SerializeField]) is "Name".
        internal static string CleanName(string fieldName)
        {
            if (fieldName.StartsWith("<") && fieldName.EndsWith(">k__BackingField"))
                return fieldName.Substring(1, fieldName.IndexOf('>') - 1);
            return fieldName;
        }
    }

    // Instantiate: copies a GameObject hierarchy (or a ScriptableObject), then wakes the copy.
    internal static class Cloner
    {
        const int MaxDepth = 10;   // Unity's limit for nested serialized classes

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(sourceRoot, map);
            copy.name = sourceRoot.name + "(Clone)";

            Transform src = sourceRoot.transform, dst = copy.transform;
            if (parent != null) Engine.Reparent(dst, parent);
            if (position.HasValue)
            {
                dst.position = position.Value;
                dst.rotation = rotation.Value;
            }
            else if (parent == null || worldSpace)
            {
                dst.position = src.position;
                dst.rotation = src.rotation;
            }

            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map, 0);
                else if (pair.Key is RectTransform rfrom)
                    CopyFields(rfrom, pair.Value, map, 0);

            if (copy.activeInHierarchy) Engine.WakeTree(copy);
            return map[original];
        }

        // Makes the objects and components of the copy, without running any message.
        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = source.transform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform))
                : new GameObject(source.name);
            copy.SetActiveFlag(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            copy.transform.CopyLocalFrom(source.transform);
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                map[c] = Engine.CreateComponent(copy, c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                Engine.Reparent(childCopy.transform, copy.transform);
            }
            return copy;
        }

        static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            if (original is ScriptableObject)
            {
                ScriptableObject so = ScriptableObject.CreateUnawakened(type);
                CopyFields(original, so, null, 0);
                so.name = original.name + "(Clone)";
                so.Awaken();
                return so;
            }
            var copy = (Object)Activator.CreateInstance(type, true);
            CopyFields(original, copy, null, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // A null in the original leaves the copy's own value (its constructor's, or the serializer's empty one).
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFieldRules.SerializedFields(from.GetType()))
            {
                object value = f.GetValue(from);
                if (value != null) f.SetValue(to, CopyValue(value, map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (value is Object o) return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is UnityEventBase e) return e.CloneForInstantiate(x => Remap(x, map));
            if (depth >= MaxDepth) return null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (SerializedFieldRules.IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == typeof(Object).Assembly) return value;
                object boxed = value;   // already a copy of the struct; its nested references are copied too
                CopyFields(value, boxed, map, depth + 1);
                return boxed;
            }
            if (SerializedFieldRules.IsSerializableClassOrStruct(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                SerializedFieldRules.FillEmpty(copy);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
        }
    }
}
