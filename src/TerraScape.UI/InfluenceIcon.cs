/*
 * Renders a game influence as a UI entry: an icon for a building, merged building, deck building,
 * feature or biome, next to localized text with its points. It can also render a whole list of
 * influences as one rich-text line, a "+N" count of extra locked entries, or a legendary property
 * line. ShowInfluence hides every container, turns the text container back on, and then branches
 * on the unlock state. The unlocked path picks colors from the sign of the points and the
 * influence type, and fills the matching icon slot. The locked path hides the influence's own name
 * behind the locked loca id and uses the locked color. The display switches are serialized fields
 * that the flag overload of ShowInfluence overwrites, so they carry over into every later call,
 * including the combined and count views.
 */
using MyBox;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using UnityColor = UnityEngine.Color;

namespace TerraScape.UI
{
    /// <summary>
    /// Every display mode reads the boolean switches below at call time. Changing them, either in
    /// the inspector or through the flag overload, therefore affects the next render rather than
    /// the current one.
    /// </summary>
    public class InfluenceIcon : MonoBehaviour
    {
        [Header("Locked")]
        [SerializeField]
        private RectTransform lockedContainer;
        [SerializeField]
        private Image lockedBuildingIcon;
        /// <summary>
        /// Only ShowLockedInfluence reads this, and only for plain Building entries.
        /// ShowCombinedInfluences always swaps a locked building's name for its deck name, whatever
        /// this flag says.
        /// </summary>
        [SerializeField]
        private bool showDeckForLockedBuildings;

        [Header("Text")]
        [SerializeField]
        private RectTransform textContainer;
        [SerializeField]
        private TMPLocalization influenceLoca;
        [SerializeField]
        private TMPro.TextMeshProUGUI influenceText;
        /// <summary>
        /// This flag and showPoints, tintText, showIcon, tintIcon and tintIconBorder are
        /// overwritten by the eight-argument ShowInfluence overload. Values set in the inspector
        /// hold only until the first such call.
        /// </summary>
        [SerializeField]
        private bool showText = true;
        [SerializeField]
        private bool showPoints = true;
        [SerializeField]
        private bool tintText = true;
        /// <summary>
        /// When this is on, the single-entry view paints text, icon and border with
        /// textColorMergedBuilding and skips the highlight override entirely. The combined view
        /// instead pairs textColorMergedBuilding with highlightColorMergedBuilding.
        /// </summary>
        [SerializeField]
        private bool differendColorForMBs = true;
        [SerializeField]
        private bool tintlegendaryTags = true;

        [SerializeField]
        private bool showIcon = true;
        [SerializeField]
        private bool tintIcon = true;
        [SerializeField]
        private bool tintIconBorder = true;

        /// <summary>
        /// In the single-entry view, bold is OR-ed into the text component's font style. In the
        /// combined view, it becomes a &lt;b&gt; wrapper around that entry alone.
        /// </summary>
        [SerializeField]
        private bool useBoldForHighlights = true;
        [SerializeField]
        private bool useBoldForMergedBuildings = true;
        [SerializeField]
        private bool useColorForHighlights = true;

        /// <summary>
        /// Locked entries show this text instead of their own name. It is used for the single
        /// locked view, the "+N" count view and the locked tooltip.
        /// </summary>
        [SerializeField]
        private string lockedLocaId = "ui_locked_building";
        /// <summary>
        /// This is the deck-name fallback for a locked building whose deckLocaId is null. It is
        /// used only when showDeckForLockedBuildings and showPoints are both on.
        /// </summary>
        [SerializeField]
        private string lockedDeckLocacId = "ui_locked_building";
        /// <summary>
        /// Only ShowCombinedInfluences looks this id up.
        /// </summary>
        [SerializeField]
        private string lockedDeckBuildingLocacId = "???";
        /// <summary>
        /// This fills the deck slot of a locked merged building in both the single-entry and the
        /// combined views.
        /// </summary>
        [SerializeField]
        private string mergedBuildingLocaId = "building_merged";

