/*
 * Shows a card information panel for buildings, extra cards or deck categories and places it
 * beside the mouse or a given UI element. Each Show method fills the panel through the base class,
 * resets the hover state, registers OnHover and, if positioning is dynamic, calls SetPosition.
 * SetPosition chooses a horizontal anchor and pivot from where the point falls across the canvas
 * width. While the pointer is over the panel, hiding can be held back; leaving the panel retries
 * the hide.
 */
using MyBox;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.UI
{
    public class CardInfoDynamicPanel : CardInfoPanel
    {
        public bool isHideable { get; protected set; }


        [Header("Dynamic position")]
        [SerializeField] private bool positionDynamic = true;
        [SerializeField, ConditionalField(nameof(positionDynamic))] private bool positionByElementInsteadOfMouse;
        /// <summary>
        /// SetPosition uses these as fractions of the canvas width: points left of
        /// rightFromMouseScreenRatio get pivot x 0, points right of leftFromMouseScreenRatio get
        /// pivot x 1, and points between keep 0.5.
        /// </summary>
        [SerializeField, Range(0, 1)] private float rightFromMouseScreenRatio = 0.4f;
        [SerializeField, Range(0, 1)] private float leftFromMouseScreenRatio = 0.6f;
        [SerializeField] protected Canvas canvas;
        [SerializeField] protected RectTransform infoRectTransform;
        [SerializeField] protected RectTransform positionRectTransform;
        /// <summary>
        /// This is added to or subtracted from the anchor and pivot x as a fraction; in the centred
        /// case it is not applied.
        /// </summary>
        [SerializeField, Range(0, 0.2f), Tooltip("Distance from mouse")] private float offset_X;
        [SerializeField, Range(0, 1), Tooltip("Pivot Alignment: Bottom == 1; Center == 0.5; Top == 0")] private float offset_Y;
        
        [Header("Hovering")]
        [SerializeField] private NotificationHover hover;
        [SerializeField] private bool keepShowingOnHover = true;

        protected RectTransform rect;

        protected bool
            isHovering;
        
        private static CardInfoDynamicPanel instance;

        /// <summary>
        /// If Awake has not set the instance, the scene is searched on each access until a panel is
        /// found.
        /// </summary>
        public static CardInfoDynamicPanel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<CardInfoDynamicPanel>();
                }
                return instance;
            }
        }

        private void Awake() => instance = this;

        public override void Start()
        {
            base.Start();
            // SetPosition reads the canvas size from rect, so it must not run before Start.
            rect = canvas.GetComponent<RectTransform>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            instance = null;
        }

        /// <summary>
        /// With canvas width 1920, scale 1 and ratios 0.4 and 0.6, the thresholds are 768 and 1152.
        /// At x = 1500 the anchor and pivot x become 1 + offset_X, at x = 500 they become
        /// -offset_X, and at x = 1000 they stay 0.5.
        /// </summary>
        protected void SetPosition(Vector3 position, Vector2 additionalOffset)
        {
            // additionalOffset is multiplied by scaleFactor, so callers give it in unscaled canvas
            // units.
            infoRectTransform.position = position + new Vector3(additionalOffset.x * canvas.scaleFactor, additionalOffset.y *  canvas.scaleFactor, 0);
            //Calculate offsets depending of position of the slate relative to mouse
            float anchor = 0.5f;
            float actualOffset = 0;
            // The canvas width is scaled by scaleFactor so that it is compared in the same units
            // as position.x.
            bool isMouseRight = position.x > rect.sizeDelta.x * leftFromMouseScreenRatio * canvas.scaleFactor;
            if (isMouseRight)
            {
                anchor = isMouseRight ? 1 : 0;
                actualOffset = offset_X;
            }
            else if (position.x < rect.sizeDelta.x * rightFromMouseScreenRatio * canvas.scaleFactor)
            {
                anchor = isMouseRight ? 1 : 0;
                actualOffset = -offset_X;
            }

            // The anchors and the pivot share one point; a pivot x of 1 extends the rect leftward
            // from that point, and 0 extends it rightward.
            positionRectTransform.anchorMin = new Vector2(anchor + actualOffset, offset_Y);
            positionRectTransform.anchorMax = new Vector2(anchor + actualOffset, offset_Y);
            positionRectTransform.pivot = new Vector2(anchor + actualOffset, offset_Y);

            RebuildLayout();
        }
    
        public void ShowBuildingInfo(BuildingType type, LegendaryBuildingType legendaryBuildingType, Vector3 mousePosition, Vector3 elementPosition, Vector2 elementPositionOffset)
        {
            base.ShowBuildingInfo(type, legendaryBuildingType);
            // This is reset on every show, so hover state left from an earlier display cannot
            // block HideInfo.
            isHovering = false;
            hover.Initialize(OnHover);
            if (!positionDynamic) return;
            if (positionByElementInsteadOfMouse)
                SetPosition(elementPosition, elementPositionOffset);
            else
                SetPosition(mousePosition, Vector2.zero);
        }

        public void ShowExtraCardInfo(ExtraCardType type, Vector3 mousePosition,  Vector3 elementPosition, Vector2 elementPositionOffset)
        {
            base.ShowExtraCardInfo(type);
            isHovering = false;
            hover.Initialize(OnHover);
            if (!positionDynamic) return;
            if (positionByElementInsteadOfMouse)
                SetPosition(elementPosition, elementPositionOffset);
            else
                SetPosition(mousePosition, Vector2.zero);
        }

        public void ShowDeckCategoryInfo(DeckType type, Vector3 mousePosition, Vector3 elementPosition, Vector2 elementPositionOffset, bool showInfluencesInsteadOfBuildings = false)
        {
            base.ShowDeckCategoryInfo(type, showInfluencesInsteadOfBuildings);
            isHovering = false;
            hover.Initialize(OnHover);
            if (!positionDynamic) return;
            if (positionByElementInsteadOfMouse)
                SetPosition(elementPosition, elementPositionOffset);
            else
                SetPosition(mousePosition, Vector2.zero);

        }

        public override void HideInfo()
        {
            // The panel hides in every case except when keepShowingOnHover is set and the pointer
            // is over it.
            if(keepShowingOnHover && !isHovering)
                ActivateContent(false, RemoveInfluences, true);
            else if(!keepShowingOnHover)
                ActivateContent(false, RemoveInfluences, true);
        }

        public void TryHideInfo()
        {
            // HideInfo runs when any one of the three current types still holds its default value.
            if(currentBuildingType == default || currentDeckType == default || currentExtraCardType == default)
                HideInfo();
        }

        private void OnHover(bool hover)
        {
            isHovering = hover;
            // Only leaving the panel attempts a hide; entering it just records the state.
            if(!hover)
                TryHideInfo();
        }
    }   
}
