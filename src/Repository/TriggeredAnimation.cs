/*
 * Starts and stops scene visual effects by string id. Plain objects are switched active or
 * inactive, and VFX elements are played or stopped. Potential elements start or stop only when a
 * chance roll on their startChance or stopChance succeeds, and they can play audio through
 * audioTrigger. randomPlayingVfxIds records which potential ids count as playing, and both the
 * by-id and random methods read and update it. Awake hides potential effects first, so activating
 * one must switch its object back on.
 */
using System.Collections.Generic;
using MyBox;
using TerraScape.Audio;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.VFX;
using Helper = TerraScape.Utilities.Helper;

namespace TerraScape.Animations
{
    public class TriggeredAnimation : MonoBehaviour
    {
        [SerializeField] private List<VfxObject> visualEffectObjects = new();
        [SerializeField] private List<VfxElement> visualEffectElements = new();
        [SerializeField] private List<PotentialVfxElement> potentialVisualEffectElements = new();

        [SerializeField] private int maxParallelRandomEffects = 1;
        /// <summary>
        /// Ids of potential elements started and not yet stopped. An id is added at most once, so
        /// Count is the number of distinct started entries, which the random methods compare with
        /// maxParallelRandomEffects.
        /// </summary>
        private List<string> randomPlayingVfxIds = new();

        [SerializeField, Tooltip("Plays audio when using a potential/random potential vfx")] public bool useAudio;
        [SerializeField, ConditionalField(nameof(useAudio))] public TriggerAmbientAnimationAudio audioTrigger;

        private void Awake()
        {
            if (potentialVisualEffectElements.Count > 0)
            {
                for (int i = 0; i < potentialVisualEffectElements.Count; i++)
                {
                    if (potentialVisualEffectElements[i].effect != null)
                    {
                        // Hides each assigned potential effect up front. ActivatePotentialEffect
                        // reactivates the GameObject before calling Play.
                        potentialVisualEffectElements[i].effect.gameObject.SetActive(false);
                    }
                }
            }
        }

        #region Public Vfx Methods

        public void ActivateObject(string id)
        {
            var found = GetVfxObjectById(id);
            // found is a copy of the matching struct entry. An unknown id is ignored, as in every
            // by-id method here.
            if (found.HasValue)
            {
                found.Value.gameobject.SetActive(true);
            }
        }

        public void DeactivateObject(string id)
        {
            var found = GetVfxObjectById(id);
            if (found.HasValue)
            {
                found.Value.gameobject.SetActive(false);
            }
        }

        public void ActivateEffect(string id)
        {
            var found = GetVfxElementById(id);
            if (found.HasValue)
            {
                found.Value.effect.Play();
            }
        }

        public void DeactivateEffect(string id)
        {
            var found = GetVfxElementById(id);
            if (found.HasValue)
            {
                found.Value.effect.Stop();
            }
        }

        public void ActivatePotentialEffect(string id)
        {
            var found = GetPotentialVfxElementById(id);
            // Acts only if the id exists and Helper.ChanceNormalizedToBool returns true for
            // startChance. A failed roll changes nothing. useParticleSystemsInstead picks between
            // every ParticleSystem under objectWithParticleSystems and the single effect.
            if (found.HasValue && Helper.ChanceNormalizedToBool(found.Value.startChance))
            {
                if (found.Value.useParticleSystemsInstead && found.Value.objectWithParticleSystems != null)
                {
                    foreach (var system in found.Value.objectWithParticleSystems.GetComponentsInChildren<ParticleSystem>())
                    {
                        system.Play();
                    }
                }
                else if (!found.Value.useParticleSystemsInstead && found.Value.effect != null)
                {
                    found.Value.effect.gameObject.SetActive(true);
                    found.Value.effect.Play();
                }   

                // Audio and tracking run even when the chosen target is unassigned and nothing
                // visible plays. This method does not check maxParallelRandomEffects, so starts
                // made here can push the count past the cap.
                audioTrigger?.PlaySFX(id);

                if (!randomPlayingVfxIds.Contains(id))
                {
                    randomPlayingVfxIds.Add(id);
                }
            }
        }

        public void DeactivatePotentialEffect(string id)
        {
            var found = GetPotentialVfxElementById(id);
            if (found.HasValue && Helper.ChanceNormalizedToBool(found.Value.stopChance))
            {
                if (found.Value.useParticleSystemsInstead && found.Value.objectWithParticleSystems != null)
                {
                    foreach (var system in
                             found.Value.objectWithParticleSystems.GetComponentsInChildren<ParticleSystem>())
                    {
                        system.Stop();
                    }
                }
                else if (!found.Value.useParticleSystemsInstead && found.Value.effect != null)
                {
                    // Stops before hiding, the reverse of activation, which shows the object
                    // before playing it.
                    found.Value.effect.Stop();
                    found.Value.effect.gameObject.SetActive(false);
                }

                if (randomPlayingVfxIds.Contains(id))
                {
                    randomPlayingVfxIds.Remove(id);
                }
            }
        }

