// Stand-in for UnityEngine's Animator, AnimatorStateInfo and the legacy Animation component. There is no animation
// data here (no controller, clips or transitions): the Animator keeps its parameters and its current state, whose
// time runs with scaled time times speed while the animator is enabled; every state is a placeholder 1 second long.
// Animation events are the one piece of clip data the games need (their gameplay steps run only from them): a scene
// builder gives an animator its events with AddEvent (host-facing, not Unity API). A state that carries events is
// entered when the code plays it: Play(name), SetTrigger(name), SetBool(name, true) (SetBool(name, false) goes back
// to "Entry"), and "Entry" whenever the animator is enabled. The event's method is then sent to the scripts of the
// animator's object once the state's time reaches the event's time, and again every `repeat` seconds if given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
    }

    public struct AnimatorStateInfo
    {
        private readonly float stateLength;
        private readonly float stateNormalizedTime;

        internal AnimatorStateInfo(float length, float normalizedTime)
        {
            stateLength = length;
            stateNormalizedTime = normalizedTime;
        }

        /// <summary>Seconds one loop of the state takes.</summary>
        public float length { get { return stateLength; } }

        /// <summary>Time in the state, counted in loops: 1.5 is halfway through the second loop.</summary>
        public float normalizedTime { get { return stateNormalizedTime; } }
    }

    public class Animator : Behaviour
    {
        internal const float StateLength = 1f;

        // Parameters and state are runtime data: a copy made by Instantiate starts from the defaults.
        [NonSerialized] private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] private Dictionary<string, bool> triggers = new Dictionary<string, bool>();
        [NonSerialized] private string stateName = "";
        [NonSerialized] private float stateSeconds;       // time in the current state, already multiplied by speed
        [NonSerialized] private float accountedUntil = -1; // Time.time up to which stateSeconds is counted; -1 before the state starts
        private float animatorSpeed = 1f;
        private AnimationEventEntry[] events;                // clip data: copied by Instantiate
        [NonSerialized] private float firedUpTo;             // state time up to which events were sent

        [Serializable]
        internal struct AnimationEventEntry
        {
            public string state;
            public float time;
            public string method;
            public float repeat;
        }

        /// <summary>
        /// Host-facing (the clip data of a scene): when `state` plays, `method` is sent to this object's scripts at
        /// `time` seconds of state time, and every `repeat` seconds after that while the state lasts (repeat > 0).
        /// </summary>
        public Animator AddEvent(string state, float time, string method, float repeat = 0f)
        {
            var entry = new AnimationEventEntry { state = state, time = time, method = method, repeat = repeat };
            events = events == null ? new[] { entry } : events.Concat(new[] { entry }).ToArray();
            return this;
        }

        public float speed
        {
            get { return animatorSpeed; }
            set
            {
                Sample();
                animatorSpeed = value;
            }
        }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (!HasEvents(name)) return;
            if (value && !was) Enter(name);
            else if (!value && stateName == name) Enter(EntryState);
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        /// <summary>Set until reset: there are no transitions here to consume it.</summary>
        public void SetTrigger(string name)
        {
            triggers[name] = true;
            if (HasEvents(name)) Enter(name);
        }

        public void ResetTrigger(string name) { triggers[name] = false; }

        /// <summary>
        /// Enters the state at normalizedTime (in loops). An empty name means the current state; normalizedTime
        /// of -infinity keeps the time when the state is the current one, else starts at 0.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Sample();
            bool same = string.IsNullOrEmpty(stateName) || stateName == this.stateName;
            if (!string.IsNullOrEmpty(stateName)) this.stateName = stateName;
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (!same) stateSeconds = 0f;
            }
            else
            {
                stateSeconds = normalizedTime * StateLength;
            }
            firedUpTo = stateSeconds - 1e-4f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sample();
            return new AnimatorStateInfo(StateLength, stateSeconds / StateLength);
        }

        /// <summary>Counts the scaled time since the last sample into the state's time (while enabled).</summary>
        private void Sample()
        {
            float now = Time.time;
            if (accountedUntil >= 0 && isActiveAndEnabled)
            {
                stateSeconds += (now - accountedUntil) * animatorSpeed;
            }
            accountedUntil = now;
        }

        private void OnEnable()
        {
            accountedUntil = Time.time;
            if (events != null) Enter(EntryState);
        }

        internal const string EntryState = "Entry";

        private bool HasEvents(string state)
        {
            return events != null && events.Any(e => e.state == state);
        }

        private void Enter(string state)
        {
            Play(state, 0, 0f);
        }

        // Sends the events of the current state whose time has come (enabled animators only get Update).
        private void Update()
        {
            if (events == null) return;
            Sample();
            float from = firedUpTo, to = stateSeconds;
            if (to <= from) return;
            firedUpTo = to;
            string state = stateName;
            var due = new List<(float at, string method)>();
            foreach (AnimationEventEntry e in events)
            {
                if (e.state != state) continue;
                for (float at = e.time; at <= to; at += e.repeat)
                {
                    if (at > from) due.Add((at, e.method));
                    if (e.repeat <= 0f) break;
                }
            }
            foreach (var (at, method) in due.OrderBy(d => d.at))
            {
                if (this == null || !gameObject.activeInHierarchy || stateName != state) return;
                bool received = false;
                foreach (Component c in gameObject.GetComponents<Component>())
                    if (c != null && Messages.Call(c, method)) received = true;
                if (!received)
                    Debug.LogError("'" + gameObject.name + "' AnimationEvent '" + method + "' on animation '" + state + "' has no receiver!");
            }
        }

        private void OnDisable()
        {
            if (accountedUntil >= 0)
            {
                stateSeconds += (Time.time - accountedUntil) * animatorSpeed;
                accountedUntil = Time.time;
            }
        }
    }
}
