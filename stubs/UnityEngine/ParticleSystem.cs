// Stand-in for the Unity engine's ParticleSystem (UnityEngine): keeps its play state and main settings, and its renderer's material; nothing is simulated.
using System;

namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        // A value that may vary up to a bound.
        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                constantMax = constant;
            }
        }

        // A colour that may vary between two bounds.
        [Serializable]
        public struct MinMaxGradient
        {
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
            }
        }

        // The main settings, a view onto the system that owns them.
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startLifetime
            {
                get { return system.m_StartLifetime; }
            }

            public MinMaxGradient startColor
            {
                get { return system.m_StartColor; }
                set { system.m_StartColor = value; }
            }

            public float simulationSpeed
            {
                get { return system.m_SimulationSpeed; }
                set { system.m_SimulationSpeed = value; }
            }
        }

        [SerializeField] MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white, Color.white);
        [SerializeField] float m_SimulationSpeed = 1f;
        bool playing;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Emit(int count)
        {
        }

        public void Clear()
        {
        }
    }

    // The renderer that comes with every particle system: keeps its material.
    public sealed class ParticleSystemRenderer : Component
    {
        public Material material { get; set; }
    }
}