        [Header("Building Icon")]
        [SerializeField]
        private RectTransform influenceBuildingContainer;
        [SerializeField]
        private Image influenceBuildingIcon;
        [SerializeField]
        private Image influenceBuildingBorder;

        [Header("Building Colors")]
        [SerializeField]
        [FormerlySerializedAs("positiveTextColor")]
        [ConditionalField("tintText")]
        private Color positiveTextColorBuilding = Color.green;
        [SerializeField]
        [FormerlySerializedAs("positiveIconBorderColor")]
        [ConditionalField("tintIconBorder")]
        private Color positiveIconBorderColorBuilding = Color.green;
        [SerializeField]
        [FormerlySerializedAs("positiveIconColor")]
        [ConditionalField("tintIcon")]
        private Color positiveIconColorBuilding = Color.green;
        [SerializeField]
        [FormerlySerializedAs("positiveHighlightColor")]
        [ConditionalField("useColorForHighlights")]
        private Color positiveHighlightColorBuilding = Color.green;
        [SerializeField]
        [FormerlySerializedAs("negativeTextColor")]
        [ConditionalField("tintText")]
        private Color negativeTextColorBuilding = Color.red;
        [SerializeField]
        [FormerlySerializedAs("negativeIconBorderColor")]
        [ConditionalField("tintIconBorder")]
        private Color negativeIconBorderColorBuilding = Color.red;
        [SerializeField]
        [FormerlySerializedAs("negativeIconColor")]
        [ConditionalField("tintIcon")]
        private Color negativeIconColorBuilding = Color.red;
        [SerializeField]
        [FormerlySerializedAs("negativeHighlightColor")]
        [ConditionalField("useColorForHighlights")]
        private Color negativeHighlightColorBuilding = Color.red;

        [Header("Feature Icon")]
        [SerializeField]
        private RectTransform influenceFeatureContainer;
        [SerializeField]
        private Image influenceFeatureIcon;
        [SerializeField]
        private Image influenceFeatureBorder;

        [Header("Feature Colors")]
        [SerializeField]
        [ConditionalField("tintText")]
        private Color positiveTextColorFeature = Color.green;
        [SerializeField]
        [ConditionalField("tintIconBorder")]
        private Color positiveIconBorderColorFeature = Color.green;
        [SerializeField]
        [ConditionalField("tintIcon")]
        private Color positiveIconColorFeature = Color.green;
        [SerializeField]
        [ConditionalField("useColorForHighlights")]
        private Color positiveHighlightColorFeature = Color.green;

        [SerializeField]
        [ConditionalField("tintText")]
        private Color negativeTextColorFeature = Color.red;
        [SerializeField]
        [ConditionalField("tintIconBorder")]
        private Color negativeIconBorderColorFeature = Color.red;
        [SerializeField]
        [ConditionalField("tintIcon")]
        private Color negativeIconColorFeature = Color.red;
        [SerializeField]
        [ConditionalField("useColorForHighlights")]
        private Color negativeHighlightColorFeature = Color.red;

        [Header("Biome Icon")]
        [SerializeField]
        private RectTransform influenceBiomeContainer;
        [SerializeField]
        private Image influenceBiomeIcon;
        [SerializeField]
        private Image influenceBiomeBoder;

        /// <summary>
        /// Biomes have no highlight colors of their own. The unlocked paths reuse the biome text
        /// color as the highlight color, so highlighting a biome does not change its text color.
        /// </summary>
        [Header("Biome Colors")]
        [SerializeField]
        [ConditionalField("tintText")]
        private Color positiveTextColorBiome = Color.green;
        [SerializeField]
        [ConditionalField("tintIconBorder")]
        private Color positiveIconBorderColorBiome = Color.green;
        [SerializeField]
        [ConditionalField("tintIcon")]
        private Color positiveIconColorBiome = Color.green;

        [SerializeField]
        [ConditionalField("tintText")]
        private Color negativeTextColorBiome = Color.red;
        [SerializeField]
        [ConditionalField("tintIconBorder")]
        private Color negativeIconBorderColorBiome = Color.red;
        [SerializeField]
        [ConditionalField("tintIcon")]
        private Color negativeIconColorBiome = Color.red;

