// Stand-in for the game engine: legacy animation. Nothing is posed or blended here; a state exists
// for every clip name asked for, and a playing state's time advances with the frame time over its
// length (1 s unless set), so the game can read time and normalizedTime as it does in the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class AnimationState
    {
        public string name;
        public bool enabled;
        public float time;
        public float speed = 1f;
        public float weight;
        public int layer;
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Default;

        public float normalizedTime
        {
            get { return time / length; }
            set { time = value * length; }
        }

        internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
    }

    public class Animation : Behaviour
    {
        public WrapMode wrapMode = WrapMode.Default;
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        List<string> queued = new List<string>();

        /// <summary>A copy made by Instantiate takes its own copies of the states and the queue.</summary>
        internal override void AfterClone()
        {
            Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
            foreach (var kv in states) copy[kv.Key] = kv.Value.Copy();
            states = copy;
            queued = new List<string>(queued);
        }

        /// <summary>The state of the named clip; one is made for any name asked for.</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState { name = name, wrapMode = wrapMode };
                    states[name] = s;
                }
                return s;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in states.Values) if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name) { return this[name].enabled; }

        static void Rewind(AnimationState s)
        {
            s.enabled = false;
            s.time = 0f;
            s.weight = 0f;
        }

        /// <summary>Starts the state, stopping the others of its layer; a state already playing is not rewound.</summary>
        public bool Play(string name)
        {
            AnimationState target = this[name];
            foreach (AnimationState s in states.Values)
                if (s != target && s.layer == target.layer && s.enabled) Rewind(s);
            queued.Clear();
            if (!target.enabled)
            {
                target.enabled = true;
                target.time = 0f;
            }
            target.weight = 1f;
            return true;
        }

        /// <summary>As Play; with no blending to show, the fade takes no time.</summary>
        public void CrossFade(string name) { Play(name); }
        public void CrossFade(string name, float fadeLength) { Play(name); }

        /// <summary>Starts the state without stopping the others.</summary>
        public void Blend(string name) { Blend(name, 1f, 0.3f); }
        public void Blend(string name, float targetWeight) { Blend(name, targetWeight, 0.3f); }
        public void Blend(string name, float targetWeight, float fadeLength)
        {
            AnimationState target = this[name];
            if (!target.enabled)
            {
                target.enabled = true;
                target.time = 0f;
            }
            target.weight = targetWeight;
        }

        public AnimationState CrossFadeQueued(string name) { return CrossFadeQueued(name, 0.3f, QueueMode.CompleteOthers); }
        public AnimationState CrossFadeQueued(string name, float fadeLength) { return CrossFadeQueued(name, fadeLength, QueueMode.CompleteOthers); }

        /// <summary>
        /// PlayNow starts the state at once. CompleteOthers starts it once every playing state has
        /// run through its length; those states are then stopped.
        /// </summary>
        public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue)
        {
            if (queue == QueueMode.PlayNow) Play(name);
            else queued.Add(name);
            return this[name];
        }

        public void Stop()
        {
            foreach (AnimationState s in states.Values) Rewind(s);
            queued.Clear();
        }

        public void Stop(string name) { Rewind(this[name]); }

        void Advance(float dt)
        {
            foreach (AnimationState s in states.Values)
                if (s.enabled) s.time += dt * s.speed;
            if (queued.Count == 0) return;
            foreach (AnimationState s in states.Values)
                if (s.enabled && s.time < s.length) return;
            string next = queued[0];
            queued.RemoveAt(0);
            List<string> rest = new List<string>(queued);
            foreach (AnimationState s in states.Values) Rewind(s);
            Play(next);
            queued.AddRange(rest);
        }

        /// <summary>Called by the loop once a frame: advances every enabled Animation in the scene.</summary>
        internal static void Step(float dt)
        {
            foreach (Animation a in EngineLoop.Live<Animation>())
                if (a.enabled) a.Advance(dt);
        }
    }
}
