// Stand-in for Unity's engine (ParticleSystem): not Unity itself. Nothing is emitted or drawn; the system keeps its
// settings, its play state (a system that does not loop stops after its duration and particle lifetime) and the
// particles set on it.
using System;

namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, ConeVolume = 7 }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
        }

        [Serializable]
        public class ShapeModule
        {
            public ParticleSystemShapeType shapeType { get; set; } = ParticleSystemShapeType.Cone;
            public float radius { get; set; } = 1f;
            public float length { get; set; } = 5f;
            public Vector3 box { get; set; } = Vector3.one;
        }

        [System.NonSerialized] float m_Started = -1f;
        Particle[] m_Particles = new Particle[0];
        public ShapeModule shape { get; } = new ShapeModule();
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public int maxParticles { get; set; } = 1000;

        public bool isPlaying => m_Started >= 0f && (loop || Time.time - m_Started < duration + startLifetime);
        public bool isStopped => !isPlaying;
        public void Play() { if (!isPlaying) m_Started = Time.time; }
        public void Stop() { m_Started = -1f; }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Length);
            Array.Copy(m_Particles, particles, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles = new Particle[Math.Min(size, maxParticles)];
            Array.Copy(particles, m_Particles, m_Particles.Length);
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }
}
