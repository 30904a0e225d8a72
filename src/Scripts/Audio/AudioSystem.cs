using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace TerraScape.Audio
{
    /// <summary>
    /// Spawns pooled 2D and 3D audio sources on their channel's mixer group, despawns one-shots when their clip has played and fades sources in and out.
    /// </summary>
    public class AudioSystem : MonoBehaviour
    {
        /// <summary>
        /// Maps a channel to its mixer group. The first matching entry wins.
        /// </summary>
        [Serializable]
        public class ChannelSetting
        {
            public AudioChannel channel;
            public AudioMixerGroup mixerGroup;
        }

        private class Fade
        {
            public AudioSource source;
            public float startVolume;
            public float targetVolume;
            public float duration;
            public float time;
            public bool despawnAtEnd;
        }

        [SerializeField] private List<ChannelSetting> channelSettings = new List<ChannelSetting>();

        private static AudioSystem instance;

        /// <summary>
        /// Holds inactive sources for reuse. despawnTimers only ever contains one-shots.
        /// </summary>
        private readonly Stack<AudioSource> pool = new Stack<AudioSource>();
        private readonly Dictionary<AudioSource, float> despawnTimers = new Dictionary<AudioSource, float>();
        private readonly HashSet<AudioSource> activeSources = new HashSet<AudioSource>();
        private readonly HashSet<AudioSource> ignoringListenerPause = new HashSet<AudioSource>();
        private readonly List<Fade> fades = new List<Fade>();
        private readonly List<AudioSource> finishedSources = new List<AudioSource>();
        private readonly List<AudioSource> pausedByListener = new List<AudioSource>();
        private bool listenerPaused;

        private static AudioSystem Instance
        {
            get
            {
                if (instance == null)
                {
                    // Falls back to creating a persistent AudioSystem, so callers always get an
                    // instance.
                    instance = FindObjectOfType<AudioSystem>();
                }
                if (instance == null)
                {
                    GameObject audioSystemObject = new GameObject(nameof(AudioSystem));
                    DontDestroyOnLoad(audioSystemObject);
                    instance = audioSystemObject.AddComponent<AudioSystem>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                // Only the duplicate component is removed; its GameObject stays.
                Destroy(this);
                return;
            }
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        #region Spawning

        public static AudioSource Spawn2DSource(AudioClip clip, float volume, AudioChannel channel = AudioChannel.UI, bool play = true)
        {
            return Instance.Spawn(Vector3.zero, clip, volume, channel, 1f, false, play);
        }

        public static AudioSource Spawn3DSource(Vector3 position, AudioClip clip, float volume, AudioChannel channel = AudioChannel.Ambient, bool play = true)
        {
            return Instance.Spawn(position, clip, volume, channel, 1f, true, play);
        }

        public static AudioSource Spawn3DSource(Vector3 position, AudioClip clip, float volume, bool play)
        {
            return Spawn3DSource(position, clip, volume, AudioChannel.Ambient, play);
        }

        public static AudioSource Spawn2DSourceOneShot(AudioClip clip, float volume, AudioChannel channel = AudioChannel.UI, float pitch = 1f, bool ignoreListenerPause = false)
        {
            return Instance.SpawnOneShot(Vector3.zero, clip, volume, channel, pitch, false, ignoreListenerPause);
        }

        public static AudioSource Spawn2DSourceOneShot(AudioClip clip, float volume, AudioChannel channel, bool ignoreListenerPause)
        {
            return Spawn2DSourceOneShot(clip, volume, channel, 1f, ignoreListenerPause);
        }

        public static AudioSource Spawn3DSourceOneShot(Vector3 position, AudioClip clip, float volume, AudioChannel channel = AudioChannel.SFX, float pitch = 1f, bool ignoreListenerPause = false)
        {
            return Instance.SpawnOneShot(position, clip, volume, channel, pitch, true, ignoreListenerPause);
        }

        public static AudioSource Spawn3DSourceOneShot(Vector3 position, AudioClip clip, float volume, AudioChannel channel, bool ignoreListenerPause)
        {
            return Spawn3DSourceOneShot(position, clip, volume, channel, 1f, ignoreListenerPause);
        }

        /// <summary>
        /// Stops the source and returns it to the pool.
        /// </summary>
        public static void DespawnSource(AudioSource source)
        {
            // Uses the field, not Instance, so despawning never creates an AudioSystem.
            if (source == null || instance == null)
            {
                return;
            }
            instance.Despawn(source);
        }

        /// <summary>
        /// Keeps a one-shot source alive after its clip has played; it must then be despawned or faded out with despawn.
        /// </summary>
        public static void RemoveFromDespawnTimer(AudioSource source)
        {
            if (source == null || instance == null)
            {
                return;
            }
            instance.despawnTimers.Remove(source);
        }

        #endregion

        #region Fading

        /// <summary>
        /// Fades the source from silence up to its current volume.
        /// </summary>
        public static void FadeIn(AudioSource source, float duration)
        {
            if (source == null)
            {
                return;
            }
            // Fades up to the volume at call time. Calling it mid-fade-out fades back to that
            // partial volume.
            float targetVolume = source.volume;
            source.volume = 0f;
            Instance.StartFade(source, 0f, targetVolume, duration, false);
        }

        /// <summary>
        /// Fades the source down to silence, then stops it and, if asked, despawns it.
        /// </summary>
        public static void FadeOut(AudioSource source, float duration, bool despawn)
        {
            if (source == null)
            {
                return;
            }
            Instance.StartFade(source, source.volume, 0f, duration, despawn);
        }

        private void StartFade(AudioSource source, float startVolume, float targetVolume, float duration, bool despawnAtEnd)
        {
            // One fade per source: a new fade replaces the running one.
            fades.RemoveAll(x => x.source == source);
            fades.Add(new Fade
            {
                source = source,
                startVolume = startVolume,
                targetVolume = targetVolume,
                duration = duration,
                despawnAtEnd = despawnAtEnd
            });
        }

        #endregion

        private AudioSource Spawn(Vector3 position, AudioClip clip, float volume, AudioChannel channel, float pitch, bool is3D, bool play)
        {
            AudioSource source = GetSource();
            source.transform.position = position;
            source.clip = clip;
            source.volume = volume;
            source.pitch = pitch;
            // Pooled sources keep old settings, so every property is reset. spatialBlend 1 is
            // fully 3D and 0 is 2D.
            source.loop = false;
            source.spatialBlend = is3D ? 1f : 0f;
            // Null when the channel has no setting, which sends the source straight to the
            // listener.
            source.outputAudioMixerGroup = GetMixerGroup(channel);
            activeSources.Add(source);
            if (play)
            {
                source.Play();
            }
            return source;
        }

        private AudioSource SpawnOneShot(Vector3 position, AudioClip clip, float volume, AudioChannel channel, float pitch, bool is3D, bool ignoreListenerPause)
        {
            AudioSource source = Spawn(position, clip, volume, channel, pitch, is3D, true);
            float length = clip != null ? clip.length : 0f;
            // Lifetime is clip length divided by |pitch|, with pitch floored at 0.01. A 2 s clip
            // at pitch 0.5 lasts 4 s; pitch 0 gives 200 s. A null clip gives 0, so it is despawned
            // on the next Update.
            despawnTimers[source] = length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
            if (ignoreListenerPause)
            {
                source.ignoreListenerPause = true;
                ignoringListenerPause.Add(source);
            }
            return source;
        }

        private AudioSource GetSource()
        {
            // Skips pooled entries whose objects were destroyed.
            while (pool.Count > 0)
            {
                AudioSource pooled = pool.Pop();
                if (pooled != null)
                {
                    pooled.gameObject.SetActive(true);
                    return pooled;
                }
            }

            GameObject sourceObject = new GameObject("AudioSource");
            sourceObject.transform.SetParent(transform);
            AudioSource source = sourceObject.AddComponent<AudioSource>();
            // Stops reactivated pooled objects from starting playback on their own.
            source.playOnAwake = false;
            return source;
        }

        private AudioMixerGroup GetMixerGroup(AudioChannel channel)
        {
            ChannelSetting setting = channelSettings.Find(x => x.channel == channel);
            return setting != null ? setting.mixerGroup : null;
        }

        private void Despawn(AudioSource source)
        {
            activeSources.Remove(source);
            despawnTimers.Remove(source);
            ignoringListenerPause.Remove(source);
            // Reset because the source goes back to the pool.
            source.ignoreListenerPause = false;
            fades.RemoveAll(x => x.source == source);
            source.Stop();
            source.clip = null;
            source.gameObject.SetActive(false);
            // Guards against pushing the same source twice when it is despawned twice.
            if (!pool.Contains(source))
            {
                pool.Push(source);
            }
        }

        private void Update()
        {
            // Unscaled so fades and one-shot timers keep running while timeScale is 0.
            float deltaTime = Time.unscaledDeltaTime;
            UpdateListenerPause();
            UpdateFades(deltaTime);
            UpdateDespawnTimers(deltaTime);
        }

        /// <summary>
        /// Acts only when AudioListener.pause changes. Only sources paused here are resumed later,
        /// so those stopped for other reasons stay stopped.
        /// </summary>
        private void UpdateListenerPause()
        {
            if (AudioListener.pause == listenerPaused)
            {
                return;
            }

            listenerPaused = AudioListener.pause;
            if (listenerPaused)
            {
                foreach (AudioSource source in activeSources)
                {
                    if (source != null && source.isPlaying && !ignoringListenerPause.Contains(source))
                    {
                        source.Pause();
                        pausedByListener.Add(source);
                    }
                }
            }
            else
            {
                for (int i = 0; i < pausedByListener.Count; i++)
                {
                    if (pausedByListener[i] != null)
                    {
                        pausedByListener[i].UnPause();
                    }
                }
                pausedByListener.Clear();
            }
        }

        private void UpdateFades(float deltaTime)
        {
            // Walks backwards so RemoveAt does not skip entries.
            for (int i = fades.Count - 1; i >= 0; i--)
            {
                Fade fade = fades[i];
                if (fade.source == null)
                {
                    fades.RemoveAt(i);
                    continue;
                }

                fade.time += deltaTime;
                // A duration of zero or less jumps straight to the target volume.
                float progress = fade.duration > 0f ? Mathf.Clamp01(fade.time / fade.duration) : 1f;
                fade.source.volume = Mathf.Lerp(fade.startVolume, fade.targetVolume, progress);
                if (progress < 1f)
                {
                    continue;
                }

                fades.RemoveAt(i);
                // Fades to a positive volume just end. Fades to silence stop the source, or
                // despawn it.
                if (fade.targetVolume <= 0f)
                {
                    if (fade.despawnAtEnd)
                    {
                        Despawn(fade.source);
                    }
                    else
                    {
                        fade.source.Stop();
                    }
                }
            }
        }

        private void UpdateDespawnTimers(float deltaTime)
        {
            finishedSources.Clear();
            // Keys are copied because Despawn removes entries, which is not allowed while
            // enumerating the dictionary.
            List<AudioSource> sources = new List<AudioSource>(despawnTimers.Keys);
            for (int i = 0; i < sources.Count; i++)
            {
                AudioSource source = sources[i];
                if (source == null)
                {
                    // Destroyed sources compare equal to null but are still keys, so they are
                    // removed here.
                    despawnTimers.Remove(source);
                    continue;
                }
                // Timers freeze during a listener pause, except for sources that ignore it.
                if (AudioListener.pause && !ignoringListenerPause.Contains(source))
                {
                    continue;
                }

                float remaining = despawnTimers[source] - deltaTime;
                despawnTimers[source] = remaining;
                if (remaining <= 0f)
                {
                    finishedSources.Add(source);
                }
            }

            // Despawned after the loop because Despawn changes despawnTimers.
            for (int i = 0; i < finishedSources.Count; i++)
            {
                Despawn(finishedSources[i]);
            }
        }
    }
}
