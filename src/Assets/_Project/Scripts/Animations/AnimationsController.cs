/*
 * Drives random ambient animation: Start adds an Animation component and registers every
 * configured clip under its name, then Update, whenever nothing is playing, rolls a chance and
 * plays a clip of the matching type, falling back to the idle clip when that type has none.
 */
using UnityEngine;
using TerraScape.Utilities;

namespace TerraScape.Animations
{
    public class AnimationsController : MonoBehaviour
    {
        public enum HexAnimationType
        {
            idle,
            frequentEvent,
            regularEvent,
            occationalEvent
        }
        [System.Serializable]
        public struct Animations
        {
            public string name;
            public AnimationClip clip;
            public HexAnimationType type;
        }

        private Animation animation;

        public Animations[] animations;
        string idleAnimation;
        private void OnValidate()
        {
            for (int i = 0; i < animations.Length; i++)
            {
                // Fills a blank name from the clip, so each clip has a key to be added and played
                // by.
                if (animations[i].name == "" && animations[i].clip != null)
                {
                    animations[i].name = animations[i].name = animations[i].clip.name;
                }

            }
        }
        void Start()
        {
            animation = gameObject.AddComponent<Animation>();
            animation.playAutomatically = false;
            for (int i = 0; i < animations.Length; i++)
            {
                // Once makes each clip stop at its end, so isPlaying turns false and Update picks
                // the next one.
                animations[i].clip.wrapMode = WrapMode.Once;
                animation.AddClip(animations[i].clip, animations[i].name);
                if (animations[i].type == HexAnimationType.idle)
                {
                    // With several idle entries, the last one wins.
                    idleAnimation = animations[i].name;
                }
            }
        }

        void Update()
        {
            if (!animation.isPlaying)
            {
                float randomChance = Helper.RandomRange(0f, 1f);
                // Thresholds are cumulative: a roll of 0.15 fails 0.05 but passes 0.2, giving a
                // regular event, while rolls above 0.5 play idle.
                if (randomChance <= 0.05f)
                {
                    animation.Play(FindAnimationByType(HexAnimationType.occationalEvent) != "" ? FindAnimationByType(HexAnimationType.occationalEvent) : idleAnimation);
                }
                else if (randomChance <= 0.2f)
                {
                    animation.Play(FindAnimationByType(HexAnimationType.regularEvent) != "" ? FindAnimationByType(HexAnimationType.regularEvent) : idleAnimation);
                }
                else if (randomChance <= 0.5f)
                {
                    animation.Play(FindAnimationByType(HexAnimationType.frequentEvent) != "" ? FindAnimationByType(HexAnimationType.frequentEvent) : idleAnimation);
                }
                else
                {
                    animation.Play(idleAnimation);
                }
            }
        }
        /// <summary>
        /// Returns the name of the last entry of the given type, or an empty string when none
        /// matches.
        /// </summary>
        string FindAnimationByType(HexAnimationType type)
        {
            string name = "";
            for (int i = 0; i < animations.Length; i++)
            {
                if (animations[i].type == type)
                {
                    name = animations[i].name;
                }
            }
            return name;
        }
    }
}