        [Header("Tooltip")]
        [SerializeField]
        private TooltipTrigger tooltipTrigger;

        /// <summary>
        /// The border, icon and highlight colors here are reached in the single-entry view only
        /// when differendColorForMBs is off. In that case the type switch still routes merged
        /// buildings to this set rather than to the building colors.
        /// </summary>
        [Header("MergedBuilding Colors")]
        [SerializeField]
        [FormerlySerializedAs("mergedBuildingColor")]
        [ConditionalField("differendColorForMBs")]
        private Color textColorMergedBuilding = Color.blue;
        [SerializeField]
        [ConditionalField("tintIconBorder")]
        private Color iconBorderColorMergedBuilding = Color.blue;
        [SerializeField]
        [ConditionalField("tintIcon")]
        private Color iconColorMergedBuilding = Color.blue;
        [SerializeField]
        [ConditionalField("useColorForHighlights")]
        private Color highlightColorMergedBuilding = Color.blue;

        [Header("Other Colors")]
        [SerializeField]
        private string styleTagDeck = "Deck";
        [SerializeField]
        [ConditionalField("tintlegendaryTags")]
        private Color legendaryTagColor = Color.blue;
        [SerializeField]
        [FormerlySerializedAs("lockedColor")]
        private Color lockedBuildingColor = Color.grey;
        [SerializeField]
        private Color lockedAdditionalColor = Color.grey;

        /// <summary>
        /// These two fields define the separator that is placed between entries of the combined
        /// view and colored on its own.
        /// </summary>
        [SerializeField]
        protected Color combineInfluencesDelimiterColor = Color.white;
        [SerializeField]
        protected string combineInfluencesDelimiter = ", ";
        /// <summary>
        /// This is appended after the closing parenthesis of the points for any influence flagged
        /// isMarked, for example "(3)*".
        /// </summary>
        [SerializeField]
        protected string markSign = "*";

        [Header("Layout")]
        [SerializeField]
        [Tooltip("Will be rebuild in this exact order!")]
        private List<RectTransform> forcedRebuildTransforms = new List<RectTransform>();

        [Header("Text")]
        [SerializeField]
        private RectTransform legendaryTextContainer;
        [SerializeField]
        private TMPLocalization legendaryLoca;

        /// <summary>
        /// The flags are stored into the fields before the render, so they also govern later calls
        /// that pass no flags. The tooltip switch is the exception: it is applied only here and is
        /// not stored in a field.
        /// </summary>
        public void ShowInfluence(InfluenceInfo influence, bool showIcon, bool tintIcon, bool tintIconBorder, bool showText, bool tintText, bool showPoints, bool showTooltip)
        {
            this.showIcon = showIcon;
            this.tintIcon = tintIcon;
            this.tintIconBorder = tintIconBorder;
            this.showText = showText;
            this.tintText = tintText;
            this.showPoints = showPoints;

            ShowInfluence(influence);

            if (tooltipTrigger)
            {
                // A missing tooltipTrigger is tolerated. The render above runs either way.
                tooltipTrigger.enabled = showTooltip;
            }
        }

        public void ShowInfluence(InfluenceInfo influence)
        {
            // Every container is reset first, because a previous call may have shown a different
            // icon slot, the locked container or the legendary line on this same object.
            influenceBuildingContainer.gameObject.SetActive(false);
            influenceBiomeContainer.gameObject.SetActive(false);
            influenceFeatureContainer.gameObject.SetActive(false);
            legendaryTextContainer.gameObject.SetActive(false);
            lockedContainer.gameObject.SetActive(false);
            // This is turned on again because the unlocked path hides it when both text and points
            // are off.
            textContainer.gameObject.SetActive(true);

            if (influence.isUnlocked)
            {
                ShowUnlockedInfluence(influence);
            }
            else
            {
                ShowLockedInfluence(influence);
            }

            // This runs after the text and icons change so the layout groups resize to the new
            // content in this frame.
            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }

