/*
 * Describes one candidate effect, which is either a VisualEffect or a GameObject holding particle
 * systems, as chosen by a flag, with start and stop chances each in the range 0 to 1.
 */
using MyBox;
using UnityEngine;
using UnityEngine.VFX;

namespace TerraScape.Animations
{
    [System.Serializable]
    public struct PotentialVfxElement
    {
        public string id;
        public bool useParticleSystemsInstead;

        /// <summary>
        /// The inverted ConditionalField shows this only while useParticleSystemsInstead is false,
        /// and the field below only while it is true, so the Inspector offers one source at a time.
        /// </summary>
        [ConditionalField(nameof(useParticleSystemsInstead), true)]
        public VisualEffect effect;

        [ConditionalField(nameof(useParticleSystemsInstead))]
        public GameObject objectWithParticleSystems;

        [Range(0, 1f)]
        public float startChance;

        [Range(0, 1f)]
        public float stopChance;

        /// <summary>
        /// These are private and have no SerializeField, so Unity does not save them with the
        /// struct.
        /// </summary>
        private Vector3 effectLocalPosition;
        private TerraScape.Optimizations.ObjectPoolConfig poolConfig;
    }
} // namespace TerraScape.Animations
