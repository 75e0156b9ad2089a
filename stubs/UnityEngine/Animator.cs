// Stand-in for the Unity engine's Animator and animation assets (UnityEngine: Animator, AnimatorStateInfo,
// RuntimeAnimatorController, AnimationClip, AnimationEvent): plays a clip of its controller by name for the
// clip's length and calls the clip's events by method name on the object's behaviours as time passes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    // A clip has no curves here, only its length and events.
    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public float length { get; set; }

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
        }
    }

    // One state per clip, named after the clip.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> live = new List<Animator>();

        [SerializeField] RuntimeAnimatorController m_Controller;
        AnimationClip current;
        float time;
        bool fresh;

        static Animator()
        {
            EngineHost.FrameTick += TickAll;
            EngineHost.Cleared += live.Clear;
        }

        public Animator()
        {
            live.Add(this);
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            AnimationClip clip = m_Controller?.animationClips.FirstOrDefault(c => c != null && c.name == stateName);
            if (clip == null)
            {
                Debug.LogWarning("Animator.Play: state not found: " + stateName);
                return;
            }
            current = clip;
            time = Mathf.Clamp01(normalizedTime) * clip.length;
            fresh = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = current != null ? current.length : 0f };
        }

        static void TickAll(float deltaTime)
        {
            live.RemoveAll(a => a == null);
            foreach (Animator a in live.ToArray())
            {
                if (a != null && a.current != null && a.isActiveAndEnabled)
                {
                    a.Advance(deltaTime);
                }
            }
        }

        // Moves the clip on and fires the events passed on the way (on the first step those at the start too).
        void Advance(float deltaTime)
        {
            if (!fresh && time >= current.length)
            {
                return;
            }
            AnimationClip clip = current;
            float from = time;
            bool first = fresh;
            fresh = false;
            time = Mathf.Min(time + deltaTime, clip.length);
            foreach (AnimationEvent e in clip.events.OrderBy(e => e.time))
            {
                if ((first ? e.time >= from : e.time > from) && e.time <= time)
                {
                    Fire(e);
                    if (current != clip || this == null)
                    {
                        return;
                    }
                }
            }
        }

        // Calls the named method on every behaviour of this object that has it.
        void Fire(AnimationEvent e)
        {
            foreach (Component c in gameObject.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    mb.CallMessage(e.functionName);
                }
            }
        }
    }
}
