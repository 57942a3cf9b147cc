// Stand-in for UnityEngine's Animator, AnimatorStateInfo and the legacy Animation component. There is no animation
// data here (no controller, clips, transitions or animation events): the Animator keeps its parameters and its
// current state, whose time runs with scaled time times speed while the animator is enabled; every state is a
// placeholder 1 second long.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;
        private readonly float stateLength;
        private readonly float stateNormalizedTime;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            stateName = name;
            stateLength = length;
            stateNormalizedTime = normalizedTime;
        }

        /// <summary>Seconds one loop of the state takes.</summary>
        public float length { get { return stateLength; } }

        /// <summary>Time in the state, counted in loops: 1.5 is halfway through the second loop.</summary>
        public float normalizedTime { get { return stateNormalizedTime; } }

        public bool IsName(string name)
        {
            return name == stateName;
        }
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

        public float speed
        {
            get { return animatorSpeed; }
            set
            {
                Sample();
                animatorSpeed = value;
            }
        }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        /// <summary>Set until reset: there are no transitions here to consume it.</summary>
        public void SetTrigger(string name) { triggers[name] = true; }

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
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sample();
            return new AnimatorStateInfo(stateName, StateLength, stateSeconds / StateLength);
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