        private void ShowUnlockedInfluence(InfluenceInfo influence)
        {
            // This local copy lets a DeckBuilding suppress its points for this render without
            // changing the serialized showPoints field.
            bool showPoints = this.showPoints;
            // These defaults remain when points are exactly zero: white text, and a black icon and
            // border.
            UnityColor textColor = Color.white;
            UnityColor iconBorderColor = Color.black;
            UnityColor iconColor = Color.black;
            UnityColor highLigthColor = Color.white;

            // This branch leaves the highlight color white and bypasses the isHighlighted override
            // below. A highlighted merged building therefore keeps the merged color here, and only
            // bolding can mark it.
            if (influence.type == InfluenceType.MergedBuilding && differendColorForMBs)
            {
                textColor = textColorMergedBuilding;
                iconBorderColor = textColorMergedBuilding;
                iconColor = textColorMergedBuilding;
            }
            else
            {
                if (influence.points > 0)
                {
                    switch (influence.type)
                    {
                        case InfluenceType.Biome:
                            textColor = positiveTextColorBiome;
                            iconBorderColor = positiveIconBorderColorBiome;
                            iconColor = positiveIconColorBiome;
                            highLigthColor = positiveTextColorBiome;
                            break;
                        case InfluenceType.Feature:
                            textColor = positiveTextColorFeature;
                            iconBorderColor = positiveIconBorderColorFeature;
                            iconColor = positiveIconColorFeature;
                            highLigthColor = positiveHighlightColorFeature;
                            break;
                        // This case is reached only when differendColorForMBs is off, because the
                        // branch above takes merged buildings otherwise.
                        case InfluenceType.MergedBuilding:
                            textColor = textColorMergedBuilding;
                            iconBorderColor = iconBorderColorMergedBuilding;
                            iconColor = iconColorMergedBuilding;
                            highLigthColor = highlightColorMergedBuilding;
                            break;
                        // DeckBuilding has no case of its own, so it takes the building colors
                        // along with Building.
                        default:
                            textColor = positiveTextColorBuilding;
                            iconBorderColor = positiveIconBorderColorBuilding;
                            iconColor = positiveIconColorBuilding;
                            highLigthColor = positiveHighlightColorBuilding;
                            break;
                    }
                }
                else if (influence.points < 0)
                {
                    switch (influence.type)
                    {
                        case InfluenceType.Biome:
                            textColor = negativeTextColorBiome;
                            iconBorderColor = negativeIconBorderColorBiome;
                            iconColor = negativeIconColorBiome;
                            highLigthColor = negativeTextColorBiome;
                            break;
                        case InfluenceType.Feature:
                            textColor = negativeTextColorFeature;
                            iconBorderColor = negativeIconBorderColorFeature;
                            iconColor = negativeIconColorFeature;
                            highLigthColor = negativeHighlightColorFeature;
                            break;
                        case InfluenceType.MergedBuilding:
                            textColor = textColorMergedBuilding;
                            iconBorderColor = iconBorderColorMergedBuilding;
                            iconColor = iconColorMergedBuilding;
                            highLigthColor = highlightColorMergedBuilding;
                            break;
                        case InfluenceType.Building:
                        default:
                            textColor = negativeTextColorBuilding;
                            iconBorderColor = negativeIconBorderColorBuilding;
                            iconColor = negativeIconColorBuilding;
                            highLigthColor = negativeHighlightColorBuilding;

                            break;
                    }
                }

                // A highlight replaces all three colors with the highlight color. With zero points
                // that color is still the white default, so a highlighted zero-point feature gets
                // white text, icon and border.
                if (influence.isHighlighted)
                {
                    textColor = highLigthColor;
                    iconBorderColor = highLigthColor;
                    iconColor = highLigthColor;
                }
            }

            Image influenceIcon = null;
            Image influenceIconBorder = null;
            RectTransform influenceIconContainer = null;

            // Merged and deck buildings share the building icon slot. Each of the other types has
            // its own container, which is switched on at the end.
            switch (influence.type)
            {
                case InfluenceType.Building:
                case InfluenceType.MergedBuilding:
                    influenceIcon = influenceBuildingIcon;
                    influenceIconBorder = influenceBuildingBorder;
                    influenceIconContainer = influenceBuildingContainer;
                    break;
                case InfluenceType.DeckBuilding:
                    influenceIcon = influenceBuildingIcon;
                    influenceIconBorder = influenceBuildingBorder;
                    influenceIconContainer = influenceBuildingContainer;
                    // Deck buildings never show points in the single-entry view, even when
                    // showPoints is on.
                    showPoints = false;
                    break;
                case InfluenceType.Feature:
                    influenceIcon = influenceFeatureIcon;
                    influenceIconBorder = influenceFeatureBorder;
                    influenceIconContainer = influenceFeatureContainer;
                    break;
                case InfluenceType.Biome:
                    influenceIcon = influenceBiomeIcon;
                    influenceIconBorder = influenceBiomeBoder;
                    influenceIconContainer = influenceBiomeContainer;
                    break;
            }

            // The sprite is always replaced. The icon tint, however, is only written when tintIcon
            // is on, so with tinting off the image keeps whatever color it had before.
            if (influenceIcon != null)
            {
                influenceIcon.sprite = influence.image;

                if (tintIcon)
                {
                    influenceIcon.color = iconColor;
                }
            }

            if (influenceIconBorder != null && tintIconBorder)
            {
                influenceIconBorder.color = iconBorderColor;
            }

            // Only the container matching the type is shown, and ShowInfluence has already hidden
            // the other two slots.
            influenceIconContainer.gameObject.SetActive(showIcon);

            if (showText)
            {
                if (showPoints)
                {
                    // The template holds a name tag and a points tag in parentheses. The two
                    // LocaTagStyle entries below pair each tag type with its loca id or raw
                    // number. For example, 3 points with isMarked set yields "name (3)*".
                    string locaPointsText = $"{LocaTagType.InfluenceText.ToStringTag()} ({LocaTagType.InfluencePointsText.ToStringTag()}){(influence.isMarked ? markSign : "")}";
                    // Positive points get no plus sign, so 3 prints "3" and -2 prints "-2".
                    string points = influence.points.ToString();

                    LocaTagStyle[] locaParams =
                    {
                        new LocaTagStyle
                        {
                            locaID = influence.locaId,
                            locaTagType = LocaTagType.InfluenceText
                        },
                        new LocaTagStyle
                        {
                            locaID = points,
                            locaTagType = LocaTagType.InfluencePointsText
                        }
                    };

                    influenceLoca.SetLoca(locaPointsText, locaParams);
                }
                else
                {
                    influenceLoca.SetLoca(influence.locaId);
                }
            }
            else if (showPoints)
            {
                // With text off but points on, only the number is passed as the loca id, without
                // any tags.
                influenceLoca.SetLoca(influence.points.ToString());
            }
            else
            {
                // With both text and points off, nothing is shown and the text container is
                // hidden.
                textContainer.gameObject.SetActive(false);
            }

            // The null check here makes the text component optional for tinting. The bold steps
            // below, however, use it without a check.
            if (tintText && influenceText != null)
            {
                influenceText.color = textColor;
            }

            if (influence.isHighlighted && useBoldForHighlights)
            {
                influenceText.fontStyle |= TMPro.FontStyles.Bold;
            }

            if (influence.type == InfluenceType.MergedBuilding && useBoldForMergedBuildings)
            {
                influenceText.fontStyle |= TMPro.FontStyles.Bold;
            }

            // The tooltip receives the influence's own tooltip id and points, so it can show
            // detail even when the entry shows no text.
            if (tooltipTrigger != null)
            {
                tooltipTrigger.OverrideLocaId(influence.tooltipLocaId);
                tooltipTrigger.OverridePoints(influence.points);
            }
        }

