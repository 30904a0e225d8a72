/*
 * Drives an Animator either directly or through self-repeating random picks. When randomized,
 * StartAnimator waits the delay, fires the base trigger and starts one loop per animation group.
 * Each loop picks a weighted entry from its group and applies it as a trigger, an integer or a
 * timed float blend, depending on the group's type. It then schedules itself again after that
 * entry's random play time, and it ends when it wakes while the component is inactive or disabled.
 * OnValidate copies each group's type into its entries so their inspector fields match the group.
 */
using System.Linq;
using System.Threading.Tasks;
using TerraScape.Utilities;
using UnityEngine;
using MyBox;

namespace TerraScape.Animations
{
    public class AnimatorTriggerManager : MonoBehaviour
    {
        public enum TriggerType
        {
            Trigger,
            Type,
            BlendTree,
        }

        /// <summary>
        /// When false, StartAnimator only fires the given trigger and starts no random loops.
        /// </summary>
        [SerializeField] bool randomized = true;
        [SerializeField] AnimationGroup[] animationGroups;
        [System.Serializable]
        class AnimationTrigger
        {
            /// <summary>
            /// Used as the integer to set for Type groups and as the target blend value for
            /// BlendTree groups; Trigger groups use only paramName.
            /// </summary>
            [ConditionalField("triggerType", false, TriggerType.BlendTree, TriggerType.Type), Tooltip("Type/BlendTree: Describes the state e.g. idleType = index which then triggers that animation or stays in it.")]
            public int value;
            public string paramName = "";
            [ConditionalField("triggerType", false, TriggerType.BlendTree), Tooltip("The transition base time of blend tress which will be multiplied by the amount of states to change e.g. old index == 2 and new 0 which means the transition time is doubled")]
            public float transitionTime = 1;
            public int weight = 1;
            [Tooltip("Set the random play time. For long and complex animations this should match the AnimationClip length for better transitions.")]
            public Vector2 playTime = new Vector2(3, 10);
            /// <summary>
            /// Hidden copy of the owning group's type, kept so the ConditionalField attributes
            /// above can read it; OnValidate keeps it in sync with the group.
            /// </summary>
            [SerializeField, HideInInspector]
            TriggerType triggerType = TriggerType.BlendTree;

            public void SetType(TriggerType triggerType)
            {
                this.triggerType = triggerType;
            }
            public float GetTime()
            {
                return Helper.RandomRange(playTime.x, playTime.y);
            }
        }

        [System.Serializable]
        class AnimationGroup
        {
            [Tooltip("Requires a unique name, used to find the defined group.")]
            public string name = "NewGroup";
            [Tooltip("Trigger: can be used for very basic systems tends to create problems when poorly set up or system are too big due to wrong set states. " +
                "Type: can be used for complex system tends to become a lot of wiring but cannot fail like triggers. " +
                "Blendtree: can be used for similar animations that can be lerped via code does not look good when interrupting mid animation. So animations should play out and at the end transition to another one.")]
            public TriggerType triggerType;
            public AnimationTrigger[] animationTriggers;
        }

        [SerializeField] Animator animator;
        public bool IsRandomized => randomized;

        private void OnValidate()
        {
            for (int i = 0; i < animationGroups.Length; i++)
            {
                for (int j = 0; j < animationGroups[i].animationTriggers.Length; j++)
                {
                    animationGroups[i].animationTriggers[j].SetType(animationGroups[i].triggerType);
                }
            }
        }

        public void StartAnimator(string animationID, float delay)
        {
            if (randomized)
            {
                // Not awaited, so the delay and the random loops carry on after this call returns.
                StartAnimatorAsync(animationID, delay);
            }
            else
            {
                TriggerAnimation(animationID);
            }
        }
        private async Task StartAnimatorAsync(string baseAnimationID, float delay)
        {

            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(delay));

