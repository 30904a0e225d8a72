using UnityEngine;

namespace TerraScape.Audio
{
    /// <summary>
    /// Plays a UI sound when the toggle on the same object is switched on or off.
    /// </summary>
    public class AudioTrigger : MonoBehaviour
    {
        [SerializeField] private AudioClip toggleOnClip;
        [SerializeField] private AudioClip toggleOffClip;
        [SerializeField] private float volume = 1f;
        [SerializeField] private AudioChannel channel = AudioChannel.UI;

        public void TriggerToggleAudio(bool isOn)
        {
            AudioClip clip = isOn ? toggleOnClip : toggleOffClip;
            if (clip != null)
            {
                AudioSystem.Spawn2DSourceOneShot(clip, volume, channel);
            }
        }
    }
}
