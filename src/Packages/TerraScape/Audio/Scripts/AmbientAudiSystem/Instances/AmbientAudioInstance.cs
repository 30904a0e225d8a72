/*
 * Holds one AudioSource used by the ambient audio system, so it can be faded out over a given time
 * through AudioSystem.FadeOut.
 */
using UnityEngine;

namespace TerraScape.Audio
{
    public class AmbientAudioInstance
    {
        public AudioSource audioSource;

        public AmbientAudioInstance()
        {
        }

        public AmbientAudioInstance(AudioSource audioSource)
        {
            this.audioSource = audioSource;
        }

        public void Despawn(float fadeOutTime)
        {
            AudioSystem.FadeOut(audioSource, fadeOutTime, true);
        }
    }
}