            animator.SetTrigger(baseAnimationID);
            for (int i = 0; i < animationGroups.Length; i++)
            {
                // Each group's first pick runs with no extra delay; later picks are scheduled by
                // TriggerRandomAnimation.
                StartRandomAnimationAsync(animationGroups[i].name, 0);
            }
        }
        private async Task StartRandomAnimationAsync(string groupName, float time)
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(time));

            // Checked after the wait, so disabling the component ends the loop at its next wake-up
            // and does not cut short the pending delay.
            if (isActiveAndEnabled)
            {
                TriggerRandomAnimation(groupName);
            }
        }

        public void TriggerAnimation(string id)
        {
            animator.SetTrigger(id);
        }
        public void SetType(string name, int value)
        {
            animator.SetInteger(name, value);
        }
        public void SetBlendValue(string name, float value)
        {
            animator.SetFloat(name, value);
        }

        public void TriggerRandomAnimation(string groupName)
        {
            // Groups are matched by exact name and the first match wins, which is why names must
            // be unique; an unknown name gives null.
            AnimationGroup group = GetAnimationGroup(groupName);
            AnimationTrigger animationTrigger = GetWeightedAnimationTrigger(ref group.animationTriggers);
            if (group.triggerType == TriggerType.Trigger)
            {
                animator.SetTrigger(animationTrigger.paramName);
            }
            else if (group.triggerType == TriggerType.Type)
            {
                animator.SetInteger(animationTrigger.paramName, animationTrigger.value);
            }
            else if (group.triggerType == TriggerType.BlendTree)
            {
                // The blend runs as a coroutine, alongside the wait for the next pick that is
                // scheduled below.
                StartCoroutine(BlendTreeTransition(animationTrigger));
            }

            StartRandomAnimationAsync(groupName, animationTrigger.GetTime()); //need to wait for transition to finish
        }

        AnimationGroup GetAnimationGroup(string name)
        {
            return animationGroups.FirstOrDefault(x => x.name.Equals(name));
        }
        AnimationTrigger GetWeightedAnimationTrigger(ref AnimationTrigger[] animationTriggers)
        {
            // Draws a ticket from 0 to the total weight minus one, because the integer
            // Random.Range excludes its maximum. It then walks the entries, subtracting each
            // weight until the ticket goes negative. With weights 1 and 3 the total is 4: ticket 0
            // gives -1 and picks the first entry, while tickets 1 to 3 pick the second, so the
            // odds are 1 in 4 and 3 in 4.
            int allWeights = Random.Range(0, animationTriggers.Sum(x => x.weight));
            for (int i = 0; i < animationTriggers.Length; i++)
            {
                allWeights -= animationTriggers[i].weight;
                if (allWeights < 0)
                {
                    return animationTriggers[i];
                }
            }
            // Reached, for example, with an empty array, since the loop then never runs.
            return null;
        }

        System.Collections.IEnumerator BlendTreeTransition(AnimationTrigger animationTrigger)
        {
            float timer = 0;
            float time = animationTrigger.transitionTime;
            float startValue = animator.GetFloat(animationTrigger.paramName);
            float targetValue = animationTrigger.value;

            // The duration scales with the distance between the values: with transitionTime 1,
            // moving from 2 to 0 gives a difference of 2 and a 2-second blend.
            float difference = startValue > targetValue ? (startValue - targetValue) : (targetValue - startValue);
            time *= difference;

            // Equal values would give a zero duration and a 0/0 lerp factor, so the loop is
            // skipped entirely.
            if (startValue == targetValue)
            {
                timer = time;
            }

            while (timer < time)
            {
                timer += Time.deltaTime;
                // Mathf.Lerp clamps its factor to 0..1, so the last frame lands exactly on the
                // target even when timer overshoots the duration.
                animator.SetFloat(animationTrigger.paramName, Mathf.Lerp(startValue, targetValue, timer / time));
                yield return null;
            }
        }
    }
}
