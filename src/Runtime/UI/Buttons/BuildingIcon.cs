/*
 * Small icon that displays a building, a merged building or a map blocker, using image, name and
 * tooltip loca from the shared configurations. Each Set method looks up its config entry and hides
 * content when the entry is missing. Otherwise it pushes values through private Update helpers,
 * each of which skips its element when that reference is unassigned. A hidden building hides the
 * image, shows the undiscovered container, uses the default background, clears the name and
 * disables the tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using Configurations = TerraScape.Configs.Configurations;
using TerraScape.Loca;
using TerraScape.Configs;
using TerraScape.Utilities;

namespace TerraScape.UI
{
    public class BuildingIcon : MonoBehaviour
    {
        [SerializeField] private RectTransform content;

        [SerializeField] private Image image;
        [SerializeField] private Image background;
        [SerializeField] private Color defaultBackgroundColor = Color.white;

        [SerializeField] private TMPLocalization nameLoca;
        [SerializeField] private TooltipTrigger tooltipTrigger;

        [SerializeField] private GameObject undiscoveredContainer;

        [SerializeReference] private Sprite hiddenImage;

        /// <summary>
        /// When on, a building that belongs to a deck gets a tooltip of its name followed by the
        /// deck name in small brackets, instead of its own tooltip loca.
        /// </summary>
        [SerializeField]
        private bool showDeckNameInTooltip = true;

        public void Hide()
        {
            content.gameObject.SetActive(false);
        }

        public void SetBuilding(BuildingType buildingType, bool hidden = false)
        {
            Building building = Configurations._configs.buildings.GetBuildingByType(buildingType);
            // A missing building hides only the content; the root object's active state is left
            // unchanged.
            if (building == null)
            {
                content.gameObject.SetActive(false);
                return;
            }

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            UpdateIcon(building.Image, hidden);
            // Visible buildings use their deck's colour. The decks config must return an entry for
            // MainBuildingInDeck, because its Color is read without a check.
            Color color = hidden ? defaultBackgroundColor : Configurations._configs.decks.GetDeckByType(building.MainBuildingInDeck).Color;
            UpdateBackground(color);
            UpdateUndiscovered(hidden);
            UpdateLoca(!hidden ? building.BuildingLoca : "");
            if (showDeckNameInTooltip && building.MainBuildingInDeck != DeckType.None)
            {
                Deck deck = Configurations._configs.decks.GetDeckByType(building.MainBuildingInDeck);
                // The tooltip is the building loca followed by a small-bracket tag placeholder.
                // The single LocaTagStyle below fills that placeholder with the deck's loca.
                string tooltip = $"{building.BuildingLoca} ({LocaTagType.BracketSmall.ToStringTag()})";
                LocaTagStyle[] locaTags = new LocaTagStyle[] {
                    new LocaTagStyle
                    {
                        locaID = deck.DeckLoca,
                        locaTagType = LocaTagType.BracketSmall,
                    }
                };
                // For a hidden building the tooltip id is empty and the trigger is disabled, so
                // the deck name never appears.
                UpdateTooltip(!hidden ? tooltip : "", hidden, locaTags);
            }
            else
            {
                UpdateTooltip(!hidden ? building.TooltipLoca : "", hidden);
            }
            content.gameObject.SetActive(true);
        }

        public void SetMergedBuilding(MergedBuildingType mergedBuildingType)
        {
            // Merged buildings do not touch the background or the undiscovered container, so both
            // keep whatever an earlier SetBuilding or SetBlocker set.
            MergedBuilding mergedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType(mergedBuildingType);
            if (mergedBuilding != null)
            {
                gameObject.SetActive(true);
                UpdateIcon(mergedBuilding.Image, false);
                UpdateLoca(mergedBuilding.MergedBuildingLoca);
                UpdateTooltip(mergedBuilding.TooltipLoca, false);
                content.gameObject.SetActive(true);
            }
            else
            {
                content.gameObject.SetActive(false);
            }
        }

        public void SetBlocker(HexCellFeature blockerType)
        {
            MapFeature mapFeature = Configurations._configs.mapFeatures.GetMapFeatureByType(blockerType);
            if (mapFeature != null)
            {
                gameObject.SetActive(true);
                UpdateIcon(mapFeature.Image, false);
                UpdateUndiscovered(false);
                UpdateBackground(defaultBackgroundColor);
                // The name label uses the tooltip loca id derived from the feature type, while the
                // tooltip uses the feature's cached tooltip loca.
                UpdateLoca(Helper.ToTooltipLocaId(mapFeature.FeatureType));
                UpdateTooltip(mapFeature.TooltipLocaCached, false);
                content.gameObject.SetActive(true);
            }
            else
            {
                content.gameObject.SetActive(false);
            }
        }

        private void UpdateIcon(Sprite icon, bool hidden)
        {
            if (image == null)
            {
                return;
            }

            // Hiding only deactivates the image; the previous sprite stays assigned until the next
            // visible call.
            if (hidden)
            {
                image.gameObject.SetActive(false);
            }
            else
            {
                image.gameObject.SetActive(true);
                image.sprite = icon;
            }
        }

        private void UpdateBackground(Color color)
        {
            if (background == null)
            {
                return;
            }

            background.color = color;
        }

        private void UpdateUndiscovered(bool hidden)
        {
            if (undiscoveredContainer == null)
            {
                return;
            }

            undiscoveredContainer.SetActive(hidden);
        }

        private void UpdateLoca(string locaID)
        {
            if (nameLoca == null)
            {
                return;
            }

            nameLoca.SetLoca(locaID);
        }

        private void UpdateTooltip(string tooltip, bool hidden, LocaTag[] locaTags = null)
        {
            if (tooltipTrigger == null)
            {
                return;
            }

            // Tag parameters are passed on every call, as null when the caller supplies none.
            tooltipTrigger.enabled = !hidden;
            tooltipTrigger.OverrideLocaId(tooltip);
            tooltipTrigger.OverrideLocaParams(locaTags);
        }
    }
}
