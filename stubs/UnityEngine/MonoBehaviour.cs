// Stand-in for UnityEngine's Behaviour and MonoBehaviour, coroutines, yield instructions and Invoke.
// Unity messages (Awake, Start, Update, ...) are found by name on the script's type (Messages below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Behaviour and MonoBehaviour scheduling. StartCoroutine hands an enumerator
    /// to Coroutines, whose Advance steps it at once until it yields something to wait on; a
    /// yielded enumerator is pushed onto the coroutine's own stack and runs nested. Resume, called
    /// with a frame phase, advances each coroutine that Ready judges done waiting, going by
    /// frameCount, scaled time and TimeEpsilon, and finishes it instead if its owner fails
    /// Object.IsAlive or is inactive. Invoke queues a method name with a scaled due time for
    /// Invokes.Run to call through Messages, which looks methods up by name and argument count and
    /// caches hits and misses alike.
    /// </summary>
    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }

        internal override bool IsEnabledForMessages { get { return isEnabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null,
                m.GetParameters().Length == 0 ? null : new[] { value }, null);
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.Root == routine); }

        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.MethodName == methodName); }

        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        // ---- Invoke ----

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time); }
    }

    // ---- yield instructions ----

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A yield instruction that waits while keepWaiting is true (checked once a frame).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double waitUntil = -1;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0) waitUntil = Time.realtimeAsDouble + waitTime;
                // Unity's WaitForSecondsRealtime keeps waiting until realtime reaches the target.
                // This stub ends the wait up to TimeEpsilon early.
                bool wait = Time.realtimeAsDouble < waitUntil - Coroutines.TimeEpsilon;
                if (!wait) waitUntil = -1;
                return wait;
            }
        }

        public override void Reset() { waitUntil = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingOn;     // the yielded value being waited for
        internal int yieldFrame;       // frame of the last yield
        internal double resumeAt;      // for WaitForSeconds (scaled time)

        internal Coroutine() { }
    }

    // Runs the coroutines of all behaviours.
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal enum Phase { Update, EndOfFrame }

        // Waits end when their time is reached up to this much (frame times are not exact in binary).
        internal const double TimeEpsilon = 1e-5;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, Root = routine, MethodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && !c.done && which(c)) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }

        internal static void Clear() { running.Clear(); }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            running.Remove(c);
        }

        // A coroutine that ran to its end: those waiting for it go on at once, as in Unity.
        static void Ended(Coroutine c)
        {
            Finish(c);
            foreach (Coroutine waiter in running.ToArray())
                if (!waiter.done && waiter.waitingOn == (object)c) Advance(waiter);
        }

        // Resumes every coroutine whose wait is over, for the given point of the frame.
        internal static void Resume(Phase phase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || !Ready(c, phase)) continue;
                if (!Object.IsAlive(c.owner) || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                Advance(c);
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            object w = c.waitingOn;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            if (w is WaitForSeconds) return Time.timeAsDouble >= c.resumeAt - TimeEpsilon && Time.frameCount > c.yieldFrame;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            return Time.frameCount > c.yieldFrame;   // null and anything else: next frame
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;   // stopped from inside
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Ended(c); return; }
                    continue;
                }
                if (top is CustomYieldInstruction)
                {
                    // still waiting: check again next frame
                    c.waitingOn = null;
                    c.yieldFrame = Time.frameCount;
                    return;
                }
                object value = top.Current;
                if (value is IEnumerator nested && !(value is Coroutine))
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (value is Coroutine other && other.done) continue;
                if (value is AsyncOperation op && op.isDone) continue;
                c.waitingOn = value;
                c.yieldFrame = Time.frameCount;
                if (value is WaitForSeconds wait) c.resumeAt = Time.timeAsDouble + wait.seconds;
                return;
            }
        }
    }

    // Invoke calls waiting for their time (scaled).
    internal static class Invokes
    {
        class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time)
        {
            entries.Add(new Entry { owner = owner, method = method, at = Time.timeAsDouble + time });
        }

        internal static void Cancel(MonoBehaviour owner)
        {
            entries.RemoveAll(e => e.owner == (object)owner);
        }

        internal static void Clear() { entries.Clear(); }

        internal static void Run()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (!entries.Contains(e)) continue;
                if (!Object.IsAlive(e.owner)) { entries.Remove(e); continue; }
                if (Time.timeAsDouble < e.at - Coroutines.TimeEpsilon) continue;
                entries.Remove(e);
                Messages.Call(e.owner, e.method);
            }
        }
    }

    // Finds Unity messages by name: public or private, declared on the type or inherited
    // (the nearest declaration wins, so a `new` method hides the base one). Cached per type.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo exact = null, noArgs = null;
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount) exact = m;
                    else if (n == 0) noArgs = m;
                }
                found = exact ?? noArgs;
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        // The per-frame messages of a type, looked up once.
        internal sealed class Table
        {
            internal MethodInfo Start, FixedUpdate, Update, LateUpdate;
        }

        static readonly Dictionary<Type, Table> tables = new Dictionary<Type, Table>();

        internal static Table For(Type type)
        {
            if (!tables.TryGetValue(type, out Table t))
            {
                t = new Table
                {
                    Start = Find(type, "Start", 0),
                    FixedUpdate = Find(type, "FixedUpdate", 0),
                    Update = Find(type, "Update", 0),
                    LateUpdate = Find(type, "LateUpdate", 0),
                };
                tables[type] = t;
            }
            return t;
        }

        // Calls the message if the component (or data object) has it; exceptions are logged, as Unity does.
        // A message returning IEnumerator (e.g. IEnumerator Start) runs as a coroutine.
        internal static bool Call(Object c, string name, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(c, m, name, args);
            return true;
        }

        internal static void Invoke(Object c, MethodInfo m, string name, object[] args)
        {
            try
            {
                object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null,
                    m.GetParameters().Length == 0 ? null : args, null);
                if (result is IEnumerator routine && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    Coroutines.Start(mb, routine, name);
            }
            catch (Exception e)
            {
                Debug.LogException(e, c);
            }
        }
    }
}
