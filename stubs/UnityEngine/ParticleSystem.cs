// Stand-in for the Unity engine's ParticleSystem (UnityEngine): keeps its play state, main settings and a count of emitted particles; nothing is simulated.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // A value that may vary between two bounds; a constant has both bounds equal.
        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public float constant
            {
                get { return constantMax; }
                set { constantMin = constantMax = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // A colour that may vary between two bounds.
        [Serializable]
        public struct MinMaxGradient
        {
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color)
            {
                colorMin = color;
                colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
            }

            public Color color
            {
                get { return colorMax; }
                set { colorMin = colorMax = value; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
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
                set { system.m_StartLifetime = value; }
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
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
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

        // Particles are only counted, not simulated.
        public int particleCount { get; private set; }

        public void Emit(int count)
        {
            particleCount += count;
        }

        public void Clear()
        {
            particleCount = 0;
        }
    }
}
