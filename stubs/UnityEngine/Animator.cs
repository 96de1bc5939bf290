// Stand-in for the Unity engine's Animator: Unity cannot run on these machines and nothing is
// drawn. It keeps the state last played and how far it has run (speed-scaled time). A state
// may carry the animation events its clip would send (registered with AddState by whoever
// builds the scene); each is sent, by method name, to the scripts on the animator's object
// when the state has played up to the event's time.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public bool hasIntParameter;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime;

        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        sealed class State
        {
            public float length;
            public bool loop;
            public AnimationEvent[] events;
        }

        Dictionary<string, State> states = new Dictionary<string, State>();
        string current;
        float elapsed;
        public float speed = 1f;

        /// <summary>Declares a state: its clip length in seconds, whether it loops, and the events it sends.</summary>
        public void AddState(string name, float length, bool loop, params AnimationEvent[] events)
        {
            states[name] = new State { length = length, loop = loop, events = events };
        }

        /// <summary>The state playing now, or null.</summary>
        public string currentState => current;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (current == stateName) return;
                normalizedTime = 0f;
            }
            current = stateName;
            elapsed = normalizedTime * Length(stateName);
            if (states.TryGetValue(stateName, out State state)) Fire(state, elapsed - 1e-6f, elapsed);
        }

        float Length(string stateName) => states.TryGetValue(stateName, out State s) && s.length > 0f ? s.length : 1f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { stateName = current, normalizedTime = current == null ? 0f : elapsed / Length(current) };

        public bool HasState(int layerIndex, int stateID)
        {
            foreach (string name in states.Keys)
            {
                if (StringToHash(name) == stateID) return true;
            }
            return false;
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        internal void Advance(float dt)
        {
            if (current == null) return;
            float before = elapsed;
            elapsed += dt * speed;
            if (states.TryGetValue(current, out State state)) Fire(state, before, elapsed);
        }

        void Fire(State state, float from, float to)
        {
            string playing = current;
            foreach (AnimationEvent e in state.events)
            {
                bool crossed = state.loop && state.length > 0f
                    ? Crossed(from, to, e.time, state.length)
                    : from < e.time && e.time <= to;
                if (!crossed) continue;
                foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
                {
                    if (e.hasIntParameter) Engine.Send(script, e.functionName, e.intParameter);
                    else Engine.Send(script, e.functionName);
                }
                if (current != playing || destroyed) return;
            }
        }

        static bool Crossed(float from, float to, float time, float length)
        {
            for (float loopStart = (float)System.Math.Floor(from / length) * length; loopStart <= to; loopStart += length)
            {
                float t = loopStart + time;
                if (from < t && t <= to) return true;
            }
            return false;
        }
    }
}
