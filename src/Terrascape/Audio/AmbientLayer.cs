/*
 * Holds the inspector settings for one ambient sound layer: its type, clip, volume and sample
 * range, plus a height threshold that decides whether the layer applies at a given height. Callers
 * read the settings through the getters and track playback in IsPlayingAmbient.
 */
using System;
using UnityEngine;

namespace TerraScape.Audio
{
    [Serializable]
    public class AmbientLayer
    {
        [SerializeField] private string name = "";
        [SerializeField] private AmbientLayerType ambientLayerType = AmbientLayerType.Far;
        [SerializeField][Tooltip("When the camera is below this y threshhold this layer will be active.")]
        private int heightThreshhold;
        [SerializeField] private float volume = 1;
        [SerializeField] private AudioClip audioclip;
        [SerializeField][Range(0, 4)][Tooltip("The range of cells that are being used to calculate the biome")]
        private int sampleRange = 3;

        public AmbientLayerType GetAmbientLayerType => ambientLayerType;
        public AudioClip GetAudioClip => audioclip;
        public float GetVolume => volume;
        public int GetSampleRange => sampleRange;
        /// <summary>
        /// Plain flag that callers set and read; nothing in this class changes it.
        /// </summary>
        public bool IsPlayingAmbient { get; set; }

        /// <summary>
        /// The test is strictly below the threshold, so with a threshold of 10 a height of 9.5
        /// returns true and a height of exactly 10 returns false.
        /// </summary>
        public bool InRange(float height)
        {
            if (height < heightThreshhold)
            {
                return true;
            }
            return false;
        }
    }
}
