// The example's part of Unity's editor work: making objects, prefabs and components as a scene file
// would hold them, and wiring buttons as the inspector does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleGame.Example
{
    internal static class Kit
    {
        static bool IsPrefabPart(Transform t) => t != null && !t.gameObject.scene.IsValid();

        /// <summary>An object under parent (part of the prefab when parent belongs to one); UI objects get a RectTransform.</summary>
        public static GameObject Node(string name, Transform parent = null, bool ui = true)
        {
            GameObject go;
            if (IsPrefabPart(parent))
            {
                go = Host.Prefab(name, parent);
            }
            else
            {
                go = new GameObject(name);
                if (parent != null) go.transform.SetParent(parent, false);
            }
            if (ui && !(go.transform is RectTransform)) go.AddComponent<RectTransform>();
            return go;
        }

        public static GameObject Node(string name, GameObject parent, bool ui = true) => Node(name, parent.transform, ui);

        /// <summary>A prefab asset (outside every scene), registered under path when one is given.</summary>
        public static GameObject Prefab(string name, string path = null, bool ui = true)
        {
            var go = Host.Prefab(name);
            if (ui) go.AddComponent<RectTransform>();
            if (path != null) Host.RegisterPrefab(path, go);
            return go;
        }

        static readonly Assembly Game = typeof(_Project.Scripts.WorldInfo).Assembly;

        /// <summary>AddComponent of a game script by class name (for the game's internal classes).</summary>
        public static Component Add(this GameObject go, string className)
        {
            Type type = null;
            foreach (var t in Game.GetTypes())
                if (t.Name == className) { type = t; break; }
            if (type == null) throw new ArgumentException("no game class " + className);
            return go.AddComponent(type);
        }

        /// <summary>
        /// The inspector's call of a method by name, also a non-public one (as a persistent call that names it).
        /// </summary>
        public static UnityAction Call(Component target, string method)
        {
            var info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            return (UnityAction)info.CreateDelegate(typeof(UnityAction), target);
        }

        public static TextMeshProUGUI Text(Transform parent, string name, string text = "")
        {
            var t = Node(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        public static TextMeshProUGUI Text(GameObject parent, string name, string text = "") => Text(parent.transform, name, text);

        public static Image Image(Transform parent, string name, string sprite = null)
        {
            var image = Node(name, parent).AddComponent<Image>();
            if (sprite != null) image.sprite = Resources.Load<Sprite>(sprite);
            return image;
        }

        /// <summary>A button with a label text child; call is wired as in the inspector (kept by clones, retargeted).</summary>
        public static Button Button(Transform parent, string name, string label = null, UnityAction call = null)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            if (label != null) Text(go.transform, "Text", label);
            if (call != null) UnityEventTools.AddPersistentListener(button.onClick, call);
            return button;
        }

        public static Button Button(GameObject parent, string name, string label = null, UnityAction call = null) =>
            Button(parent.transform, name, label, call);

        public static void OnClick(this Button button, UnityAction call) => UnityEventTools.AddPersistentListener(button.onClick, call);

        /// <summary>An inspector call with a fixed object argument (e.g. the MenuSO a button opens).</summary>
        public static void OnClick<T>(this Button button, UnityAction<T> call, T argument) where T : UnityEngine.Object =>
            UnityEventTools.AddObjectPersistentListener(button.onClick, call, argument);

        /// <summary>An inspector call with a fixed bool argument.</summary>
        public static void OnClick(this Button button, UnityAction<bool> call, bool argument) =>
            UnityEventTools.AddBoolPersistentListener(button.onClick, call, argument);

        public static Toggle Toggle(Transform parent, string name, bool isOn, UnityAction<bool> call = null)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var toggle = go.AddComponent<Toggle>();
            toggle.SetIsOnWithoutNotify(isOn);
            if (call != null) UnityEventTools.AddPersistentListener(toggle.onValueChanged, call);
            return toggle;
        }

        public static Slider Slider(Transform parent, string name, UnityAction<float> call = null)
        {
            var slider = Node(name, parent).AddComponent<Slider>();
            if (call != null) UnityEventTools.AddPersistentListener(slider.onValueChanged, call);
            return slider;
        }

        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            var asset = Resources.Load<T>(path);
            if (asset == null) throw new InvalidOperationException("missing data asset Resources/" + path);
            return asset;
        }

        public static AudioSource Audio(GameObject go, string clip)
        {
            var source = go.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>("Audio/" + clip);
            return source;
        }

        public static IList ListOf(Type elementType, IEnumerable items)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            foreach (var item in items) list.Add(item);
            return list;
        }
    }
}
