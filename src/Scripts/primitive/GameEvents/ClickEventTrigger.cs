/*
 * Runs the configured reactions of a clickable object. OnClick first records a stat for the local
 * player when an object name is set. It then plays each click action at this object's position,
 * invokes the Unity event and destroys the assigned object.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace TerraScape.GameEvents
{
    public class ClickEventTrigger : MonoBehaviour
    {
        [FormerlySerializedAs("randomClickActions")] [SerializeField] private ClickAction[] clickActions;
        [SerializeField] private UnityEvent clickEvent;
        [SerializeField, Tooltip("Use this when the object should be counted - assign same sting in ClickedObjectCounter.cs")]
        private string objectName = string.Empty;
        [SerializeField] private GameObject destroaybleObject;
        
        public void OnClick()
        {
            CountClicks();
            PlayClickAction();
        }
        
        public void CountClicks()
        {
            if(!string.IsNullOrEmpty(objectName))
                Game.currentGame.localPlayer.AddGameStats(objectName);
        }

        public void PlayClickAction()
        {
            PlayerRandomEntityClickAction(transform.position);
        }

        public void PlayerRandomEntityClickAction(Vector3 position)
        {
            // An unassigned or empty action array is skipped. Actions play in array order, before
            // the event and the destruction.
            if (clickActions != null && clickActions.Length != 0)
            {
                for (int i = 0; i < clickActions.Length; i++)
                {
                    clickActions[i].Play(position);
                }
            }
            
            if (clickEvent != null)
            {
                clickEvent.Invoke();
            }

            // Destroy is carried out at the end of the frame, so the clickEvent listeners above
            // still see the object.
            if (destroaybleObject != null)
            {
                Destroy(destroaybleObject);
            }
        }
    }
}
