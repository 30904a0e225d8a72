/*
 * Shows the listed GameObjects while an Animator state is active and hides them again on exit, by
 * setting each one active or inactive in list order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Animations
{
    public class ObjectBehaviour : StateMachineBehaviour
    {
        [SerializeField] private List<GameObject> gameObjects = new();

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            ActivateGameoOjects(true);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            ActivateGameoOjects(false);
        }

        /// <summary>
        /// Both callers pass the flag explicitly, so the default value is never relied on.
        /// </summary>
        private void ActivateGameoOjects(bool activate = true)
        {
            // An empty list turns both state callbacks into no-ops.
            foreach (GameObject obj in gameObjects)
            {
                obj.SetActive(activate);
            }
        }
    }
}
