using UnityEngine;
using UnityEngine.Events;

namespace TerraScape.Animations
{
    /// <summary>
    /// Lets an Animator state fire inspector-assigned UnityEvents: Unity calls OnStateEnter and
    /// OnStateExit when the state is entered or left, and each forwards to its own event.
    /// </summary>
    public class CustomBehaviour : StateMachineBehaviour
    {
        [SerializeField] private UnityEvent onStateEnter;
        [SerializeField] private UnityEvent onStateExit;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The null-conditional call skips an event that was never assigned.
            onStateEnter?.Invoke();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            onStateExit?.Invoke();
        }
    }
}
