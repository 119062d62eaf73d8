// Stand-in for the Unity engine: legacy animation. Clips have a name and a length but no curves;
// a state plays from Play until its length has passed in game time (Time.time) at its speed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        float len;
        public float length { get { return len; } }

        // Host-facing part, not engine API: a clip of the given length with no curves.
        public AnimationClip(string name, float length) { this.name = name; len = length; }
    }

    public sealed class AnimationState
    {
        internal string name;
        internal AnimationClip clip;
        internal bool playing;
        internal float start;
        public float speed = 1;

        internal AnimationState() { }
        internal bool running { get { return playing && (Time.time - start) * speed < clip.length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();

        AnimationState State(string name) { return states.Find(s => s.name == name); }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = State(newName);
            if (s == null) states.Add(s = new AnimationState { name = newName });
            s.clip = clip;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = State(name);
            return s == null ? null : s.clip;
        }

        // Stops the other states; a state that is still running goes on without rewinding.
        public bool Play(string animation)
        {
            AnimationState s = State(animation);
            if (s == null || s.clip == null) return false;
            foreach (AnimationState o in states) if (o != s) o.playing = false;
            if (!s.running) { s.playing = true; s.start = Time.time; }
            return true;
        }

        public void Stop() { foreach (AnimationState s in states) s.playing = false; }

        public void Stop(string name)
        {
            AnimationState s = State(name);
            if (s != null) s.playing = false;
        }

        public void Rewind(string name)
        {
            AnimationState s = State(name);
            if (s != null) s.start = Time.time;
        }

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
    }
}
