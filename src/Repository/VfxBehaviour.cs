/*
 * Plays the listed particle systems and VFX Graph effects when an Animator state is entered, and
 * stops them all when it is exited, particle systems first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

namespace TerraScape.Animations
{
    public class VfxBehaviour : StateMachineBehaviour
    {
        [SerializeField] private List<ParticleSystem> particleSystems = new();
        [SerializeField] private List<VisualEffect> visualEffects = new();

        /// <summary>
        /// Unity invokes this when the owning Animator state starts.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            StartVfx();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            StopVfx();
        }

        private void StartVfx()
        {
            // Play on an already playing system continues it rather than duplicating it.
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                particleSystem.Play();
            }

            foreach (VisualEffect visualEffect in visualEffects)
            {
                visualEffect.Play();
            }
        }

        private void StopVfx()
        {
            // ParticleSystem.Stop by default stops emission and lets live particles finish their
            // lifetime.
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                particleSystem.Stop();
            }

            // VisualEffect.Stop sends the stop event, which halts spawning in the graph.
            foreach (VisualEffect visualEffect in visualEffects)
            {
                visualEffect.Stop();
            }
        }
    }
}