        public void ActivateRandomPotentialEffect()
        {
            // Example: with maxParallelRandomEffects 2 and two tracked ids, the call returns
            // without rolling. A cap of 0 or less blocks every random start.
            if (randomPlayingVfxIds.Count >= maxParallelRandomEffects)
            {
                return;
            }

            // Any entry may be picked, including one already tracked. That entry is then replayed,
            // but its id is not added again, so the count does not grow.
            PotentialVfxElement potVfxEl = potentialVisualEffectElements.GetRandomObjectFromList();
            if (Helper.ChanceNormalizedToBool(potVfxEl.startChance))
            {
                if (potVfxEl.useParticleSystemsInstead && potVfxEl.objectWithParticleSystems != null)
                {
                    foreach (var system in potVfxEl.objectWithParticleSystems.GetComponentsInChildren<ParticleSystem>())
                    {
                        system.Play();
                    }
                }
                else if (!potVfxEl.useParticleSystemsInstead && potVfxEl.effect != null)
                {
                    potVfxEl.effect.gameObject.SetActive(true);
                    potVfxEl.effect.Play();
                }

                audioTrigger?.PlaySFX(potVfxEl.id);
                
                if (!randomPlayingVfxIds.Contains(potVfxEl.id))
                {
                    randomPlayingVfxIds.Add(potVfxEl.id);
                }
            }
        }

        public void DeactivateRandomPotentialEffect()
        {
            // The pick is not limited to tracked ids, so an entry that is not playing may be
            // stopped. In that case the list stays the same.
            PotentialVfxElement potVfxEl = potentialVisualEffectElements.GetRandomObjectFromList();
            if (Helper.ChanceNormalizedToBool(potVfxEl.stopChance))
            {
                if (potVfxEl.useParticleSystemsInstead && potVfxEl.objectWithParticleSystems != null)
                {
                    foreach (var system in
                             potVfxEl.objectWithParticleSystems.GetComponentsInChildren<ParticleSystem>())
                    {
                        system.Stop();
                    }
                }
                else if (!potVfxEl.useParticleSystemsInstead && potVfxEl.effect != null)
                {
                    potVfxEl.effect.Stop();
                    potVfxEl.effect.gameObject.SetActive(false);
                }

                if (randomPlayingVfxIds.Contains(potVfxEl.id))
                {
                    randomPlayingVfxIds.Remove(potVfxEl.id);
                }
            }
        }

        public void TriggerPotentialEffect(string id)
        {
            // Toggles by tracked state, not by what is visible. Both directions are chance-gated,
            // so a failed roll leaves the id as it was for the next call.
            if (randomPlayingVfxIds.Contains(id))
            {
                DeactivatePotentialEffect(id);
            }
            else
            {
                ActivatePotentialEffect(id);
            }
        }

        public void TriggerRandomPotentialEffect()
        {
            // Starts when nothing is tracked, stops when the count is exactly at the cap, and
            // otherwise flips a 0.5 chance. Example: a cap of 3 with one tracked id gives a coin
            // flip. If by-id starts pushed the count above the cap, the coin flip still runs, but
            // a start attempt returns at once.
            if (randomPlayingVfxIds.Count == 0)
            {
                ActivateRandomPotentialEffect();
            }
            else if (randomPlayingVfxIds.Count == maxParallelRandomEffects)
            {
                DeactivateRandomPotentialEffect();
            }
            else
            {
                if (Helper.ChanceNormalizedToBool(0.5f))
                {
                    ActivateRandomPotentialEffect();
                }
                else
                {
                    DeactivateRandomPotentialEffect();
                }
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// A linear scan returns the first entry whose id equals the argument, or null if none
        /// matches. The nullable return means entries are structs, so callers get copies.
        /// </summary>
        private VfxObject? GetVfxObjectById(string id)
        {
            for (int i = 0; i < visualEffectObjects.Count; i++)
            {
                if (visualEffectObjects[i].id.Equals(id))
                {
                    return visualEffectObjects[i];
                }
            }

            return null;
        }

        private VfxElement? GetVfxElementById(string id)
        {
            for (int i = 0; i < visualEffectElements.Count; i++)
            {
                if (visualEffectElements[i].id.Equals(id))
                {
                    return visualEffectElements[i];
                }
            }

            return null;
        }

        private PotentialVfxElement? GetPotentialVfxElementById(string id)
        {
            for (int i = 0; i < potentialVisualEffectElements.Count; i++)
            {
                if (potentialVisualEffectElements[i].id.Equals(id))
                {
                    return potentialVisualEffectElements[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Writes a whole struct over the first entry with the given id, because changing a
        /// returned copy would not alter the list. If no entry matches, the list is left unchanged.
        /// </summary>
        private void SetPotentialVfxElementById(string id, PotentialVfxElement element)
        {
            for (int i = 0; i < potentialVisualEffectElements.Count; i++)
            {
                if (potentialVisualEffectElements[i].id.Equals(id))
                {
                    potentialVisualEffectElements[i] = element;
                    break;
                }
            }
        }

        #endregion
    }
}