        /// <summary>
        /// The locked view ignores showText, the tint switches and the icon slots. Text is rendered
        /// whenever showPoints is on, and the locked id is rendered otherwise.
        /// </summary>
        private void ShowLockedInfluence(InfluenceInfo influence)
        {
            // The generic locked icon stands in for the type-specific icon, which ShowInfluence
            // has already hidden.
            lockedContainer.gameObject.SetActive(showIcon);

            if (showPoints)
            {
                // This produces "locked [deck] (points)". The deck slot uses the building's
                // deckLocaId, or lockedDeckLocacId when that id is null.
                if (influence.type == InfluenceType.Building && showDeckForLockedBuildings)
                {
                    string text = $"{LocaTagType.InfluenceText.ToStringTag()} [{LocaTagType.DeckBuildingText.ToStringTag()}] ({LocaTagType.InfluencePointsText.ToStringTag()}){(influence.isMarked ? markSign : "")}";
                    string points = influence.points.ToString();

                    LocaTagStyle[] locaParams =
                    {
                        new LocaTagStyle
                        {
                            // The locked id replaces influence.locaId here, so the name of a
                            // locked building stays hidden while its deck and points are shown.
                            locaID = lockedLocaId,
                            locaTagType = LocaTagType.InfluenceText
                        },
                        new LocaTagStyle
                        {
                            locaID = influence.deckLocaId != null ? influence.deckLocaId : lockedDeckLocacId,
                            locaTagType = LocaTagType.DeckBuildingText
                        },
                        new LocaTagStyle
                        {
                            locaID = points,
                            locaTagType = LocaTagType.InfluencePointsText
                        }
                    };

                    influenceLoca.SetLoca(text, locaParams);
                }
                else if (influence.type == InfluenceType.MergedBuilding)
                {
                    // Merged buildings always take the bracketed form, whatever
                    // showDeckForLockedBuildings says. Their deck slot is filled with
                    // mergedBuildingLocaId.
                    string text = $"{LocaTagType.InfluenceText.ToStringTag()} [{LocaTagType.DeckBuildingText.ToStringTag()}] ({LocaTagType.InfluencePointsText.ToStringTag()}){(influence.isMarked ? markSign : "")}";
                    string points = influence.points.ToString();

                    LocaTagStyle[] locaParams =
                    {
                        new LocaTagStyle
                        {
                            locaID = lockedLocaId,
                            locaTagType = LocaTagType.InfluenceText
                        },
                        new LocaTagStyle
                        {
                            locaID = mergedBuildingLocaId,
                            locaTagType = LocaTagType.DeckBuildingText
                        },
                        new LocaTagStyle
                        {
                            locaID = points,
                            locaTagType = LocaTagType.InfluencePointsText
                        }
                    };

                    influenceLoca.SetLoca(text, locaParams);
                }
                else
                {
                    // All other locked types show only "locked (points)", plus the mark sign if
                    // isMarked is set.
                    string text = $"{LocaTagType.InfluenceText.ToStringTag()} ({LocaTagType.InfluencePointsText.ToStringTag()}){(influence.isMarked ? markSign : "")}";
                    string points = influence.points.ToString();

                    LocaTagStyle[] locaParams =
                    {
                        new LocaTagStyle
                        {
                            locaID = lockedLocaId,
                            locaTagType = LocaTagType.InfluenceText
                        },
                        new LocaTagStyle
                        {
                            locaID = points,
                            locaTagType = LocaTagType.InfluencePointsText
                        }
                    };

                    influenceLoca.SetLoca(text, locaParams);
                }
            }
            else
            {
                influenceLoca.SetLoca(lockedLocaId);
            }

            // The locked color is applied unconditionally, so it replaces any tint left over from
            // an earlier unlocked render.
            influenceText.color = lockedBuildingColor;

            if (tooltipTrigger)
            {
                // Only the loca id is overridden here. Points from a previous unlocked render stay
                // on the tooltip trigger.
                tooltipTrigger.OverrideLocaId(lockedLocaId);
            }
        }

