/*
 * Shows a world tooltip and a highlight for the hex cell under the pointer, or under the screen
 * centre when not on keyboard, after the pointer rests there for hoverTime seconds. Each tick from
 * the subscribed tick system runs OnUpdate, which first checks the blockers (building preview,
 * pointer over UI, camera movement) and then raycasts to find the cell, resets when the cell
 * changes, and advances the hover timer. When the timer fills, the tooltip content is built from
 * the cell's building, merged building, or biome, feature and blocker, and a highlight is faded in
 * as either a cell tint, a projected outline or a building decal. Initialize must run before any
 * tick arrives, because it caches the game and camera and makes the subscription.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.TickSystem;
using TerraScape.Utilities;
using Unity.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using PlayerInput = TerraScape.Gameplay.PlayerInput;
using MyBox;

namespace TerraScape.UI
{
    public class WorldTooltipSystem : MonoBehaviour
    {
        [Header("Base Settings")]
        [SerializeField] private bool isActive = true;
        /// <summary>
        /// Seconds of steady hover before the tooltip appears, counted in tick steps by
        /// HoverTimerUpdate.
        /// </summary>
        [SerializeField] private float hoverTime = 1.5f;
        [SerializeField] private TooltipPositionType tooltipPositionType = TooltipPositionType.StaticMousePosition;

        [Header("Highlight")]
        [SerializeField] private HighlightType highlightType = HighlightType.HexcellHighlight;

        [SerializeField, ColorUsage(true, true), ConditionalField(nameof(highlightType), false, HighlightType.HexcellHighlight, HighlightType.ProjectedOutline)] private Color highlightColor = Color.white;
        [SerializeField, ConditionalField(nameof(highlightType), false, HighlightType.ProjectedOutline)] private GameObject outlineHighlightPrefab;
        [SerializeField, ConditionalField(nameof(highlightType), false, HighlightType.ProjectedOutline)] private Vector3 outlineHighlightScale = Vector3.one;

        [SerializeField, ConditionalField(nameof(highlightType), false, HighlightType.HexcellHighlight, HighlightType.ProjectedOutline)] private float highlightFadeInTime = 0.5f;
        [SerializeField, ConditionalField(nameof(highlightType), false, HighlightType.HexcellHighlight, HighlightType.ProjectedOutline)] private float highlightFadeOutTime = 0.4f;


        [SerializeField] private WorldTooltipPanel worldTooltipPanel;

        /// <summary>
        /// Cell currently being timed or shown; null means nothing is hovered, and ResetValues is
        /// the usual way to clear it.
        /// </summary>
        private HexCell hoveredCell;
        private Camera mainCamera;
        private Game game;

        private GameObject outlineHighlight;
        private MeshRenderer outlineRenderer;

        /// <summary>
        /// True once the pointer has been seen over UI; MouseOverWorld uses it to block one more
        /// tick after the pointer leaves the UI.
        /// </summary>
        private bool mouseOverUI = false;
        /// <summary>
        /// Also read by HideTooltip and HideHighlight, which do nothing while it is false, so it
        /// has to be cleared only after those calls.
        /// </summary>
        private bool showingTooltip = false;
        private float timer;

        private Ray inputRay;
        private RaycastHit raycastHit;
        /// <summary>
        /// The raycast only hits colliders on physics layer 10.
        /// </summary>
        private LayerMask layerMask = (1 << 10);

        private TickSystem.CustomTick tickSystemUpdate;

        /// <summary>
        /// Refilled on every tooltip build; it holds one entry for a building or merged building,
        /// otherwise three.
        /// </summary>
        private List<TooltipInstance> tooltips = new List<TooltipInstance>(3);
        /// <summary>
        /// Alpha reached by the last completed fade-in, used as the starting point of the next
        /// fade-out.
        /// </summary>
        private float highlightAlpha;

        public struct TooltipInstance
        {
            public TooltipType tooltipType;
            public string locaID;
            public Sprite sprite;

            public TooltipInstance(TooltipType tooltipType, string locaID, Sprite sprite)
            {
                this.tooltipType = tooltipType;
                this.locaID = locaID;
                this.sprite = sprite;
            }
        }


        public enum TooltipType
        { 
            Biome,
            Feature,
            Blocker,
            Building,
            MergedBuilding,
            Extra,
            NONE = 999,
        }

        public enum TooltipPositionType
        {
            HexCellWorldPosition,
            StaticMousePosition,
            UpdateMousePosition,
        }

        public enum HighlightType
        {
            ProjectedOutline = 1,
            HexcellHighlight = 2,
            NONE = 999,
        }

        public bool IsActive { get => isActive; set => isActive = value; }

        private void Start()
        {
        }

        private void OnDestroy()
        {
            if (tickSystemUpdate != null)
                tickSystemUpdate.onTick -= OnUpdate;
        }

        /// <summary>
        /// Must be called before any tick fires; OnUpdate uses game, and the raycast uses
        /// mainCamera.
        /// </summary>
        public void Initialize()
        {
            game = Game.currentGame;
            mainCamera = Camera.main;
            InitUpdate();
        }

        private void InitUpdate()
        {
            // Following the mouse needs an update every application frame, while the other
            // position modes only poll on the ray tracing tick.
            if (tooltipPositionType == TooltipPositionType.UpdateMousePosition)
            {
                tickSystemUpdate = TimeTickSystem.Instance.GetCustomTickByType(TickType.ApplicationUpdate);
            }
            else
            {
                tickSystemUpdate = TimeTickSystem.Instance.GetCustomTickByType(TickType.RayTracingUpdate);
            }

            // Unsubscribed again in OnDestroy.
            tickSystemUpdate.onTick += OnUpdate;
        }

        private void OnUpdate()
        {
            if (!IsActive) return;

            if (IsBlocked()) return;


            UpdateHoverHexcell();
        }

        /// <summary>
        /// Order matters: MouseOverUI hides an open tooltip on entering UI, and MouseOverWorld
        /// consumes the flag that MouseOverUI set.
        /// </summary>
        private bool IsBlocked()
        {
            if (HasBuildingPreview()) return true;
            if (MouseOverUI()) return true;
            if (CameraMoving()) return true;
            if (!MouseOverWorld()) return true;

            return false;
        }

        private bool HasBuildingPreview()
        {
            if (game.HasBuildingPreview)
            {
                return true;
            }

            return false;
        }

        private bool MouseOverUI()
        {
            if (EventSystem.current != null)
            {
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    // Hides only on the first tick over UI; later ticks just keep returning true.
                    if (!mouseOverUI)
                    {
                        mouseOverUI = true;

                        // Hide the highlight before clearing showingTooltip, because HideHighlight
                        // does nothing once it is false.
                        HideHighlight(hoveredCell);
                        HideTooltip();
                        showingTooltip = false;
                    }

                    return true;
                }
            }
          
            return false;
        }

        private bool CameraMoving()
        {
            // A tooltip that is showing is dropped when the camera moves; a hover still in
            // progress is only paused, and its timer keeps its value.
            if (HexMapCamera._hexMapCamera.IsMoving)
            {
                if (hoveredCell != null)
                {
                    if (showingTooltip)
                    {
                        ResetValues();
                    }
                }

                return true;
            }

            return false;
        }

        private bool MouseOverWorld()
        {
            // The first tick after leaving UI clears the flag and still blocks, so hover
            // processing resumes on the following tick.
            if (mouseOverUI)
            {
                mouseOverUI = false;
                return false;
            }

            return true;
        }

        private void UpdateHoverHexcell()
        {
            if ((Game.currentGame != null && Game.currentGame.HasBuildingPreview) || RadialPanel.Instance.isActive) return;


            Vector2 mousePosition = UnityEngine.Input.mousePosition;

            if (PlayerInput.CurrentMouse != null)
            {
                mousePosition = PlayerInput.CurrentMouse.position.ReadValue();
            }

            // With a keyboard the ray follows the pointer; with any other input it goes through
            // the viewport centre (0.5, 0.5).
            if (PlayerInput.IsKeyboard)
            {
                inputRay = mainCamera.ScreenPointToRay(mousePosition);
            }
            else
            {
                inputRay = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
            }

            if (Physics.Raycast(inputRay, out raycastHit, Mathf.Infinity, layerMask))
            {
                // Each step below may end the tick: an empty or excluded cell resets, a shown
                // tooltip in follow mode only moves, and a newly entered cell resets the timer and
                // returns, so the timer starts counting on the next tick.
                HexCell newHoveredCell = game.hexGrid.GetCell(raycastHit.point);

                if (ResetEmpty(newHoveredCell)) return;


                if (UpdateTooltipPosition(newHoveredCell)) return;


                if (NewHoverCell(newHoveredCell)) return;


                HoverTimerUpdate();
            }
            else
            {
                // A ray that hits nothing clears the hovered cell and any tooltip.
                ResetEmpty(null);
            }
        }

        private bool UpdateTooltipPosition(HexCell newHoveredCell)
        {
            // Only in follow-mouse mode, and only while the same cell's tooltip is showing, does
            // the panel move with the pointer; no timer work happens then.
            if(tooltipPositionType == TooltipPositionType.UpdateMousePosition && hoveredCell != null)
            {
                if(newHoveredCell == hoveredCell && showingTooltip)
                {
                    worldTooltipPanel.UpdateTooltipPosition(GetPosition(hoveredCell));
                    return true;
                }
            }

            return false;
        }

        private bool NewHoverCell(HexCell newHoveredCell)
        {
            if (newHoveredCell != hoveredCell)
            {
                if (ValidCell(newHoveredCell))
                {
                    ResetValues();

                    hoveredCell = newHoveredCell;
                    return true;
                }
            }

            return false;
        }

        private bool ResetEmpty(HexCell hexcell)
        {
            if(hexcell == null)
            {
                ResetValues();
                return true;
            }

            if (hexcell != null)
            {
                // Ghost cells and half or third cells are treated like empty space.
                if (hexcell.IsGhostCell || hexcell.IsHalfOrThirdCell)
                {
                    ResetValues();
                    return true;
                }
            }

            return false;
        }

        private void ResetValues()
        {
            // The highlight and tooltip are hidden while hoveredCell and showingTooltip still hold
            // their old values, because both hide calls depend on them.
            HideHighlight(hoveredCell);
            HideTooltip();
           
            showingTooltip = false;
            hoveredCell = null;
            timer = 0f;
            highlightAlpha = 0f;
        }

        private bool ValidCell(HexCell hexCell)
        {
            if (hexCell != null)
            {
                if (!hexCell.IsGhostCell || !hexCell.IsHalfOrThirdCell)
                {
                    return true;
                }
            }

            return false;
        }

        private void HoverTimerUpdate()
        {
            if (showingTooltip) return;

            // Each tick adds one tick length in seconds; for example, at 20 ticks per second each
            // tick adds 0.05, so a hoverTime of 1.5 is reached after about 30 ticks.
            timer += (1f / tickSystemUpdate.GetTicksPerSec);
            if(timer >= hoverTime)
            {
                timer = 0f;
                showingTooltip = true;

                ShowTooltip(hoveredCell);
                ShowHighlight(hoveredCell);
            }
        }

        /// <summary>
        /// Forces a tooltip for the given cell and by default sets IsActive to false, so the hover
        /// logic in OnUpdate cannot replace or reset it.
        /// </summary>
        public void ShowTooltipAndHighlight(HexCell hexCell, bool activeState = false)
        {
            IsActive = activeState;
            ShowTooltip(hexCell);
            ShowHighlight(hexCell);
        }

        /// <summary>
        /// Counterpart of ShowTooltipAndHighlight; by default it sets IsActive back to true so
        /// hover detection resumes.
        /// </summary>
        public void HideTooltipAndHighlight(HexCell hexCell, bool activeState = true)
        {
            IsActive = activeState;

            HideTooltip();
            HideHighlight(hexCell);
            showingTooltip = false;
        }

        public void ShowTooltip(HexCell hexCell)
        {
            ShowWorldToolTip(hexCell);
            showingTooltip = true;
        }

        /// <summary>
        /// Hides the panel only while a tooltip is flagged as shown; callers clear showingTooltip
        /// themselves afterwards.
        /// </summary>
        public void HideTooltip()
        {
            if (showingTooltip)
            {
                worldTooltipPanel.HideTooltip();
            }
        }

        private void ShowWorldToolTip(HexCell hexCell)
        {
            tooltips.Clear();
            // The sprite and loca getters read hoveredCell, so it is pointed at the target cell
            // while entries are built and restored before the panel is shown.
            HexCell previousHoveredCell = hoveredCell;
            hoveredCell = hexCell;

            // A building takes precedence over a merged building, and either one replaces the
            // biome, feature and blocker entries.
            if (hexCell.BuildingType != BuildingType.None)
            {
                tooltips.Add(new TooltipInstance(TooltipType.Building, GetBuildingLocaID(), GetBuildingSprite()));
                hoveredCell = previousHoveredCell;
                worldTooltipPanel.ShowTooltip(tooltips, GetPosition(hexCell));

                return;
            }

            if (hexCell.MergedBuildingType != MergedBuildingType.None)
            {
                tooltips.Add(new TooltipInstance(TooltipType.MergedBuilding, GetMergedBuildingLocaID(), GetMergedBuildingSprite()));
                hoveredCell = previousHoveredCell;
                worldTooltipPanel.ShowTooltip(tooltips, GetPosition(hexCell));

                return;
            }

            // Feature and blocker entries are still added when their type is None, with null loca
            // ID and null sprite.
            tooltips.Add(new TooltipInstance(TooltipType.Biome, GetBiomeLocaID(), GetBiomeSprite()));
            tooltips.Add(new TooltipInstance(TooltipType.Feature, GetFeatureLocaID(), GetFeatureSprite()));
            tooltips.Add(new TooltipInstance(TooltipType.Blocker, GetBlockerLocaID(), GetBlockerSprite()));
            hoveredCell = previousHoveredCell;

            worldTooltipPanel.ShowTooltip(tooltips, GetPosition(hexCell));
        }

        private Vector2 GetPosition(HexCell hexCell)
        {
            // With a gamepad the tooltip is always placed at the cell's projected world position,
            // whatever the position mode; the implicit conversion to Vector2 drops the depth
            // value.
            if (PlayerInput.IsGamepad || tooltipPositionType == TooltipPositionType.HexCellWorldPosition)
            {
                return mainCamera.WorldToScreenPoint(hexCell.WorldPosition);
            }
            else if (tooltipPositionType == TooltipPositionType.StaticMousePosition || tooltipPositionType == TooltipPositionType.UpdateMousePosition)
            { 
                if (PlayerInput.CurrentMouse != null)
                {
                    return PlayerInput.CurrentMouse.position.ReadValue();
                }

                return UnityEngine.Input.mousePosition;
            }

            return Vector2.zero;
        }

        public void ShowHighlight(HexCell hexCell)
        {
            if (!gameObject.activeInHierarchy) return;     
            if (highlightType == HighlightType.NONE || hexCell == null) return;

            // Cancels any fade still running, so a new fade starts from a clean state.
            StopAllCoroutines();

            // On gamepad only a building's decal highlight is switched on; plain cells get no tint
            // or outline.
            if (PlayerInput.IsGamepad)
            {
                if (highlightType == HighlightType.NONE && hexCell == null) return;

                if (hexCell.placedBuilding != null)
                {
                    if (hexCell.placedBuilding.HasDecalHighlight)
                    {
                        hexCell.placedBuilding.SetHighlightDecalState(true);
                    }
                }

                return;
            }
            
            if (highlightType == HighlightType.ProjectedOutline)
            {
                ProjectedHighlight(hexCell);
            }
            else if(highlightType == HighlightType.HexcellHighlight)
            {
                // A building with a decal highlight uses the decal instead of the fading cell
                // tint.
                if (hexCell.placedBuilding != null)
                {
                    if (hexCell.placedBuilding.HasDecalHighlight)
                    {
                        hexCell.placedBuilding.SetHighlightDecalState(true);
                        return;
                    }
                }

                StartCoroutine(HighlightFade(hexCell, highlightFadeInTime, true));
            }
        }

        private void ProjectedHighlight(HexCell hexCell)
        {
            // The outline object is created on first use and then only moved, so a single instance
            // serves every cell.
            if (outlineHighlight == null)
            {
                outlineHighlight = Instantiate(outlineHighlightPrefab, hexCell.WorldPosition, Quaternion.identity);
                outlineRenderer = outlineHighlight.GetComponent<MeshRenderer>();
                outlineHighlight.transform.localScale = outlineHighlightScale;
            }
            else
            {
                outlineHighlight.transform.position = hexCell.WorldPosition;
            }

            StartCoroutine(HighlightFade(hexCell, highlightFadeInTime, true));
        }

        public void HideHighlight(HexCell hexCell)
        {
            // Nothing is shown unless a tooltip was up, so hiding early is skipped.
            if (!showingTooltip) return;
            if (!gameObject.activeInHierarchy) return;
            if (highlightType == HighlightType.NONE || hexCell == null) return;

            StopAllCoroutines();

            if (PlayerInput.IsGamepad)
            {
                if (hexCell.placedBuilding != null)
                {
                    if (hexCell.placedBuilding.HasDecalHighlight)
                    {
                        hexCell.placedBuilding.SetHighlightDecalState(false);
                    }
                }

                return;
            }

            if (highlightType == HighlightType.ProjectedOutline && outlineHighlight != null)
            {
                StartCoroutine(HighlightFade(hexCell, highlightFadeOutTime, false));
            }
            else if (highlightType == HighlightType.HexcellHighlight)
            {
                if (hexCell.placedBuilding != null)
                {
                    if (hexCell.placedBuilding.HasDecalHighlight)
                    {
                        hexCell.placedBuilding.SetHighlightDecalState(false);
                        return;
                    }
                }

               StartCoroutine(HighlightFade(hexCell, highlightFadeOutTime, false));
            }
        }

        /// <summary>
        /// Fades in from 0 to highlightColor.a, or fades out from highlightAlpha to 0, over time
        /// seconds. For example, a fade-out over 0.4 s starting at alpha 0.8 reaches 0.4 after 0.2
        /// s. StartCoroutine runs the body up to the first yield at once, so startAlpha is captured
        /// before ResetValues sets highlightAlpha to 0.
        /// </summary>
        private IEnumerator HighlightFade(HexCell hexCell, float time, bool state)
        {
            float timer = 0f;
            float startAlpha = highlightAlpha;
            float targetAlpha = 0f;
            float alpha = 0;

            if (state)
            {
                HighlightFadeStart(hexCell, highlightColor, state);
                startAlpha = 0f;
                targetAlpha = highlightColor.a;
            }

            // Lerp clamps timer / time at 1, so the last step lands exactly on targetAlpha even
            // when it overshoots time.
            while (timer < time)
            {
                timer += Time.deltaTime;
                alpha = Mathf.Lerp(startAlpha, targetAlpha, timer / time);

                HighlightUpdate(hexCell, new Color(highlightColor.r, highlightColor.g, highlightColor.b, alpha));

                yield return null;
            }

            // Records the reached alpha so a later fade-out starts where this fade-in ended; a
            // fade stopped early by StopAllCoroutines never gets here.
            highlightAlpha = alpha;

            if (!state)
            {
                highlightAlpha = 0f;
                HighlightStop(hexCell);
            }
        }

        private void HighlightFadeStart(HexCell hexCell, Color fadeColor, bool state)
        {
            if (highlightType == HighlightType.HexcellHighlight)
            {
                if (!state)
                {
                    hexCell.Highlight(true, fadeColor);
                }
                else
                {
                    // A fade-in begins with the tint switched on but fully transparent, so the
                    // first frame does not flash at full alpha.
                    hexCell.Highlight(true, new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0f));
                }
            }
            else if(highlightType == HighlightType.ProjectedOutline)
            {
                if (!state)
                {
                    outlineRenderer.material.color = fadeColor;
                }
                else
                {
                    // The outline object is switched on here and switched off again only by
                    // HighlightStop at the end of a fade-out.
                    outlineHighlight.SetActive(true);

                    outlineRenderer.material.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0f);
                }
            }
        }

        private void HighlightUpdate(HexCell hexCell, Color fadeColor)
        {
            if (highlightType == HighlightType.HexcellHighlight)
            {
                hexCell.Highlight(true, fadeColor);
            }
            else if (highlightType == HighlightType.ProjectedOutline)
            {
                outlineRenderer.material.color = fadeColor;
            }
        }

        private void HighlightStop(HexCell hexCell)
        {
            if (highlightType == HighlightType.HexcellHighlight)
            {
                hexCell.Highlight(false, highlightColor);
            }
            else if (highlightType == HighlightType.ProjectedOutline)
            {
                outlineHighlight.SetActive(false);
            }
        }


        private string GetBiomeLocaID()
        {
            // All of these getters read hoveredCell, so they depend on ShowWorldToolTip having
            // pointed it at the target cell.
            return Helper.ToTooltipLocaId(hoveredCell.CurrentBiome);
        }

        public Sprite GetBiomeSprite()
        {
            return Configurations._configs.mapBiomes.GetBiomeByType(hoveredCell.CurrentBiome).Image;
        }

        public Sprite GetBuildingSprite()
        {
            return Configurations._configs.buildings.GetBuildingByType(hoveredCell.BuildingType).Image;
        }

        private string GetBuildingLocaID()
        {
            return Configurations._configs.buildings.GetBuildingByType(hoveredCell.BuildingType).TooltipLoca;
        }

        public Sprite GetMergedBuildingSprite()
        {
            return Configurations._configs.mergedBuildings.GetMergedBuildingByType(hoveredCell.MergedBuildingType).Image;
        }

        private string GetMergedBuildingLocaID()
        {
            return Configurations._configs.mergedBuildings.GetMergedBuildingByType(hoveredCell.MergedBuildingType).TooltipLoca;
        }

        public Sprite GetFeatureSprite()
        {
            // A cell with no feature gives a null sprite, which the caller adds to the tooltip
            // entry unchanged.
            if(hoveredCell.CurrentFeatureType == HexCellFeature.None)
            {
                return null;
            }

            return Configurations._configs.mapFeatures.GetMapFeatureByType(hoveredCell.CurrentFeatureType).Image;
        }

        private string GetFeatureLocaID()
        {
            if (hoveredCell.CurrentFeatureType == HexCellFeature.None)
            {
                return null;
            }

            return Helper.ToTooltipLocaId(hoveredCell.CurrentFeatureType);
        }

        private string GetBlockerLocaID()
        {
            if (hoveredCell.BlockerType == HexCellFeature.None)
            {
                return null;
            }

            return Helper.ToTooltipLocaId(hoveredCell.BlockerType);
        }

        public Sprite GetBlockerSprite()
        {
            if (hoveredCell.BlockerType == HexCellFeature.None)
            {
                return null;
            }

            return Configurations._configs.mapFeatures.GetMapFeatureByType(hoveredCell.BlockerType).Image;
        }
    }
}
