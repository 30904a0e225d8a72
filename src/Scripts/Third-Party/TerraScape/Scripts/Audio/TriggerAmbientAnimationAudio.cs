/*
 * Plays a randomly chosen clip from a named setting as a 3D one-shot at this object's position,
 * and fades it out on stop. PlaySFX runs only while IsActive, and it stores the spawned source and
 * its setting for StopSFX, which uses both and then clears the source. StopSFXDelayed waits, then
 * stops only if the sound still plays and IsActive has become false. IsStoping keeps delayed stops
 * from overlapping. Destroying the component stops any playing sound.
 */
using MyBox;
using System.Linq;
using System.Threading.Tasks;
using TerraScape.Configs;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Audio
{
    public class TriggerAmbientAnimationAudio : MonoBehaviour
    {
        [System.Serializable]
        public class AnimationAudioSetting
        {
            public float volume = 1f;
            public Vector2 pitchRange = Vector2.one;
            public float fadeTime = 1.5f;
            public string nameID;
            public AudioClip[] audioClips;

            public float GetPitch()
            {
                // An exact (1,1) range skips the random draw. A range of (0.9,1.1) picks a value
                // between those bounds.
                if (pitchRange == Vector2.one)
                    return 1f;

                return Random.Range(pitchRange.x, pitchRange.y);
            }
        }

        [SerializeField] private AnimationAudioSetting[] animationAudioSettings;

        public bool IsActive { get; set; }
        public bool IsPlaying
        {
            get
            {
                if (audioSource == null || !audioSource.isPlaying)
                    return false;

                return true;
            }
        }

        public bool IsStoping { get; set; }

        private AudioSource audioSource;
        private AnimationAudioSetting animationAudioSetting;

        private void OnDestroy()
        {
            if (IsPlaying)
                StopSFX();
        }

        public void PlaySFX(string nameID)
        {
            if (!IsActive) return;

            // If no setting matches, nothing spawns and audioSource keeps its previous value.
            animationAudioSetting = GetSetting(nameID);
            if (animationAudioSetting != null)
            {
                audioSource = AudioSystem.Spawn3DSourceOneShot(transform.position,
                                                               animationAudioSetting.audioClips.GetRandom(),
                                                               animationAudioSetting.volume * AmbientAudioSystem.Instance.VolumeMul,
                                                               AudioChannel.Ambient,
                                                               animationAudioSetting.GetPitch(),
                                                               true);
                audioSource.maxDistance = Configurations._configs.buildings.AnimationAudioDistance;
            }
        }

        public void StopSFX()
        {
            IsStoping = false;

            // Needs audioSource and animationAudioSetting set by PlaySFX. A clip shorter than the
            // fade, such as 1s against 1.5s, is not faded; only the reference is dropped.
            if (audioSource.clip.length < animationAudioSetting.fadeTime)
            {
                audioSource = null;
                return;
            }

            AudioSystem.RemoveFromDespawnTimer(audioSource);
            AudioSystem.FadeOut(audioSource, animationAudioSetting.fadeTime, true);
            audioSource = null;
        }

        public void StopSFXDelayed(float time)
        {
            if (!IsStoping)
                StopAsync(time);
        }

        private async Task StopAsync(float time)
        {
            // Set before awaiting so that calls during the delay are ignored. StopSFX resets it.
            IsStoping = true;
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(time));

            if (IsPlaying && !IsActive)
                StopSFX();
        }

        private AnimationAudioSetting GetSetting(string nameID)
            => animationAudioSettings.FirstOrDefault(x => x.nameID.Equals(nameID));
    }
}
