/*
 * Fires the Animator's "Switch" trigger at random intervals. Update adds frame time to a timer,
 * and once it reaches switchTime it fires the trigger, draws the next interval from the two bounds
 * and restarts.
 */
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape {
    public class RandomAnimator : MonoBehaviour {
        private Animator animator;
        [SerializeField] private float minSwitchTime = 3;
        [SerializeField] private float maxSwitchTime = 10;
        [SerializeField] private bool keepAnimatorStateOnDisable;

        private float timer;
        private float switchTime;

        private void Start() {
            animator = GetComponent<Animator>();

            if (keepAnimatorStateOnDisable) {
                animator.keepAnimatorStateOnDisable = true;
            }
        }

        private void OnDisable() {
            // Only the timer resets on disable; the pending interval is kept.
            timer = 0;
        }

        private void Update() {
            timer += Time.deltaTime;

            // switchTime starts at 0, so the first Update fires at once.
            if (timer >= switchTime) {
                animator.SetTrigger("Switch");
                switchTime = Helper.RandomRange(minSwitchTime, maxSwitchTime);
                timer = 0;
            }
        }
    }
}
