// Stand-in for the Unity engine: animators that play clips and send their events as messages. The
// clips and their events are asset data that the host fills in.
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    /// <summary>A state of a controller: its name, length, looping and events.</summary>
    public class AnimationClip : Object
    {
        internal readonly float length;
        internal readonly bool isLooping;
        internal readonly AnimationEvent[] events;

        public AnimationClip(string name, float length, bool isLooping, params AnimationEvent[] events)
        {
            this.name = name;
            this.length = length;
            this.isLooping = isLooping;
            this.events = events.OrderBy(e => e.time).ToArray();
        }
    }

    /// <summary>Calls functionName at time; a parameter of the method takes intParameter (also as an enum), floatParameter or stringParameter by its type.</summary>
    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        AnimationClip current;
        float clipTime;
        bool fresh;

        public float speed { get; set; } = 1f;

        /// <summary>Assigning a controller starts its first clip.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; Begin(value?.animationClips.FirstOrDefault()); }
        }

        /// <summary>Starts the state from its beginning, unless it is already the one playing; an unknown state changes nothing.</summary>
        public void Play(string stateName, int layer = -1)
        {
            if (current != null && current.name == stateName) return;
            var clip = controller?.animationClips.FirstOrDefault(c => c.name == stateName);
            if (clip != null) Begin(clip);
        }

        void Begin(AnimationClip clip)
        {
            current = clip;
            clipTime = 0f;
            fresh = true;
        }

        internal override void OnCloned() => Begin(controller?.animationClips.FirstOrDefault());

        internal void Advance(float deltaTime)
        {
            var clip = current;
            if (clip == null || (!fresh && !clip.isLooping && clipTime >= clip.length)) return;
            float from = clipTime, to = clipTime + deltaTime * speed;
            bool fromIncluded = fresh;
            fresh = false;
            while (true)
            {
                float end = Mathf.Min(to, clip.length);
                foreach (var e in clip.events.Where(e => (fromIncluded ? e.time >= from : e.time > from) && e.time <= end))
                {
                    Engine.SendMessage(gameObject, e.functionName, e);
                    if (current != clip || fresh) return;
                }
                if (to < clip.length || !clip.isLooping || clip.length <= 0f)
                {
                    clipTime = end;
                    return;
                }
                to -= clip.length;
                from = clipTime = 0f;
                fromIncluded = true;
            }
        }
    }
}
