/*
 * Applies one DOTween action to every DOTweenAnimation in the list, in list order. Each of the
 * four parameterless methods passes a fixed action, and TriggerAnimations defaults to Restart.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Animations
{
    public class DoTweenAnimationTrigger : MonoBehaviour
    {
        [SerializeField] List<DOTweenAnimation> animations = new List<DOTweenAnimation>();

        public void PlayAnimations()
        {
            TriggerAnimations(DoTweenAction.Play);
        }
        public void PlayBackwardsAnimations()
        {
            TriggerAnimations(DoTweenAction.PlayBackwards);
        }
        public void RestartAnimations()
        {
            TriggerAnimations(DoTweenAction.Restart);
        }
        public void RewindAnimations()
        {
            TriggerAnimations(DoTweenAction.Rewind);
        }

        public void TriggerAnimations(DoTweenAction doTweenAction = DoTweenAction.Restart)
        {
            foreach (var item in animations)
            {
                // The action is the same for every item, so the same branch is taken on each pass;
                // values outside the four handled cases do nothing.
                switch (doTweenAction)
                {
                    case DoTweenAction.Play:
                        item.DOPlay();
                        break;
                    case DoTweenAction.PlayBackwards:
                        item.DOPlayBackwards();
                        break;
                    case DoTweenAction.Restart:
                        item.DORestart();
                        break;
                    case DoTweenAction.Rewind:
                        item.DORewind();
                        break;
                }
            }
        }
    }
}
