/*
 * Describes the ambient sound tied to one kind of hex cell transition, and a playing instance of
 * it. AmbientTransitionSetting is built either from explicit values or by copying a
 * MapTransition's name, transition, clip and volume. IsTransitionType checks it against a set of
 * transition kinds. TransitionInstance links a setting to the HexCell and AudioSource that play
 * it, and Despawn fades that source out through AudioSystem.
 */
using System;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Audio
{
    [Serializable]
    public class AmbientTransitionSetting
    {
        public string name = "";
        public HexCellTransition transitionType;
        public AudioClip audioClip;
        public float volume = 1;

        public AmbientTransitionSetting(string name,HexCellTransition transitionType, AudioClip audioClip, float volume)
        {
            this.name = name;
            this.transitionType = transitionType;
            this.audioClip = audioClip;
            this.volume = volume;
        }

        public AmbientTransitionSetting(MapTransition mapTransition)
        {
            this.name = mapTransition.Name;
            this.transitionType = mapTransition.Transition;
            this.audioClip = mapTransition.AmbientClip;
            this.volume = mapTransition.Volume;
        }

        /// <summary>
        /// Linear scan that returns on the first match; an empty array gives false.
        /// </summary>
        public bool IsTransitionType(HexCellTransition[] hexCellTransition)
        {
            for (int i = 0; i < hexCellTransition.Length; i++)
            {
                if (transitionType == hexCellTransition[i])
                {
                    return true;
                }
            }
            return false;
        }
    }

    [Serializable]
    public class TransitionInstance
    {
        public AmbientTransitionSetting transitionSetting;
        public HexCell hexCell;
        public AudioSource audioSource;

        public TransitionInstance(AmbientTransitionSetting transitionSetting, HexCell hexCell, AudioSource audioSource)
        {
            this.transitionSetting = transitionSetting;
            this.hexCell = hexCell;
            this.audioSource = audioSource;
        }

        /// <summary>
        /// fadeTime is passed unchanged to AudioSystem.FadeOut, and the instance's fields are left
        /// untouched.
        /// </summary>
        public void Despawn(float fadeTime)
        {
            AudioSystem.FadeOut(audioSource, fadeTime, true);
        }
    }
}
