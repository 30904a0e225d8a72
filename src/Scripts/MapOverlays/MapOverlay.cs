/*
 * Base class for map overlays that can be switched on and off. CreateOverlay stores the parent
 * transform and, unless dontCreateButton is set, builds a toggle button from a prefab.
 * OnOverlayEnable and OnOverlayDisable set IsActive and mirror it on that toggle, and
 * ToggleOverlay chooses between them from IsActive. Subclasses override the virtual methods and
 * list in updateTypes which MapOverlayManager update types they respond to.
 */
using System.Collections.Generic;
using TerraScape.Map;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public abstract class MapOverlay : MonoBehaviour
    {
        [Header("Base Overlay")]
        [SerializeField] bool defaultActiveState = false;
        [SerializeField] bool dontCreateButton = false;
        [SerializeField] GameObject overlayButtonPrefab;
        [SerializeField] List<MapOverlayManager.UpdateType> updateTypes = new List<MapOverlayManager.UpdateType>();
        public bool IsActive { get; protected set; }
        [SerializeField] MapOverlayManager.OverlayType overlayType;
        public string GetOverlayName => overlayType.ToString();
        public bool IsHidden { get; protected set; } = false;
        public bool IsUpdating { get; protected set; } = false;
        public bool DefaultActiveState => defaultActiveState;
        public Button OverlayButton { get; private set; }
        public Transform Parent { get; private set; }
        UIOverlayToggle overlayToggle;
        public MapOverlayManager.OverlayType GetOverlayType => overlayType;
        public virtual void CreateOverlay(Transform parent, RectTransform buttonContainer)
        {
            this.Parent = parent;
            CreateButton(buttonContainer);
        }

        /// <summary>
        /// Not called from this class; a subclass decides when defaultActiveState is applied.
        /// </summary>
        protected virtual void TryActivateByDefault()
        {
            if (DefaultActiveState)
            {
                OnOverlayEnable();
            }
        }
        /// <summary>
        /// Overrides should call the base so that IsActive stays accurate, since ToggleOverlay
        /// reads it to choose the next state.
        /// </summary>
        public virtual void OnOverlayEnable()
        {
            IsActive = true;
            SetToggleState(true);
        }

        public virtual void OnOverlayUpdate(HexCell hexCell)
        {
        }

        public virtual void OnOverlayDisable()
        {
            IsActive = false;
            SetToggleState(false);
        }

        public virtual void ToggleOverlay()
        {
            if (IsActive)
            {
                OnOverlayDisable();
            }
            else
            {
                OnOverlayEnable();
            }
        }

        public virtual void Hide(bool state)
        {
            IsHidden = state;
        }

        /// <summary>
        /// Linear search of the serialized list; duplicates do no harm, and an empty list matches
        /// nothing.
        /// </summary>
        public bool HasUpdateType(MapOverlayManager.UpdateType updateType)
        {
            for (int i = 0; i < updateTypes.Count; i++)
            {
                if (updateTypes[i] == updateType)
                {
                    return true;
                }
            }

            return false;
        }

        protected virtual void CreateButton(RectTransform container)
        {
            if (dontCreateButton)
            {
                return;
            }
            // The prefab must carry a UIOverlayToggle, because GetComponent otherwise returns null
            // and the next lines cannot use it.
            overlayToggle = Instantiate(overlayButtonPrefab, container).GetComponent<UIOverlayToggle>();
            overlayToggle.name = GetOverlayName + "-ToggleButton";
            overlayToggle.Initialize(this);
        }


        void SetToggleState(bool state)
        {
            // No toggle exists when dontCreateButton is set or before CreateOverlay has run, so
            // state changes then only affect IsActive.
            if (overlayToggle != null)
            {
                overlayToggle.SetState(state);
            }
        }
    }
}