        /// <summary>
        /// This builds one rich-text string for the whole list and hands it to the localizer as a
        /// single id. It does not touch any container or rebuild layouts. An empty list produces an
        /// empty string.
        /// </summary>
        public void ShowCombinedInfluences(List<InfluenceInfo> influences)
        {
            string text = "";

            for (int i = 0; i < influences.Count; i++)
            {
                UnityColor textColor = Color.white;
                UnityColor highLigthColor = Color.white;

                // The color rules mirror ShowUnlockedInfluence, with two differences. Merged
                // buildings respect differendColorForMBs case by case, and highlighting is also
                // applied to merged buildings.
                if (influences[i].isUnlocked)
                {
                    if (influences[i].points > 0)
                    {
                        switch (influences[i].type)
                        {
                            case InfluenceType.Biome:
                                textColor = positiveTextColorBiome;
                                highLigthColor = positiveTextColorBiome;
                                break;
                            case InfluenceType.Feature:
                                textColor = positiveTextColorFeature;
                                highLigthColor = positiveHighlightColorFeature;
                                break;
                            case InfluenceType.MergedBuilding:
                                if (differendColorForMBs)
                                {
                                    textColor = textColorMergedBuilding;
                                    highLigthColor = highlightColorMergedBuilding;
                                }
                                else
                                {
                                    textColor = positiveTextColorBuilding;
                                    highLigthColor = positiveHighlightColorBuilding;
                                }
                                break;
                            default:
                                textColor = positiveTextColorBuilding;
                                highLigthColor = positiveHighlightColorBuilding;
                                break;
                        }
                    }
                    else if (influences[i].points < 0)
                    {
                        switch (influences[i].type)
                        {
                            case InfluenceType.Biome:
                                textColor = negativeTextColorBiome;
                                highLigthColor = negativeTextColorBiome;
                                break;
                            case InfluenceType.Feature:
                                textColor = negativeTextColorFeature;
                                highLigthColor = negativeHighlightColorFeature;
                                break;
                            case InfluenceType.MergedBuilding:
                                if (differendColorForMBs)
                                {
                                    textColor = textColorMergedBuilding;
                                    highLigthColor = highlightColorMergedBuilding;
                                }
                                else
                                {
                                    textColor = negativeTextColorBuilding;
                                    highLigthColor = negativeHighlightColorBuilding;
                                }
                                break;
                            case InfluenceType.Building:
                            default:
                                textColor = negativeTextColorBuilding;
                                highLigthColor = negativeHighlightColorBuilding;
                                break;
                        }
                    }

                    if (influences[i].isHighlighted)
                    {
                        textColor = highLigthColor;
                    }
                }
                else
                {
                    // Locked entries skip the sign and highlight rules and always take
                    // lockedBuildingColor.
                    textColor = lockedBuildingColor;
                }

                // The text is resolved right away in the current language, not deferred to
                // TMPLocalization. A later language change does not update this string until the
                // method is called again.
                string locaInfluenceText = LocaDB.Get(influences[i].locaId, Settings.CurrentSettings.currentLanguage);

                if (!influences[i].isUnlocked)
                {
                    if (influences[i].type == InfluenceType.Building)
                    {
                        string deckText = LocaDB.Get(lockedDeckBuildingLocacId, Settings.CurrentSettings.currentLanguage);
                        string deckNameText = LocaDB.Get(influences[i].deckLocaId, Settings.CurrentSettings.currentLanguage);

                        // A locked building shows its deck name wrapped in the styleTagDeck style
                        // in place of its own name.
                        locaInfluenceText = $"<style=\"{styleTagDeck}\">{deckNameText}</style>";
                    }

                    if (influences[i].type == InfluenceType.MergedBuilding)
                    {
                        string deckText = LocaDB.Get(lockedDeckBuildingLocacId, Settings.CurrentSettings.currentLanguage);
                        string deckNameText = LocaDB.Get(mergedBuildingLocaId, Settings.CurrentSettings.currentLanguage);

                        // A locked merged building shows the merged-building name wrapped in the
                        // same deck style.
                        locaInfluenceText = $"<style=\"{styleTagDeck}\">{deckNameText}</style>";
                    }
                }

                if (showPoints)
                {
                    // For example, a name "Farm" with 2 points and isMarked set becomes "Farm
                    // (2)*". Unlike the locked single view, locked entries here still show their
                    // own points.
                    locaInfluenceText = $"{locaInfluenceText} ({influences[i].points.ToString()}){(influences[i].isMarked ? markSign : "")}";
                }

                if (tintText)
                {
                    // Color wraps the text and points, bold wraps the color, and nobr is
                    // outermost. Each entry therefore keeps its own color and weight, and never
                    // breaks across lines.
                    locaInfluenceText = $"<color={textColor.ToHex()}>{locaInfluenceText}</color>";
                }

                if ((influences[i].isHighlighted && useBoldForHighlights) || (influences[i].type == InfluenceType.MergedBuilding && useBoldForMergedBuildings))
                {
                    locaInfluenceText = $"<b>{locaInfluenceText}</b>";
                }

                locaInfluenceText = $"<nobr>{locaInfluenceText}</nobr>";

                // The delimiter goes before every entry except the first. For two entries A and B
                // the result is "<nobr>A</nobr>" followed by the colored ", " and then
                // "<nobr>B</nobr>", so line breaks can only fall at the separators.
                if (i > 0)
                {
                    text += $"<color={combineInfluencesDelimiterColor.ToHex()}>{combineInfluencesDelimiter}</color>";
                }

                text += locaInfluenceText;
            }

            influenceLoca.SetLoca(text);
        }

