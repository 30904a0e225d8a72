/*
 * Base class for one kind of ambient sound driven by the AmbientAudioSystem. Subclasses receive
 * the system in Initialize and are then ticked through OnUpdate. A feature counts as playing only
 * while the system's current ambient layer is one of its configured layer types. Sample distances
 * are scaled by that layer's sample range. CreateAudioSource gives subclasses a looping, fading-in
 * 3D source.
 */
using System.Collections.Generic;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Audio
{
    public abstract class AmbientFeature : MonoBehaviour
    {
        public enum FeatureType
        {
            Biomes,
            Buildings,
            Transitions,
            Animals,
            River,
            Waterfall,
            HexFeature
        }

        [SerializeField] private bool enabled = true;
        [SerializeField] private List<AmbientLayerType> ambientLayerTypes;

        protected FeatureType featureType;
        protected AmbientAudioSystem ambientAudioSystem;
        abstract public void Initialize(AmbientAudioSystem ambientAudioSystem);
        abstract public void OnUpdate();
        abstract public void StartSound(HexCell hexCell);
        abstract public void StopAllSounds();

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Turning the feature off stops its sounds first, and this happens on every false
                // assignment, even when it was already off.
                if (!value)
                {
                    StopAllSounds();
                }
                enabled = value;
            }
        }

        /// <summary>
        /// Needs Initialize to have set ambientAudioSystem and the serialized layer list to be
        /// assigned.
        /// </summary>
        public bool IsPlaying => ambientLayerTypes.Contains(ambientAudioSystem.CurrentAmbientLayer.GetAmbientLayerType);

        public FeatureType GetFeatureType => featureType;

        protected float GetSampleDistance(float baseSampleDistance)
        {
            return baseSampleDistance * ambientAudioSystem.CurrentAmbientLayer.GetSampleRange;
        }

        protected bool InRange(HexCell centerCell, HexCell hexCell, float baseSampleDistance)
        {
            // Strict comparison: with a base distance of 10 and a layer range of 1.5 the limit is
            // 15, so a cell exactly 15 units away is out of range.
            if (Vector3.Distance(centerCell.WorldPosition, hexCell.WorldPosition) < GetSampleDistance(baseSampleDistance))
            {
                return true;
            }

            return false;
        }

        protected AudioSource CreateAudioSource(HexCell hexCell, AudioClip clip, float volume, float fadeInTime)
        {
            var source = AudioSystem.Spawn3DSource(hexCell.WorldPosition, clip, volume * ambientAudioSystem.VolumeMul);
            // Starting at a random point in the clip keeps sources that share a clip from playing
            // in step.
            source.time = UnityEngine.Random.value * clip.length;
            source.loop = true;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.Play();

            AudioSystem.FadeIn(source, fadeInTime);
            return source;
        }
    }
}
