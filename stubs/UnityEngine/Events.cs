// Stand-in for UnityEngine.Events (UnityAction delegates, UnityEvent): listeners added from code
// ("runtime") and listeners wired like the inspector does ("persistent", see UnityEditor.Events.UnityEventTools
// below); Invoke calls the persistent ones, then the runtime ones, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> persistentCalls = new List<Delegate>();
        private List<Delegate> runtimeCalls = new List<Delegate>();

        /// <summary>Listeners wired in the inspector (not those added with AddListener).</summary>
        public int GetPersistentEventCount()
        {
            return persistentCalls.Count;
        }

        /// <summary>Removes the listeners added from code; the inspector's stay, as in Unity.</summary>
        public void RemoveAllListeners()
        {
            runtimeCalls.Clear();
        }

        internal void AddPersistent(Delegate call)
        {
            if (call == null) throw new ArgumentNullException(nameof(call));
            persistentCalls.Add(call);
        }

        /// <summary>
        /// For Instantiate: the copy Unity's serializer makes. Persistent listeners are kept, their target passed
        /// through remap (so a listener on an object of the cloned hierarchy points at its clone); listeners added
        /// from code are not copied.
        /// </summary>
        internal UnityEventBase CloneForInstantiate(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.persistentCalls = new List<Delegate>(persistentCalls.Count);
            copy.runtimeCalls = new List<Delegate>();
            foreach (var call in persistentCalls)
            {
                if (remap == null)
                {
                    copy.persistentCalls.Add(call);
                }
                else if (call.Target is ArgumentCall argumentCall)
                {
                    copy.persistentCalls.Add(Delegate.CreateDelegate(call.GetType(), argumentCall.Remapped(remap), call.Method));
                }
                else
                {
                    copy.persistentCalls.Add(Retargeted(call, remap));
                }
            }
            return copy;
        }

        /// <summary>The call on its target's remapped object (the call itself when its target is no engine object or maps to itself).</summary>
        internal static Delegate Retargeted(Delegate call, Func<Object, Object> remap)
        {
            if (!(call.Target is Object target)) return call;
            Object mapped = remap(target);
            return ReferenceEquals(mapped, target) ? call : Delegate.CreateDelegate(call.GetType(), mapped, call.Method);
        }

        protected void AddCall(Delegate call)
        {
            if (call == null) throw new ArgumentNullException(nameof(call));
            runtimeCalls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            // Delegates compare by target and method, so a fresh method-group delegate removes the one added before.
            for (int i = runtimeCalls.Count - 1; i >= 0; i--)
            {
                if (Equals(runtimeCalls[i], call))
                {
                    runtimeCalls.RemoveAt(i);
                }
            }
        }

        /// <summary>The calls to make now: a copy, so listeners may add or remove listeners while it runs.</summary>
        protected List<Delegate> Calls()
        {
            var calls = new List<Delegate>(persistentCalls.Count + runtimeCalls.Count);
            calls.AddRange(persistentCalls);
            calls.AddRange(runtimeCalls);
            return calls;
        }
    }

    /// <summary>
    /// A persistent call with an argument fixed in the inspector (an object or a bool): it calls Call(Argument),
    /// whatever the event's own arguments. Instantiate retargets Call and an object Argument like other listeners.
    /// </summary>
    internal sealed class ArgumentCall
    {
        internal Delegate Call;
        internal object Argument;

        internal void Invoke()
        {
            try { Call.DynamicInvoke(Argument); }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
        internal void InvokeIgnoring<T0>(T0 _) { Invoke(); }

        internal ArgumentCall Remapped(Func<Object, Object> remap)
        {
            return new ArgumentCall { Call = UnityEventBase.Retargeted(Call, remap), Argument = Argument is Object argument ? remap(argument) : Argument };
        }

        /// <summary>The delegate the event invokes: UnityAction, or UnityAction&lt;T0&gt; for an event with an argument.</summary>
        internal Delegate For(UnityEventBase unityEvent)
        {
            if (unityEvent is UnityEvent) return (UnityAction)Invoke;
            for (var t = unityEvent.GetType(); t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(UnityEvent<>))
                {
                    var arg = t.GetGenericArguments()[0];
                    var method = typeof(ArgumentCall).GetMethod(nameof(InvokeIgnoring),
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).MakeGenericMethod(arg);
                    return Delegate.CreateDelegate(typeof(UnityAction<>).MakeGenericType(arg), this, method);
                }
            throw new ArgumentException("unsupported event type " + unityEvent.GetType());
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (var call in Calls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>
    /// What the inspector does when a listener is wired to an event in a scene: scene builders (the examples, tests)
    /// use it so the listener counts as persistent (GetPersistentEventCount, kept by RemoveAllListeners).
    /// </summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistent(call);
        }

        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
        {
            unityEvent.AddPersistent(call);
        }

        /// <summary>The inspector's listener with an object argument: calls call(argument) whatever the event passes.</summary>
        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object
        {
            unityEvent.AddPersistent(new ArgumentCall { Call = call, Argument = argument }.For(unityEvent));
        }

        /// <summary>The inspector's listener with a bool argument: calls call(argument) whatever the event passes.</summary>
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument)
        {
            unityEvent.AddPersistent(new ArgumentCall { Call = call, Argument = argument }.For(unityEvent));
        }
    }
}
