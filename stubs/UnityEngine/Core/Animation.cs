// Stand-in for the Unity engine (Animator, AnimatorStateInfo, AnimatorTransitionInfo, Animation, AnimationClip; the transitions of an
// animator controller): written from the project's callers; keeps parameters and states, follows the controller's transitions, moves no bones.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int nameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool loop { get; internal set; }
    }

    public struct AnimatorTransitionInfo
    {
        public int nameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public enum AnimatorConditionMode { Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    [Serializable]
    public class AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    // A transition of the animator controller: from a state (full path, "Base Layer.Attack.Right_Hook") to another once every
    // condition holds and, for exitTime > 0, the state's normalized time has reached it.
    [Serializable]
    public class AnimatorTransition
    {
        public string from, to;
        public float exitTime;
        public AnimatorCondition[] conditions = new AnimatorCondition[0];
    }

    public class Animator : Behaviour
    {
        class State { public int hash; public float start, offset; }
        public List<string> layerNames = new List<string> { "Base Layer" };
        public string defaultState = "Idle";
        public float stateLength = 1f;
        public float speed = 1f;
        public bool isHuman;
        public AnimatorUpdateMode updateMode;
        public AnimatorTransition[] transitions = new AnimatorTransition[0];
        Dictionary<int, object> parameters = new Dictionary<int, object>();
        Dictionary<int, State> states = new Dictionary<int, State>();

        static uint[] crc;
        public static int StringToHash(string name)
        {
            if (crc == null)
            {
                crc = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; crc[n] = c; }
            }
            uint r = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) r = crc[(r ^ b) & 0xFF] ^ (r >> 8);
            return (int)(r ^ 0xFFFFFFFFu);
        }

        public int layerCount { get { return layerNames.Count; } }
        public string GetLayerName(int layerIndex) { return layerIndex >= 0 && layerIndex < layerNames.Count ? layerNames[layerIndex] : ""; }

        State Layer(int layer)
        {
            State s;
            if (!states.TryGetValue(layer, out s))
            {
                string n = GetLayerName(layer) + "." + defaultState;
                states[layer] = s = new State { hash = StringToHash(n), start = Time.time };
            }
            return s;
        }
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int l = layer < 0 ? 0 : layer;
            string full = stateName.Contains(".") ? stateName : GetLayerName(l) + "." + stateName;
            Set(l, StringToHash(full), normalizedTime);
        }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Set(layer < 0 ? 0 : layer, stateNameHash, normalizedTime); }
        void Set(int layer, int hash, float normalizedTime)
        {
            State s = Layer(layer);
            bool same = s.hash == hash;
            s.hash = hash;
            if (!same || !float.IsNegativeInfinity(normalizedTime)) { s.start = Time.time; s.offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime; }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = Layer(layerIndex);
            // In this stub every state has the same length, stateLength, and loop is always false,
            // while Unity takes both from the state's clip; normalizedTime keeps growing past 1,
            // so with stateLength 1 and speed 1 a state entered 2.5 seconds ago reports 2.5.
            return new AnimatorStateInfo { nameHash = s.hash, length = stateLength, loop = false, normalizedTime = s.offset + (Time.time - s.start) * speed / stateLength };
        }
        /// <summary>
        /// A transition in this stub switches state at once in Tick, so there is never a next
        /// state, transition info or IsInTransition to report; Unity blends over the transition's
        /// duration and reports it through these three calls.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }
        public void Rebind() { states.Clear(); }

        // Unity 4 names a state by its own state machine: "Base Layer.Idle", but "Attack.Right_Hook" for Base Layer.Attack.Right_Hook.
        public static int StateHash(string path)
        {
            string[] p = path.Split('.');
            return StringToHash(p.Length > 2 ? p[p.Length - 2] + "." + p[p.Length - 1] : path);
        }

        bool Holds(AnimatorCondition c)
        {
            object v;
            parameters.TryGetValue(StringToHash(c.parameter), out v);
            float f = v is int ? (int)v : v is float ? (float)v : v is bool && (bool)v ? 1f : 0f;
            switch (c.mode)
            {
                case AnimatorConditionMode.Greater: return f > c.threshold;
                case AnimatorConditionMode.Less: return f < c.threshold;
                case AnimatorConditionMode.Equals: return f == c.threshold;
                default: return f != c.threshold;
            }
        }

        // The animator's update after Update: each layer takes the first transition of its state that holds.
        internal override void Tick()
        {
            if (!enabled || transitions.Length == 0) return;
            for (int l = 0; l < layerCount; l++)
            {
                State s = Layer(l);
                float time = GetCurrentAnimatorStateInfo(l).normalizedTime;
                foreach (AnimatorTransition t in transitions)
                    if (StateHash(t.from) == s.hash && time >= t.exitTime && Array.TrueForAll(t.conditions, Holds))
                    {
                        Set(l, StateHash(t.to), 0f);
                        break;
                    }
            }
        }

        /// <summary>
        /// A parameter that was never set gives the default value here, and Set calls create it;
        /// Unity only knows the controller's parameters and logs a warning that the parameter does
        /// not exist.
        /// </summary>
        T Get<T>(int id) { object v; return parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T); }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        /// <summary>
        /// dampTime and deltaTime are ignored in this stub and the value is set at once, while
        /// Unity moves the parameter toward it over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
    }

    public class AnimationClip : Object { }
    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// In this stub Play always returns true and isPlaying stays true for good; Unity returns
        /// false when there is no clip to play and clears isPlaying once the clip ends.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
    }
}
