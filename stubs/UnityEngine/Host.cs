// Not a Unity API: the host's side of the engine stand-in. It registers scene builders, runs frames,
// delivers keyboard, mouse and pointer input, and reads commands (one a line) for the examples.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static float FrameTime = 0.02f;                 // unscaled seconds per frame
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static List<string> Errors = new List<string>();
        public static TextWriter Out = System.Console.Out;
        public static Func<string, string> Console;             // handler of the `console` command

        // Application.persistentDataPath (PlayerPrefs and saves live there).
        public static string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
            set { Application.SetPersistentDataPath(value); PlayerPrefs.Reload(); Debug.StartLogFile(); }
        }

        public static bool QuitRequested { get { return Application.quitRequested; } }

        public static void RegisterScene(string name, Action build)
        {
            Scenes.Builders.RemoveAll(b => b.Key == name);
            Scenes.Builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        // A prefab held by a Resources folder: Resources.Load of a GameObject (or of a component type) at that
        // path answers it, so data files can name prefabs the host built. Forgotten by Reset.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            Resources.RegisterPrefab(path, prefab);
        }

        // Destroys every object, forgets the scene builders and starts time again (for tests).
        public static void Reset()
        {
            Engine.ResetWorld();
            Scenes.Reset();
            Time.Reset();
            Input.Clear();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            SceneManager.ClearEvents();
            Application.ClearEvents();
            Application.quitRequested = false;
            Debug.unityLogger.logEnabled = true;
            Debug.StartLogFile();
            UnityEngine.Networking.ServiceStandIns.Reset();   // store, Steam, analytics... start unpaid and clean
            Errors.Clear();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        // Runs frames for that many unscaled seconds. The frames run faster than real time, so after a frame a web
        // answer still on its way is waited for, as long as those seconds of real time last.
        public static void Run(float seconds)
        {
            var realTime = System.Diagnostics.Stopwatch.StartNew();
            for (int i = Math.Max(0, (int)Math.Ceiling(seconds / FrameTime - 1e-4)); i > 0; i--)
            {
                Engine.Frame();
                var left = TimeSpan.FromSeconds(seconds) - realTime.Elapsed;
                if (left > TimeSpan.Zero) Networking.StandInHttp.AwaitAnswers(left);
            }
        }

        // A GameObject outside every scene (a prefab asset): no messages; Instantiate clones it into the scene.
        public static GameObject Prefab(string name, Transform parent = null)
        {
            Engine.makingAsset = true;
            GameObject go;
            try { go = new GameObject(name); }
            finally { Engine.makingAsset = false; }
            if (parent != null) Engine.Reparent(go.transform, parent);
            return go;
        }

        // Sets a field (private and [SerializeField] ones too, base types walked), as the inspector does.
        public static T Set<T>(this T target, string field, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, flags) ?? t.GetField("<" + field + ">k__BackingField", flags);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return target; }
                PropertyInfo p = t.GetProperty(field, flags);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return target; }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            if (type.IsArray && value is IEnumerable items)
            {
                object[] list = items.Cast<object>().ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), list.Length);
                for (int i = 0; i < list.Length; i++) array.SetValue(Convert(list[i], type.GetElementType()), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable elements)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object e in elements) list.Add(Convert(e, type.GetGenericArguments()[0]));
                return list;
            }
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        // ---- input ----

        public static void KeyDown(KeyCode k) { Input.Press(k); }
        public static void KeyUp(KeyCode k) { Input.Release(k); }

        public static Vector3 MousePosition
        {
            get { return Input.mousePosition; }
            set { Input.mousePosition = value; }
        }

        // Pointer events to the active object named so (or the nearest parent with a handler, as Unity's
        // event system does). The handlers run as within a frame: what they destroy goes, and a scene load they ask
        // for happens, after them.
        // NAME may be a path "A/B", "NAME#N" for the N-th such object (1-based, hierarchy order), optionally
        // followed by "/child/path"; when no object is named so, an object whose text is NAME is taken.
        public static bool Click(string name) { return Pointer(name, ExecuteEvents.pointerClickHandler) == PointerResult.Done; }
        public static bool Down(string name) { return Pointer(name, ExecuteEvents.pointerDownHandler) == PointerResult.Done; }
        public static bool Up(string name) { return Pointer(name, ExecuteEvents.pointerUpHandler) == PointerResult.Done; }

        enum PointerResult { Done, NoObject, NoHandler }

        static PointerResult Pointer<T>(string name, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
        {
            GameObject go = FindTarget(name);
            return go == null ? PointerResult.NoObject : Pointer(go, handler);
        }

        // Pointer exit to what the last hover entered (if it is still there), then pointer enter to the active object
        // named so (see Click): tooltips and hover panels.
        public static bool Hover(string name) { return HoverOn(name) == PointerResult.Done; }

        static GameObject hovered;

        static PointerResult HoverOn(string name)
        {
            GameObject go = FindTarget(name);
            if (go == null) return PointerResult.NoObject;
            string before = hovered != null ? hovered.name : null;
            if (before != null && Pointer(hovered, ExecuteEvents.pointerExitHandler) == PointerResult.Done) Out.WriteLine("pointer exit from " + before);
            hovered = go;
            return Pointer(go, ExecuteEvents.pointerEnterHandler);
        }

        static PointerResult Pointer<T>(GameObject go, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
        {
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            GameObject handled;
            Engine.inFrame = true;
            try { handled = ExecuteEvents.ExecuteHierarchy(go, data, handler); }
            finally { Engine.inFrame = false; }
            Engine.ProcessDestroys();   // as at the end of the frame the event came in
            Engine.RunPendingLoads();
            return (object)handled != null ? PointerResult.Done : PointerResult.NoHandler;   // even if the click destroyed it
        }

        static readonly Regex numbered = new Regex(@"^(.+?)#(\d+)(?:/(.+))?$");

        // The active object a command names (see Click).
        static GameObject FindTarget(string spec)
        {
            string name = spec, rest = null;
            int index = 1;
            Match m = numbered.Match(spec);
            if (m.Success)
            {
                name = m.Groups[1].Value;
                index = int.Parse(m.Groups[2].Value);
                rest = m.Groups[3].Success ? m.Groups[3].Value : null;
            }
            List<GameObject> active = Engine.ActiveObjectsInHierarchyOrder().ToList();
            List<GameObject> found = active.Where(go => Matches(go, name)).ToList();
            if (found.Count == 0) found = active.Where(go => TextOf(go) == name).ToList();
            if (index < 1 || index > found.Count) return null;
            GameObject target = found[index - 1];
            if (rest == null) return target;
            Transform child = target.transform.Find(rest);
            return child != null && child.gameObject.activeInHierarchy ? child.gameObject : null;
        }

        // Named so, or at the end of the path "A/B/C" (names of it and its parents).
        static bool Matches(GameObject go, string path)
        {
            string[] parts = path.Split('/');
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        // ---- the command loop ----

        public static void RunCommands(TextReader input)
        {
            string line;
            while (!QuitRequested && (line = input.ReadLine()) != null)
                if (!RunCommand(line)) break;
        }

        // Runs one command line; false when the loop should end.
        static bool RunCommand(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            Out.WriteLine("> " + line);
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "click": PointerCommand(arg, ExecuteEvents.pointerClickHandler, "clicked"); break;
                case "down": PointerCommand(arg, ExecuteEvents.pointerDownHandler, "pointer down on"); break;
                case "up": PointerCommand(arg, ExecuteEvents.pointerUpHandler, "pointer up on"); break;
                case "hover": Report(HoverOn(arg), arg, "pointer enter on"); break;
                case "key":
                    if (ParseKey(arg, out KeyCode key))
                    {
                        KeyDown(key); Step(); KeyUp(key); Step();
                        Out.WriteLine("pressed " + key);
                    }
                    break;
                case "keydown":
                    if (ParseKey(arg, out KeyCode down)) { KeyDown(down); Out.WriteLine("holding " + down); }
                    break;
                case "keyup":
                    if (ParseKey(arg, out KeyCode up)) { KeyUp(up); Out.WriteLine("released " + up); }
                    break;
                case "mouse":
                    string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (xy.Length == 2 && float.TryParse(xy[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float x)
                        && float.TryParse(xy[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float y))
                    {
                        MousePosition = new Vector3(x, y, 0f);
                        Out.WriteLine("mouse at " + x + " " + y);
                    }
                    else Out.WriteLine("usage: mouse X Y");
                    break;
                case "wait":
                    if (float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
                    {
                        Run(seconds);
                        Out.WriteLine("waited " + arg + " s");
                    }
                    else Out.WriteLine("usage: wait SECONDS");
                    break;
                case "text":
                    GameObject named = FindTarget(arg);
                    if (named == null) Out.WriteLine("no active object named " + arg);
                    else
                    {
                        string text = TextOf(named);
                        Out.WriteLine(text == null ? arg + " has no text; at " + Where(named) : arg + ": \"" + text + "\"");
                    }
                    break;
                case "tree": PrintTree(); break;
                case "scene":
                    foreach (SceneData s in Scenes.Loaded)
                        Out.WriteLine("scene " + s.path + (s == Scenes.Active ? " (active)" : ""));
                    break;
                case "pref":
                    string value = PlayerPrefs.Describe(arg);
                    Out.WriteLine(value == null ? "pref " + arg + " is not set" : "pref " + arg + " = " + value);
                    break;
                case "console":
                    if (Console == null) Out.WriteLine("no console in this game");
                    else Out.WriteLine(Console(arg) ?? "");
                    break;
                case "quit":
                    Out.WriteLine("bye");
                    return false;
                default:
                    Out.WriteLine("unknown command: " + command);
                    break;
            }
            return true;
        }

        static void PointerCommand<T>(string name, ExecuteEvents.EventFunction<T> handler, string done) where T : IEventSystemHandler
        {
            Report(Pointer(name, handler), name, done);
        }

        static void Report(PointerResult result, string name, string done)
        {
            if (result == PointerResult.Done) Out.WriteLine(done + " " + name);
            else if (result == PointerResult.NoObject) Out.WriteLine("no active object named " + name);
            else Out.WriteLine(name + " does not take that pointer event");
        }

        static bool ParseKey(string name, out KeyCode key)
        {
            if (Enum.TryParse(name, true, out key) && Enum.IsDefined(typeof(KeyCode), key)) return true;
            Out.WriteLine("unknown key " + name);
            return false;
        }

        // The text of an object: a component with a string `text` property (UI Text, TextMesh Pro...).
        static string TextOf(GameObject go)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.PropertyType == typeof(string) && p.CanRead) return (string)p.GetValue(c);
            }
            return null;
        }

        // Where an object stands, and a camera's size: what a run reads of a part without text that moves or zooms.
        static string Where(GameObject go)
        {
            Vector3 p = go.transform.position;
            Camera camera = go.GetComponent<Camera>();
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", p.x, p.y)
                   + (camera != null ? string.Format(System.Globalization.CultureInfo.InvariantCulture, ", size {0:0.##}", camera.orthographicSize) : "");
        }

        static void PrintTree()
        {
            foreach (SceneData s in Scenes.LoadedWithDontDestroy())
            {
                if (s.roots.Count == 0) continue;
                Out.WriteLine("[" + (s == Scenes.DontDestroy ? "DontDestroyOnLoad" : "scene " + (s.path.Length > 0 ? s.path : "(untitled)")) + "]");
                PrintObjects(s.roots.Select(t => t.gameObject).ToList(), 1);
            }
        }

        // Active objects, one a line; a run of same-named bare leaves (no text, children, state or sound)
        // is printed once with its count, e.g. "Tile x29".
        static void PrintObjects(List<GameObject> objects, int depth)
        {
            var active = objects.Where(go => go.activeSelf).ToList();
            for (int i = 0; i < active.Count; i++)
            {
                GameObject go = active[i];
                string line = Describe(go);
                List<AudioSource> sounds = go.GetComponents<AudioSource>().Where(a => a.isPlaying && a.clip != null).ToList();
                List<GameObject> children = go.transform.children.Select(t => t.gameObject).Where(c => c.activeSelf).ToList();
                int run = 1;
                if (line == go.name && sounds.Count == 0 && children.Count == 0)
                    while (i + run < active.Count && IsBareLeaf(active[i + run], go.name)) run++;
                Out.WriteLine(new string(' ', depth * 2) + line + (run > 1 ? " x" + run : ""));
                i += run - 1;
                foreach (AudioSource source in sounds)
                    Out.WriteLine(new string(' ', depth * 2 + 2) + "[sound] " + (Resources.PathOf(source.clip) ?? source.clip.name)
                                  + " (" + (source.loop ? "loop, " : "") + "volume " + source.volume.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
                PrintObjects(children, depth + 1);
            }
        }

        static bool IsBareLeaf(GameObject go, string name)
        {
            return go.name == name && Describe(go) == name && go.transform.children.All(c => !c.gameObject.activeSelf)
                   && !go.GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip != null);
        }

        // The object's name, its text, a toggle's state, a control that can't be used and a hidden image or text.
        static string Describe(GameObject go)
        {
            string line = go.name;
            string text = TextOf(go);
            if (text != null) line += ": \"" + text.Replace("\n", "\\n") + "\"";
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) line += toggle.isOn ? " (on)" : " (off)";
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.interactable) line += " (not interactable)";
            Graphic graphic = go.GetComponent<Graphic>();
            if (graphic != null && !graphic.enabled) line += " (hidden)";
            return line;
        }

        // For the examples: loads the first scene, then runs the commands read from standard input.
        // With no input it runs the title screen for 3 seconds, prints the tree and ends.
        public static void Main(string firstScene, string[] args)
        {
            SceneManager.LoadScene(firstScene);
            if (!System.Console.IsInputRedirected)
            {
                RunCommands(System.Console.In);
                return;
            }
            Task<string> first = Task.Run(() => System.Console.In.ReadLine());
            if (!first.Wait(TimeSpan.FromSeconds(2)) || first.Result == null)
            {
                Run(3f);
                PrintTree();
                return;
            }
            if (RunCommand(first.Result) && !QuitRequested) RunCommands(System.Console.In);
        }
    }
}
