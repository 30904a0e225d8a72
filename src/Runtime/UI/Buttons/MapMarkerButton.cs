/*
 * Drives one marker button on the map, either as a plain selector that reports its MapMarkerType
 * to subscribers or as an entry in the radial menu that acts on the RadialPanel directly. One of
 * the Initialize methods must run before use, because it fetches the Button and hooks up the
 * click, and SetInteractable and IsInteractable read that cached reference. SelectButton repaints
 * the Button's colors and keyboard focus. UpdateButtons enables the button only when its marker
 * can be placed on the given HexCell.
 */
using System;
using System.Collections;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [RequireComponent(typeof(Button))]
    public class MapMarkerButton : MonoBehaviour, IRadialMenuButton
    {
        [Header("Required")]
        [SerializeField]
        private MapMarkerType markerType;
        [SerializeField]
        private Image background;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image hitBox;
        [SerializeField]
        private Color normalColor;
        [SerializeField]
        private Color selectedColor;
        [SerializeField]
        private GameObject additionalSelectedGameObject;

        [Header("Optional")]
        [SerializeField]
        private bool overrideButtonColors = true;

        private Color additionalImageNormalColor;

        private Button button;

        private Action<MapMarkerType> onSelect;
        private Action onRadialSelect;

        public MapMarkerType MarkerType => markerType;
        public Button Button => button;
        public Image Background => background;
        public Image Icon => icon;
        public Image Hitbox => hitBox;

        /// <summary>
        /// Checks only this object's own active flag, not its parents', together with the Button's
        /// interactable state.
        /// </summary>
        public bool IsInteractable => gameObject.activeSelf && button.interactable;

        public bool isSelected { get; private set; } = false;
        public bool IsRadialButton {get; set;} 

        public void InitializeAsRadial(Action onSelect)
        {
            InternalInitialize();
            IsRadialButton = true;
            // Assignment replaces any earlier radial callback, while Initialize adds to onSelect
            // with +=.
            onRadialSelect = onSelect;
        }
        public void Initialize(Action<MapMarkerType> onSelect)
        {
            InternalInitialize();
            this.onSelect += onSelect;
        }

        private void InternalInitialize()
        {
            button = GetComponent<Button>();

            if (button != null)
                button.onClick.AddListener(OnSelect);
        }

        public void SelectButton(bool selected)
        {
            // Does nothing when the button was never initialized or the state is unchanged, so
            // repeated calls with the same value have no effect.
            if (button != null && isSelected != selected)
            {
                isSelected = selected;

                if (overrideButtonColors)
                {
                    // ColorBlock is a struct, so the copy is edited and then written back to apply
                    // it.
                    var colorBlock = button.colors;
                    colorBlock.normalColor = selected ? selectedColor : normalColor;
                    colorBlock.selectedColor = selected ? selectedColor : normalColor;
                    button.colors = colorBlock;

                    if (additionalSelectedGameObject != null)
                        additionalSelectedGameObject.SetActive(selected);
                }

                if (PlayerInput.IsKeyboard)
                {
                    // With keyboard input, focus follows the selected state, and deselecting
                    // clears the EventSystem selection only when this button holds it.
                    if (selected)
                        button.Select();
                    else if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == button.gameObject)
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

                    // Cycling interactable and enabled makes the Button re-apply its transition
                    // state, so the new colors show at once.
                    button.interactable = false;
                    button.enabled = false;
                    button.enabled = true;
                    button.interactable = true;
                }
            }
        }

        public void SetInteractable(bool interactable)
        {
            button.interactable = interactable;
        }

        private void OnSelect()
        {
            // Radial handling needs both the radial flag and an open RadialPanel; otherwise the
            // marker type goes to the plain onSelect subscribers.
            if(IsRadialButton && UiManager.TryGetActivePanel<RadialPanel>(out var radialPanel))
            {
                if(markerType == MapMarkerType.Ping || markerType == MapMarkerType.Delete)
                {
                    // Ping and Delete act at once on the panel's cell and then close the menu.
                    Game.currentGame.SelectAndPlaceMarker(radialPanel.HexCell, markerType);

                    // close keyboard immediately but gamepad next frame
                    if (PlayerInput.IsKeyboard)
                    { 
                        radialPanel.Close();
                    }
                    else
                        StartCoroutine(DelayedClose(radialPanel));
                }
                else if(markerType != MapMarkerType.None) // markerType is a marker with colors
                {
                    // Colored marker types only record the choice and switch the menu to its color
                    // page, leaving the panel open.
                    Game.currentGame.SelectCurrentRadialMarkerType(markerType);
                    radialPanel.OpenContent(RadialMenuContentType.MarkerColors);
                }
                else // We have None -> close radial
                {
                    if(PlayerInput.IsKeyboard)
                    {
                        radialPanel.Close();
                    }
                    else
                        StartCoroutine(DelayedClose(radialPanel));
                }
                // Runs after whichever branch above was taken, even when the close is still
                // scheduled for the next frame.
                onRadialSelect?.Invoke();
            }
            else
                onSelect?.Invoke(markerType);
        }

        private IEnumerator DelayedClose(RadialPanel radialPanel, Action callback = null)
        {
            // Waits one frame before closing.
            yield return null;

            radialPanel.Close();

            callback?.Invoke();
        }

        public void UpdateButtons(HexCell cell)
        {
            // Ping is checked only against its ground type, while other markers use the full
            // buildable check. A missing config leaves the button disabled, and None is always
            // disabled.
            if(MarkerType == MapMarkerType.Ping)
            {
                var mapPing = Configurations._configs.markers.MapPing;
                bool isValid = mapPing != null && Game.currentGame.CheckBuildableGround(mapPing.GroundType, cell);
                SetInteractable(isValid);
            }
            else if(MarkerType != MapMarkerType.None)
            {
                var markerConfig = Configurations._configs.markers.GetMarkerByType(MarkerType);
                bool isValid = markerConfig != null && Game.currentGame.CheckBuildable(markerConfig, cell);
                SetInteractable(isValid);
            }
            else
            {
                SetInteractable(false);
            }
        }
    }
}
