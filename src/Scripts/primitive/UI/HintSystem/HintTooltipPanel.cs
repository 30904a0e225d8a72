/*
 * Shows a positioned tooltip with localized title and text, an optional image, a directional
 * arrow, a continue button and a don't-show toggle. The three ShowTooltip overloads chain. The
 * sprite version sets the image. The direction version picks the arrow, sets the toggle and can
 * hide in-game panels. The base version sets text and position, activates content, and rebuilds
 * navigation and layout. When the panel has selectable children it registers with UiManager as an
 * active panel, and Hide and OnDestroy undo that. As a UI panel state it locks the hex map camera
 * on enter and unlocks it on exit.
 */
using System.Collections.Generic;
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Map;
using TerraScape.TickSystem;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.HintSystem
{
    public class HintTooltipPanel : Panel, IUiPanelState
    {
        [SerializeField] private List<HintArrowDirection> hintArrowDirections = new List<HintArrowDirection>();
        
        [SerializeField] private RectTransform tooltipRectTransform;
        [SerializeField] private RectTransform positionRectTransform;
        [SerializeField] private RectTransform textRectTransform;
        [SerializeField] private TMPLocalization titleLoca;
        [SerializeField] private TMPLocalization textLoca;
        [SerializeField] private Image optionalImage;
        [SerializeField] private GameObject continueButton;
        [SerializeField, Range(0f, 1f), Tooltip("Distance from mouse")] private float offset_X;
        [SerializeField, Range(0f, 1f), Tooltip("Pivot Alignment: Bottom == 1; Center == 0.5; Top == 0")] private float offset_Y;
        [SerializeField] private GameObject dontShowToggleContainer;
        [SerializeField] private Toggle dontShowToggle;

        [SerializeField] private GameMenu gameMenu;
        [SerializeField] private bool allowBack;
        
        /// <summary>
        /// Created once per panel and reused for every state enter and exit.
        /// </summary>
        private HexMapCameraLocker cameraLocker = new HexMapCameraLocker();
        /// <summary>
        /// True only while the last navigation pass found selectable children; it gates
        /// registration, CanOpen and OnBack.
        /// </summary>
        private bool hasInteractions;

        public override void Start()
        {
            base.Start();

            if (gameMenu == null)
                gameMenu = FindObjectOfType<GameMenu>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the panel from UiManager's active list if it was still registered when
            // destroyed.
            UnregisterAsActive();
        }
        
        private void RegisterAsActive()
        {
            if (hasInteractions)
                UiManager.AddActivePanel(gameObject);
        }

        private void UnregisterAsActive()
        {
            if (hasInteractions)
            {
                UiManager.RemoveActivePanel(gameObject);
                // Clearing the flag turns a second call into a no-op, so Hide followed by
                // OnDestroy removes the panel only once.
                hasInteractions = false;
            }
        }

        public void ShowTooltip(string titleLocaID, string textLocaID, LocaTag[] textLocaParams, Vector2 position, bool buttonState = false)
        {
            titleLoca.SetLoca(titleLocaID);
            textLoca.SetLoca(textLocaID, textLocaParams);

            SetButtonState(buttonState);
            
            tooltipRectTransform.position = position;

            // Anchor min, anchor max and pivot are set to the same point, so the positioned rect
            // attaches at that fractional point of its parent; with a zero anchored position,
            // (0.5, 0.5) centres it.
            positionRectTransform.anchorMin = new Vector2(offset_X, offset_Y);
            positionRectTransform.anchorMax = new Vector2(offset_X, offset_Y);
            positionRectTransform.pivot = new Vector2(offset_X, offset_Y);

            ActivateContent(true, null, true);
            
            // Unregistering before regenerating navigation keeps a panel that is shown again while
            // registered from being added twice, since RegisterAsActive then reads the freshly
            // computed flag.
            UnregisterAsActive();
            GenerateExplicitNavigation();
            RegisterAsActive();

            if (hasInteractions)
                CanOpen();
            
            // Runs after every content change above, so the layout reflects the new text, button
            // and image.
            RebuildLayout();
        }
        
        public void ShowTooltip(string titleLocaID, string textLocaID, LocaTag[] textLocaParams, Vector2 position, HintDirection hintDirection, bool buttonState = false, bool hideGameMenuWhileActive = false, bool dontShowToggleState = false)
        {
            for (int i = 0; i < hintArrowDirections.Count; i++)
            {
                hintArrowDirections[i].arrowObject.SetActive(hintArrowDirections[i].hintDirection == hintDirection);
            }
            
            dontShowToggleContainer.SetActive(dontShowToggleState);
            // The toggle shows the stored state of the Tutorial hint type; dontShowToggleState
            // only controls whether its container is visible.
            dontShowToggle.isOn = GlobalHintManager.GetHintTypeState(HintType.Tutorial);
            
            // Hidden in-game panels are shown again only in Hide.
            if (hideGameMenuWhileActive && gameMenu != null)
                gameMenu.ShowIngamePanels(false);
            
            ShowTooltip(titleLocaID, textLocaID, textLocaParams, position, buttonState);
        }

        public void ShowTooltip(string titleLocaID, string textLocaID, LocaTag[] textLocaParams, Vector2 position, HintDirection hintDirection, Sprite sprite, bool buttonState = false, bool hideGameMenuWhileActive = false, bool dontShowToggleState = false)
        {
            // Without an image reference the sprite is ignored; a null sprite hides the image so a
            // previous hint's picture does not carry over.
            if (optionalImage != null)
            {
                if (sprite != null)
                {
                    optionalImage.gameObject.SetActive(true);
                    optionalImage.sprite = sprite;
                }
                else
                {
                    optionalImage.gameObject.SetActive(false);
                }
            }

            ShowTooltip(titleLocaID, textLocaID, textLocaParams, position, hintDirection, buttonState, hideGameMenuWhileActive, dontShowToggleState);
        }

        private void DisableArrows()
        {
            for (int i = 0; i < hintArrowDirections.Count; i++)
            {
                if (hintArrowDirections[i].arrowObject.activeSelf)
                    hintArrowDirections[i].arrowObject.SetActive(false);
            }
        }
        
        public void SetButtonState(bool state)
        {
            continueButton.SetActive(state);
        }

        public void HideTooltip()
        {
            Hide();
        }

        private void Hide()
        {
            dontShowToggleContainer.SetActive(false);
            DisableArrows();

            // Content is deactivated only when active, but the toggle, arrows, menu panels and
            // registration are reset either way.
            if (isActive)
                ActivateContent(false, null, true);
            
            // This restores in-game panels even when this tooltip did not hide them.
            if (gameMenu != null)
                gameMenu.ShowIngamePanels(true);
            
            UnregisterAsActive();
        }

        public override void OnBack()
        {
            // A back press acts as the continue button only when allowed and the panel has
            // selectables, running the button's listeners as if it were clicked.
            if (allowBack && hasInteractions)
                continueButton.GetComponent<Button>()?.onClick?.Invoke();
        }

        public override GameObject GetFirstSelection()
        {
            return continueButton;
        }

        private void GenerateExplicitNavigation()
        {
            // The default overload skips inactive children, so the continue button counts only
            // when SetButtonState has turned it on, which ShowTooltip does before this runs.
            var selectables = GetComponentsInChildren<UnityEngine.UI.Selectable>();

            if (selectables == null || selectables.Length == 0)
            {
                hasInteractions = false;
                return;
            }

            hasInteractions = true;
            NavigationCreator.GenerateVerticalNavigation(ref selectables);
        }
        
        public void OnStateEnter()
        {
            cameraLocker.Lock();
        }

        public void OnStateUpdate() {}

        public void OnstateExit()
        {
            cameraLocker.Unlock();
        }

        /// <summary>
        /// Inspector pair tying each arrow object to the direction that shows it.
        /// </summary>
        [System.Serializable]
        private class HintArrowDirection
        {
            public GameObject arrowObject;
            public HintDirection hintDirection;
        }
    }
}
