/*
 * Particle effect that also keeps the material of its particle renderer; playing and timing work
 * the same as in its base class.
 */
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ColorMatParticle : ParticleEffect
    {
        /// <summary>
        /// The particle system's material, taken from its renderer during PreInit.
        /// </summary>
        private Material _mat;
        public override void PreInit()
        {
            base.PreInit();
            // Renderer.material gives this renderer's own material instance.
            _mat = GetComponent<ParticleSystemRenderer>().material;

        }

        public override void PlayEffect(Vector2 spawnPos, Quaternion rotation, System.Action<EffectInfo> OnComplete, EffectType effectType)
        {
            base.PlayEffect(spawnPos, rotation, OnComplete, effectType);
            ParticleSystem.Play();
        }

        public override float GetEffectingTime()
        {
            // For a constant lifetime this is that constant; for a random range it is the upper
            // bound, so it covers the longest-lived particle.
            return ParticleSystem.main.startLifetime.constantMax;
        }
    }
}
