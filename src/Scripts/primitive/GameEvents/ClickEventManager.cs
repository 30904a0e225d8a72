/*
 * Turns left mouse clicks on the 3D scene into calls on ClickEventTrigger components. Awake
 * subscribes to the current game's initialization-complete event. Only after that event fires does
 * Initialize cache the event system and main camera and let Update start checking clicks. Each
 * checked frame ignores the pointer over UI, casts a ray from the camera through the mouse
 * position against the layer mask, filters by tag when one is set, and calls OnClick on a trigger
 * on the hit collider's object.
 */
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.GameEvents
{
    public class ClickEventManager : MonoBehaviour
    {
        [SerializeField] private string raycastTag = "";
        [SerializeField] private LayerMask layerMask;
        
        private float clickTimer = 0f;
        private float antiClickTime = 0f; // delay before registering a new click
        
        private EventSystem eventSystem;
        private Camera mainCamera;

        private static ClickEventManager instance;
        private static ClickEventManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<ClickEventManager>();
                }
                return instance;
            }
        }

        private bool initialized;
        
        private void Awake()
        {
            // Awake overwrites the static reference, so the most recently awakened manager is the
            // one held.
            instance = this;
            
            if(!initialized)
                Game.currentGame.onGameInitializationComplete += Initialize;
        }

        private void OnDestroy()
        {
            Game.currentGame.onGameInitializationComplete -= Initialize;
            instance = null;
        }

        private void Update()
        {
            if (initialized && Game.currentGame != null)
                CheckClickAction();
        }
        
        private void Initialize()
        {
            if (!initialized)
            {
                // Unsubscribing here means a later completion event does not re-run setup, and the
                // initialized flag guards against a repeated call.
                Game.currentGame.onGameInitializationComplete -= Initialize;
                
                eventSystem = EventSystem.current;
                mainCamera = Camera.main;
                
                initialized = true;
            }
        }
        
        private void CheckClickAction()
        {
            // Do not process any raycast action if mouse acts on UI element
            if (eventSystem.IsPointerOverGameObject() || mainCamera == null)
                return;
            
            // With antiClickTime at 0 this branch never runs. With a positive value, each frame
            // adds deltaTime until the timer reaches it, and clicks in that window are ignored,
            // not queued. Frames with the pointer over UI do not advance the timer.
            if (clickTimer < antiClickTime)
            {
                clickTimer += Time.deltaTime;
                return;
            }

            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                // Reset on any click, even one whose ray hits nothing, which restarts the delay
                // window.
                clickTimer = 0f;
                if (Physics.Raycast(mainCamera.ScreenPointToRay(UnityEngine.Input.mousePosition), out RaycastHit hit, Mathf.Infinity, layerMask))
                {
                    if (string.IsNullOrEmpty(raycastTag) || hit.collider.CompareTag(raycastTag))
                    {
                        ClickEventTrigger eventTrigger = hit.collider.GetComponent<ClickEventTrigger>();
                        if (eventTrigger != null)
                        {
                            eventTrigger.OnClick();
                        }
                    }
                }
            } 
        }
    }
}
