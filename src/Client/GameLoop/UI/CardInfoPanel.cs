/*
 * Fills a card tooltip panel for one of three kinds of card: a building, with an optional
 * legendary variant; an extra card; or a deck category. Each Show method exits early if the same
 * card is already shown. Otherwise it clears the old state through RemoveInfluences and records
 * the new card in the current* fields. It then writes the header through SetInfos and spawns
 * InfluenceIcon children into the layout containers. Every spawned icon goes into the icons list
 * so that the next RemoveInfluences can destroy it. The Hide methods compare the card they are
 * given with the current* fields, so a hide request for a card that is no longer shown leaves the
 * panel alone.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using MyBox;
using TMPro;

using TerraScape.Loca;
using TerraScape.Configs;
using TerraScape.Settings;
using TerraScape.Gameplay;
using TerraScape.Utilities;

using Helper = TerraScape.Utilities.Helper;

namespace TerraScape.UI {
    public class CardInfoPanel : Panel {
        /// <summary>
        /// Sprites for the range badge, looked up by range value: element i is used when the range
        /// is i. Ranges above the last index use the last sprite.
        /// </summary>
        [SerializeField]
        [Tooltip("Index MUST equal the range")]
        protected Sprite[] rangeIcons = new Sprite[0];
        [SerializeField]
        protected RectTransform cardNameLayout;
        /// <summary>
        /// FormerlySerializedAs keeps values that scenes and prefabs stored under the old field
        /// name.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("tooltipName")]
        protected TMPLocalization cardName;
        [SerializeField]
        protected Image cardIcon;
        [SerializeField]
        protected RectTransform basePointsContainer;
        [SerializeField]
        protected TMPLocalization basePointsText;
        [SerializeField]
        protected TMPLocalization rangeText;
        [SerializeField]
        protected Image rangeIcon;
        [SerializeField]
        protected RectTransform legendaryContainer;
        [SerializeField]
        protected RectTransform descriptionContainer;
        [SerializeField]
        protected TMPLocalization cardDescription;
        [SerializeField]
        protected RectTransform influenceContainer;
        /// <summary>
        /// Holds the single mixed influence list. It is used when sortByCategory is off, or when
        /// only biomes are split out.
        /// </summary>
        [SerializeField]
        protected RectTransform allInfluencesContainer;
        [SerializeField]
        protected RectTransform biomeInfluenceContainer;
        [SerializeField]
        protected RectTransform featureInfluenceContainer;
        [SerializeField]
        protected RectTransform buildingInfluenceContainer;
        [SerializeField]
        protected RectTransform mergedBuildingInfluenceContainer;
        [SerializeField]
        protected RectTransform deckInfluenceContainer;
        /// <summary>
        /// Receives the deck's building cards in ShowDeckBuildings. It stays hidden when the local
        /// player has not unlocked the deck.
        /// </summary>
        [SerializeField]
        protected RectTransform buildingCardContainer;
        [SerializeField]
        protected InfluenceIcon influenceIconPrefab;
        /// <summary>
        /// Passed to the Building influence getters and to GetMergedBuildingInfluences, which
        /// decide what this flag filters.
        /// </summary>
        [SerializeField]
        protected bool showOnlyUnlockedBuildings = true;
        [SerializeField]
        [ConditionalField(nameof(showOnlyUnlockedBuildings), true)]
        protected bool showLockedBuildings = true;
        /// <summary>
        /// When on, locked Building influences that carry a deck loca id are shown like unlocked
        /// ones. When off, they are only counted into the "additional influences" icon.
        /// </summary>
        [SerializeField]
        [ConditionalField(nameof(showOnlyUnlockedBuildings), true)]
        protected bool showLockedInfluenceDetails = false;
        /// <summary>
        /// After the usual sort, re-sorts with unlocked entries first. Because LINQ ordering is
        /// stable, the previous order is kept inside the unlocked group and inside the locked
        /// group.
        /// </summary>
        [SerializeField]
        [ConditionalField(nameof(showLockedInfluenceDetails))]
        protected bool showLockedInfluencesAtEnd = false;
        /// <summary>
        /// When on, most influences in a container collapse into one combined icon. DeckBuilding
        /// entries still get one icon each.
        /// </summary>
        [SerializeField]
        protected bool combineInfluences = true;
        /// <summary>
        /// Off: every influence, biomes included, goes into allInfluencesContainer. On: influences
        /// are split into category containers, or only biomes are split if sortOnlyByBiome is also
        /// on.
        /// </summary>
        [SerializeField]
        protected bool sortByCategory = false;
        [SerializeField]
        [ConditionalField(nameof(sortByCategory), false)]
        protected bool sortOnlyByBiome = false;

        /// <summary>
        /// Every InfluenceIcon this panel instantiates, in any container, legendary lines included.
        /// RemoveInfluences destroys and clears them all.
        /// </summary>
        protected List<InfluenceIcon> icons = new List<InfluenceIcon>();

        /// <summary>
        /// Identify the card on display; None means that kind is not shown. The Show methods set
        /// one kind and reset the others, so the early-return checks and the Hide methods can tell
        /// what is visible.
        /// </summary>
        protected BuildingType currentBuildingType;
        protected LegendaryBuildingType currentLegendaryBuildingType;
        protected DeckType currentDeckType;
        protected ExtraCardType currentExtraCardType;

        public override void Start() {
            base.Start();
        }

        /// <summary>
        /// A None type or an unknown building hides the panel. Influences are then gathered per
        /// category for the given legendary variant and laid out according to the sorting flags.
        /// </summary>
        public virtual void ShowBuildingInfo(BuildingType type, LegendaryBuildingType legendaryBuildingType) {
            if (type == BuildingType.None) {
                HideInfo();
                return;
            }
            // Skipping here avoids destroying and respawning identical icons when the same
            // building and variant are hovered again.
            if (type == currentBuildingType && currentLegendaryBuildingType == legendaryBuildingType) { return; }

            Building building = Configurations._configs.buildings.GetBuildingByType(type);
            if (building == null) {
                HideInfo();
                return;
            }
            // RemoveInfluences resets all current* fields to None. The new values must therefore
            // be assigned after it, or they would be wiped at once.
            SetContentActive(false);
            RemoveInfluences();

            currentBuildingType = type;
            currentExtraCardType = ExtraCardType.None;
            currentDeckType = DeckType.None;
            currentLegendaryBuildingType = legendaryBuildingType;
            // Range comes from the legendary variant, so a legendary building can show a different
            // badge than its base building.
            SetInfos(building.BuildingLoca, building.Image, building.BasePoints, building.GetRange(currentLegendaryBuildingType));
            ActivateContent(true);

            // Passing null hides the legendary container. RemoveInfluences does not hide that
            // container, so this branch is what hides it for normal buildings.
            if (legendaryBuildingType != LegendaryBuildingType.None) {
                ShowLegendaryDescription(building, legendaryBuildingType);
            } else {
                ShowLegendaryDescription(null);
            }

            ShowDescription(building.BuildingDescription);

            List<InfluenceInfo> biomeInfluences = building.GetBiomeInfluences(currentLegendaryBuildingType);
            List<InfluenceInfo> featureInfluences = building.GetFeatureInfluences(currentLegendaryBuildingType);
            List<InfluenceInfo> buildingInfluences = building.GetBuildingInfluences(currentLegendaryBuildingType, showOnlyUnlockedBuildings);
            List<InfluenceInfo> mergedBuildingInfluences = building.GetMergedBuildingInfluences(currentLegendaryBuildingType, showOnlyUnlockedBuildings);

            // Chained OrderByDescending calls re-sort the whole list with a stable sort. The last
            // key becomes the primary one and earlier keys only break ties. For example, points 3
            // unhighlighted, 3 highlighted and 5 end up as 5, then 3 highlighted, then 3
            // unhighlighted.
            if (sortByCategory) {
                if (sortOnlyByBiome) {
                    // Biomes are sorted by points, highlighted first on ties. Features are sorted
                    // only by highlight. Building lists are sorted by highlight with unlocked as
                    // tie-break; here the highlight sort is the last applied, so it is the primary
                    // key.
                    biomeInfluences = biomeInfluences.OrderByDescending(x => x.isHighlighted).OrderByDescending(x => x.points).ToList();
                    featureInfluences = featureInfluences.OrderByDescending(x => x.isHighlighted).ToList();
                    buildingInfluences = buildingInfluences.OrderByDescending(x => x.isUnlocked).OrderByDescending(x => x.isHighlighted).ToList();
                    mergedBuildingInfluences = mergedBuildingInfluences.OrderByDescending(x => x.isUnlocked).OrderByDescending(x => x.isHighlighted).ToList();

                    // Non-biome influences are merged in the order merged, feature, building. They
                    // are then re-sorted by points, so that merge order only decides ties.
                    List<InfluenceInfo> allInfluences = new List<InfluenceInfo>();
                    allInfluences.AddRange(mergedBuildingInfluences);
                    allInfluences.AddRange(featureInfluences);
                    allInfluences.AddRange(buildingInfluences);
                    allInfluences = allInfluences.OrderByDescending(x => x.points).ToList();
                    if(showLockedInfluencesAtEnd) {
                        allInfluences = allInfluences.OrderByDescending(x => x.isUnlocked).ToList();
                    }

                    ShowInfluences(allInfluences, allInfluencesContainer);
                    ShowInfluences(biomeInfluences, biomeInfluenceContainer);
                    // Repeats the visibility ShowInfluences already set for this container, from
                    // the same list count.
                    biomeInfluenceContainer.gameObject.SetActive(biomeInfluences.Count > 0);
                    featureInfluenceContainer.gameObject.SetActive(false);
                    buildingInfluenceContainer.gameObject.SetActive(false);
                    mergedBuildingInfluenceContainer.gameObject.SetActive(false);
                    deckInfluenceContainer.gameObject.SetActive(false);
                } else {
                    // Each category keeps its own container and is ordered by points, highlight
                    // and unlock state. With the locked-at-end flag, the two building lists are
                    // re-sorted with unlocked first.
                    biomeInfluences = biomeInfluences.OrderByDescending(x => x.isHighlighted).OrderByDescending(x => x.points).ToList();
                    featureInfluences = featureInfluences.OrderByDescending(x => x.isHighlighted).OrderByDescending(x => x.points).ToList();
                    buildingInfluences = buildingInfluences.OrderByDescending(x => x.isUnlocked).OrderByDescending(x => x.isHighlighted).OrderByDescending(x => x.points).ToList();
                    mergedBuildingInfluences = mergedBuildingInfluences.OrderByDescending(x => x.isUnlocked).OrderByDescending(x => x.isHighlighted).OrderByDescending(x => x.points).ToList();
                    if(showLockedInfluencesAtEnd) {
                        buildingInfluences = buildingInfluences.OrderByDescending(x => x.isUnlocked).ToList();
                        mergedBuildingInfluences = mergedBuildingInfluences.OrderByDescending(x => x.isUnlocked).ToList();
                    }
                    
                    ShowInfluences(biomeInfluences, biomeInfluenceContainer);
                    ShowInfluences(featureInfluences, featureInfluenceContainer);
                    ShowInfluences(buildingInfluences, buildingInfluenceContainer);
                    ShowInfluences(mergedBuildingInfluences, mergedBuildingInfluenceContainer);
                    // deckInfluenceContainer is not toggled here. RemoveInfluences already hid it
                    // before this method filled anything.
                    allInfluencesContainer.gameObject.SetActive(false);
                }
            } else {
                // Biomes are not pre-sorted in this branch. All four lists are joined in the order
                // merged, feature, building, biome and sorted by points, so equal points keep that
                // category order.
                List<InfluenceInfo> allInfluences = new List<InfluenceInfo>();
                featureInfluences = featureInfluences.OrderByDescending(x => x.isHighlighted).ToList();
                buildingInfluences = buildingInfluences.OrderByDescending(x => x.isUnlocked).OrderByDescending(x => x.isHighlighted).ToList();
                mergedBuildingInfluences = mergedBuildingInfluences.OrderByDescending(x => x.isUnlocked).OrderByDescending(x => x.isHighlighted).ToList();

                allInfluences.AddRange(mergedBuildingInfluences);
                allInfluences.AddRange(featureInfluences);
                allInfluences.AddRange(buildingInfluences);
                allInfluences.AddRange(biomeInfluences);
                
                allInfluences = allInfluences.OrderByDescending(x => x.points).ToList();
                if(showLockedInfluencesAtEnd) {
                    allInfluences = allInfluences.OrderByDescending(x => x.isUnlocked).ToList();
                }

                ShowInfluences(allInfluences, allInfluencesContainer);
                biomeInfluenceContainer.gameObject.SetActive(false);
                featureInfluenceContainer.gameObject.SetActive(false);
                buildingInfluenceContainer.gameObject.SetActive(false);
                mergedBuildingInfluenceContainer.gameObject.SetActive(false);
                deckInfluenceContainer.gameObject.SetActive(false);
            }

            // Rebuilds once with the new icons. The content is then hidden again and made visible
            // only by the callback given to RebuildLayoutAtEndOfFrame.
            RebuildLayout();

            SetContentActive(false);
            RebuildLayoutAtEndOfFrame(() => {
                ActivateContent(true);
            });
        }

        /// <summary>
        /// Extra cards have no range and no influences. The range badge shows 0, and the influence
        /// containers stay as RemoveInfluences left them, hidden.
        /// </summary>
        public virtual void ShowExtraCardInfo(ExtraCardType type) {
            if (type == ExtraCardType.None) {
                HideInfo();
                return;
            }
            // Only the extra card type is compared. If a building or deck is currently shown, that
            // type is None, so a different card kind always redraws.
            if(type == currentExtraCardType) { return; }

            ExtraCard extra = Configurations._configs.extraCards.GetExtraByType(type);
            if (extra == null) {
                HideInfo();
                return;
            }
            SetContentActive(false);
            RemoveInfluences();

            currentExtraCardType = type;
            currentBuildingType = BuildingType.None;
            currentLegendaryBuildingType = LegendaryBuildingType.None;
            currentDeckType = DeckType.None;
            var loca = extra.CardLoca;
            // SetInfos already calls ActivateContent(true). The extra ActivateContent call in
            // ShowBuildingInfo is not needed here.
            SetInfos(loca, extra.NoticeImage, extra.Points, 0);

            ShowLegendaryDescription(null);
            ShowDescription(extra.CardTooltip);

            RebuildLayout();

            SetContentActive(false);
            RebuildLayoutAtEndOfFrame(() => {
                ActivateContent(true);
            });
        }

        /// <summary>
        /// Shows a deck header with no points and no range. The body is either the deck's biome and
        /// feature synergies or its building cards for the player's current deck level. No
        /// description is set, so the description container stays hidden from RemoveInfluences.
        /// </summary>
        public virtual void ShowDeckCategoryInfo(DeckType type, bool showInfluencesInsteadOfBuildings = false) {
            if (type == DeckType.None) {
                HideInfo();
                return;
            }
            if(type == currentDeckType) { return; }

            Deck deck = Configurations._configs.decks.GetDeckByType(type);
            if (deck == null) {
                HideInfo();
                return;
            }

            SetContentActive(false);
            RemoveInfluences();

            currentDeckType = type;
            currentBuildingType = BuildingType.None;
            currentLegendaryBuildingType = LegendaryBuildingType.None;
            currentExtraCardType = ExtraCardType.None;

            ShowLegendaryDescription(null);

            // Base points 0 hides the points container; range 0 selects the first range icon.
            SetInfos(deck.DeckLoca, deck.Image, 0, 0);

            if(showInfluencesInsteadOfBuildings) {
                ShowDeckInfluences(deck);
            } else {
                ShowDeckBuildings(deck);
            }

            RebuildLayout();

            SetContentActive(false);
            RebuildLayoutAtEndOfFrame(() => {
                ActivateContent(true);
            });
        }

        /// <summary>
        /// A null or empty loca id hides the description block instead of showing an empty text.
        /// </summary>
        protected void ShowDescription(string locaId, LocaTag[] locaParams = null) {
            if (!string.IsNullOrEmpty(locaId)) {
                cardDescription.SetLoca(locaId, locaParams);
                descriptionContainer.gameObject.SetActive(true);
            } else {
                descriptionContainer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Builds the legendary lines as InfluenceIcons in legendaryContainer. A custom description
        /// replaces all other lines. Otherwise one line is added for each difference from the base
        /// building: range change, range reward, or extra biome, feature or building tables. index
        /// counts the lines added.
        /// </summary>
        protected void ShowLegendaryDescription(Building building, LegendaryBuildingType legendaryBuildingType = LegendaryBuildingType.None) {
            if (building != null && legendaryBuildingType != LegendaryBuildingType.None) {
                LegendaryBuilding legendaryBuilding = building.GetLegendaryBuildingByType(legendaryBuildingType);
                // A non-empty custom description wins: it becomes the only line and the method
                // returns before any derived line is built.
                if(!string.IsNullOrEmpty(legendaryBuilding.DescriptionLocaString)) {
                    InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, legendaryContainer);
                    influenceIcon.ShowLegendaryProperty(legendaryBuilding.DescriptionLocaString);
                    icons.Add(influenceIcon);
                    legendaryContainer.gameObject.SetActive(true);
                    return;
                }

                int index = 0;
                // A negative legendary range such as -1 skips the range line. Any other value that
                // differs from the base range gives a signed diff. For example, base 2 and
                // legendary 3 give diff +1, which picks the increase text with parameter "1".
                if (legendaryBuilding.Range > -1 && legendaryBuilding.Range != building.Range) {
                    string locastring = null;
                    int diff = legendaryBuilding.Range - building.Range;
                    if (diff > 0) {
                        locastring = Configurations._configs.rangeRewardAndLegendaryLocas.LegendaryRangeIncrease + " ";
                    } else if (diff < 0) {
                        locastring = Configurations._configs.rangeRewardAndLegendaryLocas.LegendaryRangeDecrease + " ";
                    }
                    
                    // The parameter is the absolute diff, so a drop from 4 to 2 shows "2", and the
                    // decrease text carries the direction.
                    LocaTagStyle[] locaParams = new LocaTagStyle[] { new LocaTagStyle() { locaID = Mathf.Abs(diff).ToString(), locaTagType = LocaTagType.Range } };
                    
                    InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, legendaryContainer);
                    influenceIcon.ShowLegendaryProperty(locastring, locaParams);
                    icons.Add(influenceIcon);
                    ++index;
                }

                // A reward range of 0 or less means no range reward. Otherwise a feature line and
                // a biome line are each added only when the config returns a text for them.
                if (legendaryBuilding.RangeReward.range > 0) {
                    string locaString = Configurations._configs.rangeRewardAndLegendaryLocas.GetFeatureRewardLoca(legendaryBuilding.RangeReward);
                    // The feature text is checked only for null, while the biome text below is
                    // also skipped when empty.
                    if(locaString != null) {
                        LocaTagStyle[] locaParams = new LocaTagStyle[] { new LocaTagStyle() { locaID = Helper.ToLocaId(legendaryBuilding.RangeReward.feature), locaTagType = LocaTagType.Icon },
                                                                         new LocaTagStyle() { locaID = legendaryBuilding.RangeReward.range.ToString(), locaTagType = LocaTagType.Range } };

                        InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, legendaryContainer);
                        influenceIcon.ShowLegendaryProperty(locaString, locaParams);
                        icons.Add(influenceIcon);
                        ++index;
                    }
                    
                    locaString = Configurations._configs.rangeRewardAndLegendaryLocas.GetBiomeRewardLoca(legendaryBuilding.RangeReward);
                    if (!string.IsNullOrEmpty(locaString)) {
                        LocaTagStyle[] locaParams = new LocaTagStyle[] { new LocaTagStyle() { locaID = Helper.ToLocaId(legendaryBuilding.RangeReward.biome), locaTagType = LocaTagType.Biome },
                                                                         new LocaTagStyle() { locaID = legendaryBuilding.RangeReward.range.ToString(), locaTagType = LocaTagType.Range } };

                        InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, legendaryContainer);
                        influenceIcon.ShowLegendaryProperty(locaString, locaParams);
                        icons.Add(influenceIcon);
                        ++index;
                    }
                }

                // These three lines only say that extra influences exist. They are generic texts
                // with no parameters; the influences themselves appear in the influence lists of
                // ShowBuildingInfo.
                if (legendaryBuilding.biomeInfluenceTable.Count > 0) {
                    InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, legendaryContainer);
                    influenceIcon.ShowLegendaryProperty(Configurations._configs.rangeRewardAndLegendaryLocas.LegendaryOtherBiomeInfluences);
                    icons.Add(influenceIcon);
                    ++index;
                }

                if (legendaryBuilding.featureInfluenceTable.Count > 0) {
                    InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, legendaryContainer);
                    influenceIcon.ShowLegendaryProperty(Configurations._configs.rangeRewardAndLegendaryLocas.LegendaryOtherFeatureInfluences);
                    icons.Add(influenceIcon);
                    ++index;
                }

                if (legendaryBuilding.buildingInfluenceTable.Count > 0 || legendaryBuilding.mergedBuildingInfluenceTable.Count > 0) {
                    InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, legendaryContainer);
                    influenceIcon.ShowLegendaryProperty(Configurations._configs.rangeRewardAndLegendaryLocas.LegendaryOtherBuildingInfluences);
                    icons.Add(influenceIcon);
                    ++index;
                }

                // Stays hidden when the variant differs in none of the checked ways.
                legendaryContainer.gameObject.SetActive(index > 0);
            } else {
                legendaryContainer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Turns a list of influences into icons inside container. Influences are combined, shown
        /// one by one, counted as hidden, or dropped, depending on lock state, type and the panel
        /// flags. For example, with combineInfluences on, 2 unlocked biomes plus 1 locked Building
        /// without details give one combined icon of 2 and one "additional" icon showing 1.
        /// </summary>
        protected void ShowInfluences(List<InfluenceInfo> influences, RectTransform container) {
            int index = 0;
            int notAdded = 0;
            List<InfluenceInfo> combinedInfluences = new List<InfluenceInfo>();
            foreach (InfluenceInfo influence in influences) {
                if (influence.isUnlocked) {
                    // DeckBuilding entries are never merged; each unlocked one always gets its own
                    // icon.
                    if(combineInfluences && influence.type != InfluenceType.DeckBuilding) {
                        combinedInfluences.Add(influence);
                    } else {
                        InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, container);
                        influenceIcon.ShowInfluence(influence);
                        icons.Add(influenceIcon);
                        index++;
                    }
                    continue;
                }

                // Only locked Building and MergedBuilding entries are considered. Locked entries
                // of any other type are skipped and add no icon and no count.
                if (influence.type == InfluenceType.Building) {
                    if (showLockedInfluenceDetails && influence.deckLocaId != null) {
                        if(combineInfluences) {
                            combinedInfluences.Add(influence);
                        } else {
                            InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, container);
                            influenceIcon.ShowInfluence(influence);
                            icons.Add(influenceIcon);
                            index++;
                        }
                    } else {
                        notAdded++;
                    }
                } else if (influence.type == InfluenceType.MergedBuilding) {
                    // Locked merged-building influences are always shown, with no detail or
                    // deck-id check, unlike locked Building ones.
                    if(combineInfluences) { combinedInfluences.Add(influence); continue; }

                    InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, container);
                    influenceIcon.ShowInfluence(influence);
                    icons.Add(influenceIcon);
                    index++;
                }
            }

            // With combining on, one combined icon is created even when combinedInfluences is
            // empty.
            if (combineInfluences) {
                InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, container);
                influenceIcon.ShowCombinedInfluences(combinedInfluences);
                icons.Add(influenceIcon);
            }

            if (notAdded > 0) {
                InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, container);
                influenceIcon.ShowAdditionalInfluences(notAdded);
                icons.Add(influenceIcon);
            }

            // Visibility follows the input count, not the number of icons made. A list made only
            // of dropped locked entries still shows the container.
            container.gameObject.SetActive(influences.Count > 0);
        }

        /// <summary>
        /// Shows nothing, and leaves buildingCardContainer hidden, unless the local player has
        /// unlocked this deck.
        /// </summary>
        protected void ShowDeckBuildings(Deck deck) {
            if (Game.currentGame.localPlayer.GetUnlockedDecks().Contains(deck.DeckType)) {
                int level = Game.currentGame.localPlayer.GetCurrentDeckLevel(deck.DeckType);
                // Which buildings are listed depends on the player's current deck level and on the
                // loaded game-speed points multiplier.
                List<DeckBuilding> buildings = deck.GetUnlockedMainDeckWeightedBuildings(level, GameData.loadedData.gameSpeedPointsMultiplier);
                List<InfluenceInfo> influences = new List<InfluenceInfo>();
                foreach (DeckBuilding deckBuilding in buildings) {
                    Building building = Configurations._configs.buildings.GetBuildingByType(deckBuilding.buildingType);
                    InfluenceInfo influence = new InfluenceInfo(InfluenceType.DeckBuilding, building.BuildingLoca, building.TooltipLoca, building.Image, 0, false, false, true);
                    influences.Add(influence);
                }
                ShowInfluences(influences, buildingCardContainer);
            }
        }

        /// <summary>
        /// Lists biome synergies first, then feature synergies. Each one gets an individual icon in
        /// deckInfluenceContainer with no combining, so combineInfluences and the lock rules of
        /// ShowInfluences do not apply.
        /// </summary>
        protected void ShowDeckInfluences(Deck deck) {
            List<InfluenceInfo> influences = new List<InfluenceInfo>();
            foreach (HexCellBiome biome in deck.DeckBiomeSynergies) {
                MapBiome mapBiome = Configurations._configs.mapBiomes.GetBiomeByType(biome);
                influences.Add(new InfluenceInfo(InfluenceType.Biome, Helper.ToLocaId(mapBiome.BiomeType), Helper.ToTooltipLocaId(mapBiome.BiomeType), mapBiome.Image, 0, false, false, true));
            }

            foreach (HexCellFeature feature in deck.DeckFeaturesSynergies) {
                MapFeature mapFeature = Configurations._configs.mapFeatures.GetMapFeatureByType(feature);
                influences.Add(new InfluenceInfo(InfluenceType.Feature, Helper.ToLocaId(mapFeature.FeatureType), Helper.ToTooltipLocaId(mapFeature.FeatureType), mapFeature.Image, 0, false, false, true));
            }

            for(int i = 0; i < influences.Count; i++) {
                InfluenceIcon influenceIcon = Instantiate(influenceIconPrefab, deckInfluenceContainer);
                influenceIcon.ShowInfluence(influences[i], true, false, false, true, false, false, true);
                icons.Add(influenceIcon);
            }

            deckInfluenceContainer.gameObject.SetActive(influences.Count > 0);
        }

        /// <summary>
        /// Writes the shared header: name, icon, range text, range badge and base points. It then
        /// activates the content.
        /// </summary>
        protected void SetInfos(string name, Sprite icon, int basePoints, int range) {
            // The name is resolved through LocaDB in the current language before it is passed on,
            // instead of passing the raw loca id.
            cardName.SetLoca(LocaDB.Get(name, CurrentSettings.currentLanguage));
            cardIcon.sprite = icon;
            rangeText.SetLoca(range.ToString());
            // Clamps to the last icon: range 5 with 4 icons selects index 3. With no icons the
            // index becomes -1, and a negative range matches no index either. In both cases the
            // previous sprite stays.
            range = Mathf.Min(range, rangeIcons.Length - 1);
            for(int i = 0; i < rangeIcons.Length; i++) {
                if(i == range) {
                    rangeIcon.sprite = rangeIcons[i];
                }
            }
            // The points text is always written, but it is shown only for positive points. Cards
            // with 0 or negative points hide the block.
            basePointsText.SetLoca("+" + basePoints.ToString());
            basePointsContainer.gameObject.SetActive(basePoints > 0);

            ActivateContent(true);
        }

        /// <summary>
        /// Hides only if the given building and variant are the ones shown, or no building is
        /// shown, and no extra card or deck is shown. A late hide for a building the pointer has
        /// left therefore cannot close a deck or another card shown since.
        /// </summary>
        public void HideBuildingInfo(BuildingType type, LegendaryBuildingType legendaryBuildingType) {
            if ((currentBuildingType == BuildingType.None || (currentBuildingType == type && currentLegendaryBuildingType == legendaryBuildingType))
                    && currentExtraCardType == ExtraCardType.None && currentDeckType == DeckType.None) {
                HideInfo();
            }
        }

        /// <summary>
        /// Same rule as HideBuildingInfo, applied to extra cards. It does nothing while a building
        /// or deck is displayed.
        /// </summary>
        public void HideExtraCardInfo(ExtraCardType type) {
            if ((currentExtraCardType == ExtraCardType.None || (currentExtraCardType == type))
                    && currentBuildingType == BuildingType.None && currentDeckType == DeckType.None) {
                HideInfo();
            }
        }

        /// <summary>
        /// Same rule again for decks. A hide for a deck other than the shown one is ignored.
        /// </summary>
        public void HideDeckInfo(DeckType type) {
            if ((currentDeckType == DeckType.None || (currentDeckType == type))
                    && currentBuildingType == BuildingType.None && currentExtraCardType == ExtraCardType.None) {
                HideInfo();
            }
        }

        /// <summary>
        /// The cleanup is handed to ActivateContent as a callback instead of being run here, so
        /// icons are removed when the base panel calls it.
        /// </summary>
        public virtual void HideInfo() {
            ActivateContent(false, RemoveInfluences);
        }

        /// <summary>
        /// Resets the shown-card state, destroys all spawned icons and hides every influence and
        /// description container. Clearing the current* fields lets the next Show call pass its
        /// same-card check.
        /// </summary>
        public void RemoveInfluences() {
            currentBuildingType = BuildingType.None;
            currentLegendaryBuildingType = LegendaryBuildingType.None;
            currentDeckType = DeckType.None;
            currentExtraCardType = ExtraCardType.None;

            // Destroying through the icons list also removes legendary lines. Their container's
            // visibility is left to ShowLegendaryDescription.
            foreach (InfluenceIcon icon in icons) {
                Destroy(icon.gameObject);
            }
            icons.Clear();

            // Hiding every container here means each Show method only has to turn on the blocks it
            // fills.
            descriptionContainer.gameObject.SetActive(false);
            allInfluencesContainer.gameObject.SetActive(false);
            biomeInfluenceContainer.gameObject.SetActive(false);
            featureInfluenceContainer.gameObject.SetActive(false);
            buildingInfluenceContainer.gameObject.SetActive(false);
            mergedBuildingInfluenceContainer.gameObject.SetActive(false);
            buildingCardContainer.gameObject.SetActive(false);
            deckInfluenceContainer.gameObject.SetActive(false);

            RebuildLayout();
        }
    }
}
