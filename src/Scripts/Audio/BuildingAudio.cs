using UnityEngine;

namespace TerraScape.Audio
{
    /// <summary>
    /// Plays the one-shot sounds of a placed building from its own audio sources.
    /// </summary>
    public class BuildingAudio : MonoBehaviour
    {
        [SerializeField] private AudioSource sfxSource;
        [SerializeField] private AudioSource uiSource;

        public void PlayOneShotSfx(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null && sfxSource != null)
            {
                sfxSource.PlayOneShot(clip, volumeScale);
            }
        }

        public void PlayOneShotUi(AudioClip clip, float volumeScale = 1f, float pitch = 1f)
        {
            if (clip != null && uiSource != null)
            {
                uiSource.pitch = pitch;
                uiSource.PlayOneShot(clip, volumeScale);
            }
        }
    }
}
