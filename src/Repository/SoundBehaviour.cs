/*
 * Plays a clip when the animator enters the state carrying this behaviour, and stops it when the
 * state exits. Sound is produced only when location is local. With an assigned audioSource the
 * clip plays through that source; otherwise a temporary source is spawned at soundPosition.
 */
using MyBox;
using TerraScape.Audio;
using UnityEngine;

namespace TerraScape.Animations
{
    public class SoundBehaviour : StateMachineBehaviour
    {
        [SerializeField] private AudioClip clip;
        [SerializeField] private bool loop;
        [SerializeField] private AudioSource audioSource;
        [SerializeField, ConditionalField(nameof(audioSource))] private AudioLocation location;
        [SerializeField, ConditionalField(nameof(audioSource))] private RectTransform soundPosition;

        private enum AudioLocation
        {
            local,
            global
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            PlaySound();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            StopSound();
        }

        private void PlaySound()
        {
            if (location == AudioLocation.local)
            {
                if (audioSource != null)
                {
                    audioSource.loop = loop;
                    // A looping sound must be set as the source's clip so that Play repeats it and
                    // Stop can end it. A one-shot leaves the source's current clip untouched.
                    if (loop)
                    {
                        audioSource.clip = clip;
                        audioSource.Play();
                    }
                    else
                    {
                        audioSource.PlayOneShot(clip);
                    }
                }
                else
                {
                    // Without a source, the clip plays at soundPosition's world position.
                    // StopSound has nothing to stop in this case, so it skips it.
                    AudioSource.PlayClipAtPoint(clip, soundPosition.position);
                }
            }
        }

        private void StopSound()
        {
            if (location == AudioLocation.local)
            {
                if (audioSource != null)
                {
                    audioSource.loop = loop;
                    audioSource.Stop();
                }
            }
        }
    }
}
