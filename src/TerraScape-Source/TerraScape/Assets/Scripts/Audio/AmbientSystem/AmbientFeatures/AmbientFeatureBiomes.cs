/*
 * Plays one looping ambient clip for the biome that dominates the sampled cell area and keeps it
 * positioned at the centre cell. Each tick it weights every sampled cell by biome and takes the
 * heaviest biome. If that matches the playing one, it just moves the source. Otherwise it fades
 * the old sound out and counts a transition timer down by the system's tick interval before
 * starting the new biome's sound.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Audio
{
    [System.Serializable]
    public class AmbientFeatureBiomes : AmbientFeature
    {
        [SerializeField] private float biomeFadeInTime = 1.0f;
        [SerializeField] private float biomeFadeOutTime = 2.0f;
        [SerializeField] private int hexCellBaseWeight = 1;
        [SerializeField, Tooltip("Time until it swtiches to a new transition")] private float defaultTransitionTime = 1.0f;

        /// <summary>
        /// Holds only biomes that have an ambient clip, so cells of other biomes add no weight.
        /// </summary>
        private List<AmbientBiomeSetting> biomeSettings = new List<AmbientBiomeSetting>();
        private AmbientBiomeSetting currentBiomeSettings;
        /// <summary>
        /// Carries over between ticks and is reset only when a sound starts, so a countdown that is
        /// already running is not restarted.
        /// </summary>
        private float timer = 1.0f;
        protected AudioSource ambientSource;

        public override void Initialize(AmbientAudioSystem ambientAudioSystem)
        {
            featureType = FeatureType.Biomes;
            this.ambientAudioSystem = ambientAudioSystem;
            ResetTransitionTimer();

            var allBiomes = Configurations._configs.mapBiomes.GetAllBiomes();
            for (int i = 0; i < allBiomes.Count; i++)
            {
                if (allBiomes[i].AmbientClip != null)
                {
                    biomeSettings.Add(new AmbientBiomeSetting(allBiomes[i]));
                }
            }
        }

        public override void OnUpdate()
        {
            if (!Enabled || !IsPlaying)
            {
                if (ambientSource != null)
                {
                    StopAllSounds();
                }
                return;
            }
            var go = GetMajorBiome();
            // A missing source also falls through to the timer, so after a stop even the same
            // biome restarts only once the timer expires.
            if (ambientSource != null && go == currentBiomeSettings)
            {
                ambientSource.transform.position = ambientAudioSystem.GetCurrentCenterCell.WorldPosition;
                return;
            }

            if(TransitionTimer())
            {
                currentBiomeSettings = go;
                UpdateAmbientSound();
            }
        }

        /// <summary>
        /// Stops the current sound at once, so a biome change gives silence during the countdown.
        /// Example: a defaultTransitionTime of 1.0 at 10 ticks per second subtracts 0.1 per tick,
        /// so the new sound starts around the tenth tick.
        /// </summary>
        private bool TransitionTimer()
        {
            if (ambientSource != null)
            {
                StopAllSounds();
            }
            timer -= ambientAudioSystem.GetUpdateTime;

            if (timer > 0.0f)
            {
                return false;
            }
            return true;
        }

        private void ResetTransitionTimer()
        {
            timer = defaultTransitionTime;
        }

        private void UpdateAmbientSound()
        {
            ResetTransitionTimer();

            if (ambientSource == null)
            {
                StartSound(null);
            }
            else
            {
                StopAllSounds();
                StartSound(null);
            }
        }

        /// <summary>
        /// Example: with base weight 1, seven forest cells at multiplier 1 and four desert cells at
        /// multiplier 2 give 7 against 8, so desert wins. Ties keep the earlier setting, and with
        /// no matching cells element 0 is returned. Weights are zeroed afterwards, so each call
        /// starts fresh.
        /// </summary>
        private AmbientBiomeSetting GetMajorBiome()
        {
            var currentCells = ambientAudioSystem.CurrentCells;

            for (int i = 0; i < currentCells.Count; i++)
            {
                if (currentCells[i] == null)
                {
                    continue;
                }

                for (int j = 0; j < biomeSettings.Count; j++)
                {
                    AmbientBiomeSetting current = biomeSettings[j];

                    if (current.biome == currentCells[i].CurrentBiome)
                    {
                        current.weight += hexCellBaseWeight * current.weightMultiplier;
                    }
                }
            }

            var biggest = biomeSettings[0];
            for (int i = 0; i < biomeSettings.Count; i++)
            {
                if(biomeSettings[i].weight > biggest.weight)
                {
                    biggest = biomeSettings[i];
                }
            }

            for (int i = 0; i < biomeSettings.Count; i++)
            {
                biomeSettings[i].weight = 0.0f;
            }

            return biggest;
        }

        public override void StartSound(HexCell hexCell)
        {
            // The hexCell argument is ignored; the source is placed at the system's current centre
            // cell.
            ambientSource = CreateAudioSource(ambientAudioSystem.GetCurrentCenterCell, currentBiomeSettings.audioClip, currentBiomeSettings.volume, biomeFadeInTime);
        }

        public override void StopAllSounds()
        {
            if (ambientSource != null)
            {
                // Clearing the field after the fade starts lets a new biome sound start
                // immediately.
                AudioSystem.FadeOut(ambientSource, biomeFadeOutTime, true);
                ambientSource = null;
            }
        }
    }
}