        /// <summary>
        /// This shows a summary such as "+4 locked" for entries beyond those displayed. It shows
        /// the locked icon per showIcon but does not reset other containers or rebuild layouts, so
        /// it is meant for an object not already showing another entry.
        /// </summary>
        public void ShowAdditionalInfluences(int count)
        {
            lockedContainer.gameObject.SetActive(showIcon);

            // The points tag comes first here, so the count precedes the locked text rather than
            // following it in parentheses.
            string text = $"+{LocaTagType.InfluencePointsText.ToStringTag()} {LocaTagType.InfluenceText.ToStringTag()}";

            LocaTagStyle[] locaParams =
            {
                new LocaTagStyle
                {
                    locaID = lockedLocaId,
                    locaTagType = LocaTagType.InfluenceText
                },
                new LocaTagStyle
                {
                    locaID = count.ToString(),
                    locaTagType = LocaTagType.InfluencePointsText
                }
            };

            influenceLoca.SetLoca(text, locaParams);
            influenceText.color = lockedAdditionalColor;
        }

        /// <summary>
        /// This switches the object to the legendary text line. lockedContainer is not hidden here,
        /// so a previous locked render stays visible.
        /// </summary>
        public void ShowLegendaryProperty(string locaID, LocaTag[] locaParams = null)
        {
            influenceBuildingContainer.gameObject.SetActive(false);
            influenceBiomeContainer.gameObject.SetActive(false);
            influenceFeatureContainer.gameObject.SetActive(false);
            textContainer.gameObject.SetActive(false);
            legendaryTextContainer.gameObject.SetActive(true);

            // Each element of the caller's array is replaced in place with a bold, tinted
            // LocaTagStyle. Passing the same array again re-wraps entries that are already styled,
            // and the caller sees the change. A null array is passed through untouched.
            if (locaParams != null && tintlegendaryTags)
            {
                for (int i = 0; i < locaParams.Length; i++)
                {
                    locaParams[i] = new LocaTagStyle
                    {
                        locaID = locaParams[i].locaID,
                        locaTagType = locaParams[i].locaTagType,
                        color = legendaryTagColor,
                        locaStyles = new List<LocaStyleType>
                        {
                            LocaStyleType.Bold
                        }
                    };
                }
            }

            // The legendary line uses its own localizer, so the influence text set by earlier
            // calls is left unchanged in the hidden text container.
            legendaryLoca.SetLoca(locaID, locaParams);

            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }
    }
}
