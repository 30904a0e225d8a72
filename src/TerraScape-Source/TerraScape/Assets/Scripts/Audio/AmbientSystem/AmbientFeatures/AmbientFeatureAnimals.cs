/*
 * Plays one-shot animal sounds near the listener's area instead of keeping loops running. Animals
 * are registered and removed through AddAnimal and RemoveAnimal. Each update, while enabled and
 * the current layer includes this feature, it asks the registered animals within reach of the
 * system's current center cell to play. It stops once amountPlayedPerUpdate of them report
 * success. Because it owns no looping sources, StopAllSounds has nothing to do.
 */
using MyBox;
using System.Collections.Generic;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Audio
{
    public class AmbientFeatureAnimals : AmbientFeature
    {
        public enum AnimalType
        {
            Eagle,
            Deer
        }

        [SerializeField, Tooltip("The base distance which will be multiplied by the sample range of the layer.")] private float maxBaseDistance = 18.0f;
        [SerializeField] private int amountPlayedPerUpdate = 3;

        private List<AmbientAnimal> ambientAnimals = new List<AmbientAnimal>();

        public override void Initialize(AmbientAudioSystem ambientAudioSystem)
        {
            this.ambientAudioSystem = ambientAudioSystem;
            featureType = FeatureType.Animals;
        }

        public override void OnUpdate()
        {
            if (!Enabled || !IsPlaying)
            {
                return;
            }

            StartSound(ambientAudioSystem.GetCurrentCenterCell);
        }

        public override void StartSound(HexCell hexCell)
        {
            var pos = hexCell.WorldPosition;
            // Example: the default 18 with a layer sample range of 2 gives a radius of 36.
            var distance = maxBaseDistance * ambientAudioSystem.CurrentAmbientLayer.GetSampleRange;

            int amountPlayed = 0;
            int ambientAnimalCount = ambientAnimals.Count;

            // The scan always begins at index 0, so animals earlier in the list get the first
            // chance on each update.
            for (int i = 0; i < ambientAnimalCount; i++)
            {
                // Uses <=, so unlike InRange in the base class an animal exactly on the radius
                // counts.
                if (Vector3.Distance(pos, ambientAnimals[i].GetWorldPosition) <= distance)
                {
                    if (ambientAnimals[i].TryPlay(ambientAudioSystem.VolumeMul))
                    {
                        amountPlayed++;
                    }
                }

                // Only successful plays count toward the limit, so animals that decline do not use
                // up the quota.
                if(amountPlayed >= amountPlayedPerUpdate)
                {
                    break;
                }
            }
        }

        public override void StopAllSounds()
        {
            //Nothing to stop
        }

        public void AddAnimal(AmbientAnimal ambientAnimal)
        {
            ambientAnimals.Add(ambientAnimal);
        }

        public void RemoveAnimal(AmbientAnimal ambientAnimal)
        {
            ambientAnimals.Remove(ambientAnimal);
        }

        private void OnDrawGizmosSelected()
        {
            if(ambientAudioSystem != null && ambientAudioSystem.DebugMode)
            {
                // Draws the same radius that StartSound uses, shown only in debug mode and after
                // Initialize has set the system.
                Gizmos.DrawWireSphere(ambientAudioSystem.GetCurrentCenterCell.WorldPosition, maxBaseDistance * ambientAudioSystem.CurrentAmbientLayer.GetSampleRange);
            }
        }
    }
}
