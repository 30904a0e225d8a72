/*
 * Shows every configured merged building as a glossary entry and fills a detail view with its
 * name, icon, formation (a centre plus six outer slots) and rewards. An entry counts as discovered
 * once its glossary unlock objective is completed in MetaProgression; undiscovered entries show
 * locked text or icons and hide their rewards. Initialize builds the list and hooks LateInit,
 * which subscribes to building unlocks, and VeryLateInit subscribes to objective completion. A
 * building unlock marks each merged building that contains it with an indicator, and fully
 * unlocked but undiscovered ones also raise a tab hint. Viewing such an entry while the glossary
 * is open clears both.
 */
using System;
using System.Collections.Generic;
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Objectives;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.UI
{
    /// This Panel just creates buttons based on the attached prefab asset
    public class GlossaryMergedBuildingsPanel : TabPanel
    {
        [SerializeField] public string headingLocaId = "ui_merged_building_reward_points";
        /// <summary>
        /// Shown as the name, or used as the entry loca, while a merged building is undiscovered.
        /// </summary>
        [SerializeField] public string lockedLocaId = "ui_locked_merged_building";

        [SerializeField] public Sprite lockedMergedBuildigIcon;
        [SerializeField] private TMPLocalization buildingNameLoca;
        [SerializeField] private Image mergedBuildingIcon;
        [SerializeField] private BuildingIcon centerBuildingIcon;
        /// <summary>
        /// Indexed the same way as Formation.outerElements; SetFormationIcons writes indices 0 to
        /// 5, so the array needs six entries.
        /// </summary>
        [SerializeField] private BuildingIcon[] outerBuildingIcons = new BuildingIcon[6];

        [Header("Rewards")]
        [SerializeField] private GameObject rewardRootObject;
        [SerializeField] private GameObject rewardUnrevealedContainer;
        
        [SerializeField] private RectTransform rewardPointsContainer;
        [SerializeField] private TMPLocalization rewardPointsLoca;
        /// <summary>
        /// Filled with one tag that carries the point count as text.
        /// </summary>
        [SerializeField] private string pointsRewardLocaId = "";
        
        [SerializeField] private RectTransform rewardCardContainer;
        [SerializeField] private ExtraCardButton rewardExtraCardPrefab;
        [SerializeField] private BuildingCardButton rewardBuildingCardPrefab;
        [FormerlySerializedAs("rewardSpawnPrefab")] [SerializeField] private MergedBuildingSpawnReward rewardSpawnFeaturePrefab;
        [SerializeField] private MergedBuildingSpawnReward rewardGenerateBiomePrefab;
        /// <summary>
        /// The spawn-reward cards currently shown; SetRewards destroys them before building new
        /// ones.
        /// </summary>
        private MergedBuildingSpawnReward currentFeatureReward;
        private MergedBuildingSpawnReward currentBiomeReward;

        [Header("General Items")]
        [SerializeField] private RectTransform mergedBuildingListContainer;
        [SerializeField] private GlossaryScrollEntry mergedBuildingButtonPrefab;
        [SerializeField] private bool createSeparators;
        [SerializeField] private GameObject listSeperatorPrefab;
        
        [Header("Settings")] 
        [SerializeField] private bool showOnlyIfDiscovered = true;
        /// <summary>
        /// When true, LateInit listens for building unlocks, and formation icons of unlocked
        /// buildings are revealed before the merged building is discovered.
        /// </summary>
        [SerializeField] private bool showFormationBuildingAlreadyWhenUnlocked = true;
        /// <summary>
        /// When true, a building that has been placed counts as unlocked in BuildingIsUnlocked.
        /// </summary>
        [SerializeField] private bool showPlacedBuildingsToo = true;
        [SerializeField] private bool showEntryIcons = true;
        [SerializeField] private bool showEntryLoca = false;

        /// <summary>
        /// Cache of building types already known to be unlocked or placed; this class only adds to
        /// it.
        /// </summary>
        private List<BuildingType> unlockedBuildings = new List<BuildingType>();

        private List<ExtraCardButton> currentExtraCards = new List<ExtraCardButton>();
        private List<BuildingCardButton> currentDeckBuildings = new List<BuildingCardButton>();
        /// <summary>
        /// Entry buttons in list order; GetMergedBuildingButton finds them by the GameObject name
        /// given at creation.
        /// </summary>
        private List<GlossaryScrollEntry> locaTextButtons = new List<GlossaryScrollEntry>();
        /// <summary>
        /// Merged buildings whose entry shows a new-unlock indicator that has not yet been viewed.
        /// </summary>
        private List<MergedBuildingType> mergedBuildingsWithNewUnlocks = new List<MergedBuildingType>();
        /// <summary>
        /// Undiscovered merged buildings whose formation buildings are all unlocked; the tab hint
        /// stays on while this is non-empty.
        /// </summary>
        private List<MergedBuildingType> fullyUnlockedUndiscoveredMergedBuildings = new List<MergedBuildingType>();
        
        [SerializeField] private GameObject tabUnlockEffect;
        [SerializeField] private GameObject tabUnlockHint;

        /// <summary>
        /// The merged building shown last, so OnActivate can show it again; it stays null until
        /// something is shown.
        /// </summary>
        private MergedBuilding lastMergedBuilding;
        
        private void Awake() 
        {
            // When Awake runs, no buttons exist yet, so SetEntryState returns early for every
            // entry, and lastMergedBuilding is null, so ShowMergedBuilding returns at once.
            OnActivate();
        }

        public override void Start()
        {
            base.Start();
            // Each time the tab is activated, entry states are refreshed and the last shown merged
            // building is displayed again.
            onActivated += OnActivate;
        }

        protected override void OnDestroy()
        {
            // Removing a handler that was never added is a no-op for C# events, so this is fine
            // even if LateInit never subscribed.
            Game.currentGame.onLateStartLocalGame -= LateInit;
            Game.currentGame.onLocalPlayerInitialized -= CreateMergedBuildingsList;
            Game.currentGame.onBuildingUnlockedUpdateGlossary -= OnBuildingUnlocked;
            
            base.OnDestroy();
        }

        private void OnActivate()
        {
            UpdateMergedBuildingButtons();
            ShowMergedBuilding(lastMergedBuilding);
        }

        public void Initialize()
        {
            // Removing the handler before adding it keeps repeated Initialize calls from
            // registering LateInit twice.
            Game.currentGame.onLateStartLocalGame -= LateInit;
            Game.currentGame.onLateStartLocalGame += LateInit;
            CreateMergedBuildingsList();
        }

        private void LateInit()
        {
            if (showFormationBuildingAlreadyWhenUnlocked)
            {
                Game.currentGame.onBuildingUnlockedUpdateGlossary += OnBuildingUnlocked;
            }
        }

        public void VeryLateInit()
        {
            if (showOnlyIfDiscovered)
            {
                var allMergedBuildings = Configurations._configs.mergedBuildings.GetAllMergedBuildings();
                for (int i = 0; i < allMergedBuildings.Count; i++)
                {
                    // Only objectives that exist and are still incomplete get a handler; merged
                    // buildings that are already discovered need no event.
                    var glossaryUnlockObjective = GlobalObjectiveManager.GetObjective(allMergedBuildings[i].GlossaryUnlockID, ObjectiveType.Unlock);
                    // Copied into a local so each lambda captures its own merged building;
                    // capturing the shared loop index would make every handler read the final
                    // index.
                    MergedBuilding capturedMergedBuilding = allMergedBuildings[i];
                    if (glossaryUnlockObjective != null && glossaryUnlockObjective.IsCompleted == false)
                    {
                        glossaryUnlockObjective.onComplete += () => OnMergedBuildingUnlocked(capturedMergedBuilding);
                    }
                }
            }
        }

        public void CreateMergedBuildingsList()
        {
            List<MergedBuilding> mergedBuildings = Configurations._configs.mergedBuildings.GetAllMergedBuildings();

            if (mergedBuildings.Count > 0)
            {
                UnityEngine.UI.Selectable[] locaTextButtonControl = new UnityEngine.UI.Selectable[mergedBuildings.Count];
                TabBar tabBar = mergedBuildingListContainer.GetComponent<TabBar>();
                
                for (int i = 0; i < mergedBuildings.Count; i++)
                {
                    MergedBuildingType usedMergedBuildingType = mergedBuildings[i].MergedBuildingType;

                    GlossaryScrollEntry newButton = Instantiate(mergedBuildingButtonPrefab, mergedBuildingListContainer);
                    locaTextButtons.Add(newButton);
                    locaTextButtonControl[i] = newButton.GetComponent<UnityEngine.UI.Selectable>();
                    // The name is the lookup key for GetMergedBuildingButton, so it must be set
                    // before SetEntryState on the next line, which finds the button by it.
                    newButton.name = "MergedBuildingButton_" + mergedBuildings[i].MergedBuildingType.ToString();
                    // The highlight argument is whether every formation building is already
                    // unlocked.
                    SetEntryState(mergedBuildings[i], MergedBuildingIsDiscovered(mergedBuildings[i]), AllBuildingsAreUnlocked(mergedBuildings[i]));
                    // Captures the per-iteration local type, so each button opens its own merged
                    // building.
                    newButton.onClick += () => ShowMergedBuilding(usedMergedBuildingType);

                    if (tabBar != null)
                    {
                        TabButton tabButton = newButton.GetComponent<TabButton>();
                        if (tabButton != null)
                        {
                            tabBar.AddTabButton(tabButton);
                            if (i == 0)
                            {
                                tabButton.SelectAndShow(true, false);
                            }
                        }
                    }
                    
                    if (createSeparators == true && i < mergedBuildings.Count - 1)
                    {
                        Instantiate(listSeperatorPrefab, mergedBuildingListContainer);
                    }
                }
                GenerateExplicitEntryNavigation(locaTextButtonControl);
                // Shows the first entry in the detail view and sets lastMergedBuilding.
                ShowMergedBuilding(mergedBuildings[0]);
            }
        }

        private void UpdateMergedBuildingButtons()
        {
            List<MergedBuilding> mergedBuildings = Configurations._configs.mergedBuildings.GetAllMergedBuildings();
            if (mergedBuildings.Count > 0)
            {
                for (int i = 0; i < mergedBuildings.Count; i++)
                {
                    // Recomputes discovery and full-unlock state for each entry; before the list
                    // is built, each call returns early because no button is found.
                    SetEntryState(mergedBuildings[i], MergedBuildingIsDiscovered(mergedBuildings[i]), AllBuildingsAreUnlocked(mergedBuildings[i]));
                }
            }
        }

        public void ShowMergedBuilding(MergedBuildingType mergedBuildingType, bool showAllInfos = false)
        {
            MergedBuilding mergedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType(mergedBuildingType);
            ShowMergedBuilding(mergedBuilding, showAllInfos);
        }
        
        public void ShowMergedBuilding(MergedBuilding mergedBuilding, bool showAllInfos = false)
        {
            // Stored before the null check, so passing null also clears the remembered entry.
            lastMergedBuilding = mergedBuilding;
            if (mergedBuilding == null)
            {
                return;
            }
            
            // Discovery always forces the full view, while a caller's true value reveals the
            // details even when the entry is undiscovered.
            showAllInfos |= MergedBuildingIsDiscovered(mergedBuilding);

            SetText(mergedBuilding, showAllInfos);
            SetMergedBuildingIcon(mergedBuilding, showAllInfos);
            SetFormationIcons(mergedBuilding, showAllInfos);
            SetRewards(mergedBuilding, showAllInfos);

            // Indicators and hints are cleared only when this tab is active and the glossary panel
            // is open. Updates made while it is closed leave them pending.
            if (isActive == true && Game.currentGame.gameMenu.GetGlossaryPanelState() == true)
            {
                //Remove highlight
                if (mergedBuildingsWithNewUnlocks.Contains(mergedBuilding.MergedBuildingType))
                {
                    mergedBuildingsWithNewUnlocks.Remove(mergedBuilding.MergedBuildingType);
                    GlossaryScrollEntry mergedBuildingButton = GetMergedBuildingButton(mergedBuilding.MergedBuildingType);
                    mergedBuildingButton.SetIndicatorVisible(false);
                }
                
                //Remove hint
                if (fullyUnlockedUndiscoveredMergedBuildings.Contains(mergedBuilding.MergedBuildingType))
                {
                    fullyUnlockedUndiscoveredMergedBuildings.Remove(mergedBuilding.MergedBuildingType);
                    // The hint turns off only after the last pending entry is viewed: with two
                    // pending, viewing the first keeps it on and viewing the second hides it.
                    if (fullyUnlockedUndiscoveredMergedBuildings.Count == 0)
                    {
                        SetTabHint(false);
                    }
                }
            }
            
            RebuildLayout();
        }

        private void SetText(MergedBuilding mergedBuilding, bool showAllInfos = false)
        {
            if (showAllInfos == true)
            {
                buildingNameLoca.SetLoca(mergedBuilding.MergedBuildingLoca);
            }
            else
            {
                buildingNameLoca.SetLoca(lockedLocaId);
            }
        }

        private void SetMergedBuildingIcon(MergedBuilding mergedBuilding, bool showAllInfos = false)
        {
            if (showAllInfos == true)
            {
                mergedBuildingIcon.sprite = mergedBuilding.Image;
                mergedBuildingIcon.gameObject.SetActive(true);
            }
            else
            {
                if (lockedMergedBuildigIcon != null)
                {
                    mergedBuildingIcon.sprite = lockedMergedBuildigIcon;
                    mergedBuildingIcon.gameObject.SetActive(true);
                }
                else
                {
                    mergedBuildingIcon.gameObject.SetActive(false);
                }
            }
        }
        
        private void SetEntryState(MergedBuilding mergedBuilding, bool showInfo, bool highlight)
        {
            // Read from the new-unlock list and passed alongside the caller's highlight flag,
            // which is a separate value.
            bool isHighlighted = mergedBuildingsWithNewUnlocks.Contains(mergedBuilding.MergedBuildingType);
            
            GlossaryScrollEntry mergedBuildingButton = GetMergedBuildingButton(mergedBuilding.MergedBuildingType);
            if (mergedBuildingButton == null)
            {
                return;
            }

            if (showEntryIcons == true)
            {
                // Undiscovered entries get no sprite and an empty loca.
                mergedBuildingButton.SetIconAndIndicator(showInfo ? mergedBuilding.Image : null,
                    (showInfo ? mergedBuilding.MergedBuildingLoca : ""), showInfo, isHighlighted, highlight);
            }

            if (showEntryLoca == true)
            {
                mergedBuildingButton.SetLocaAndIndicator(showInfo ? mergedBuilding.MergedBuildingLoca : lockedLocaId, isHighlighted, highlight);
            }
        }

        private GlossaryScrollEntry GetMergedBuildingButton(MergedBuildingType mergedBuildingType)
        {
            for (int i = 0; i < locaTextButtons.Count; i++)
            {
                // Rebuilds the same key that CreateMergedBuildingsList gave the button as its
                // name; returns null when no button with that name exists.
                string checkString = "MergedBuildingButton_" + mergedBuildingType.ToString();
                if (locaTextButtons[i].name == checkString)
                {
                    return locaTextButtons[i];
                }
            }
            return null;
        }

        private void SetRewards(MergedBuilding mergedBuilding, bool showAllInfos = false)
        {
            // Extra cards and spawn rewards are destroyed on every call. Deck building cards are
            // cleared only in the revealed branch; in the other branch their container is hidden.
            foreach (ExtraCardButton extraCardButton in currentExtraCards)
            {
                Destroy(extraCardButton.gameObject);
            }
            currentExtraCards.Clear();

            if (currentFeatureReward != null)
            {
                Destroy(currentFeatureReward.gameObject);
            }
            
            if (currentBiomeReward != null)
            {
                Destroy(currentBiomeReward.gameObject);
            }


            showAllInfos |= MergedBuildingIsDiscovered(mergedBuilding);
            
            if (showAllInfos == true)
            {
                foreach (CardStack cardStack in mergedBuilding.ExtraCardReward)
                {
                    ExtraCardButton extraCardButton = Instantiate(rewardExtraCardPrefab, rewardCardContainer);
                    extraCardButton.SetExtraCard(cardStack);
                    currentExtraCards.Add(extraCardButton);
                }

                foreach (BuildingCardButton buildingButton in currentDeckBuildings)
                {
                    Destroy(buildingButton.gameObject);
                }
                currentDeckBuildings.Clear();
                
                foreach (BuildingStack buildingStack in mergedBuilding.BuildingReward)
                {
                    BuildingCardButton deckBuilding = Instantiate(rewardBuildingCardPrefab, rewardCardContainer);
                    deckBuilding.SetDeckBuilding(buildingStack);
                    currentDeckBuildings.Add(deckBuilding);
                }

                // A range of zero or less means no feature or biome card is shown.
                if (mergedBuilding.RangeReward.range > 0)
                {
                    //Only show feature if it differs from the biome (and can actually be spawned as a reward)
                    if (mergedBuilding.RangeReward.rewardType != RangeRewardType.BIOME && mergedBuilding.RangeReward.feature.CanBeSpawnedAsReward() == true)
                    {
                        currentFeatureReward = Instantiate(rewardSpawnFeaturePrefab, rewardCardContainer);
                        currentFeatureReward.InitializeFeature(mergedBuilding.RangeReward);
                    }

                    // A biome card appears for these five reward types when the biome can be
                    // changed as a reward; FEATURE_AND_BIOME can therefore show both cards.
                    if (mergedBuilding.RangeReward.rewardType == RangeRewardType.BIOME 
                        || mergedBuilding.RangeReward.rewardType == RangeRewardType.FEATURE_AND_BIOME
                        || mergedBuilding.RangeReward.rewardType == RangeRewardType.BIOME_CROSSING
                        || mergedBuilding.RangeReward.rewardType == RangeRewardType.BIOME_CROSSING_AND_RANDOM
                        || mergedBuilding.RangeReward.rewardType == RangeRewardType.RANDOM_BIOME_WITH_RANDOM_FEATURE)
                    {
                        if (mergedBuilding.RangeReward.biome.CanBeChangedAsReward())
                        {
                            currentBiomeReward = Instantiate(rewardGenerateBiomePrefab, rewardCardContainer);
                            currentBiomeReward.InitializeBiome(mergedBuilding.RangeReward);
                        }
                    }
                }
                
                if (mergedBuilding.PointsReward > 0)
                {
                    // The points value becomes the text of a REGION tag: for example, a
                    // PointsReward of 50 gives a tag with locaID "50", which is inserted into
                    // pointsRewardLocaId.
                    LocaTag[] tags = new LocaTagStyle[] { new LocaTagStyle { locaID = mergedBuilding.PointsReward.ToString(), locaTagType = LocaTagType.REGION } };
                    rewardPointsLoca.SetLoca(pointsRewardLocaId, tags);
                    rewardPointsContainer.gameObject.SetActive(true);
                }
                else
                {
                    // For zero points, the text is cleared and the points row is hidden.
                    rewardPointsLoca.SetLoca("");
                    rewardPointsContainer.gameObject.SetActive(false);
                }

                rewardUnrevealedContainer.SetActive(false);
                rewardCardContainer.gameObject.SetActive(true);
            }
            else
            {
                // Undiscovered entries show the unrevealed placeholder and hide both the points
                // row and the card row.
                rewardUnrevealedContainer.SetActive(true);
                rewardPointsContainer.gameObject.SetActive(false);
                rewardCardContainer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The flag passed in is the caller's showAllInfos, not only discovery. For each slot: a
        /// valid building gets its icon, greyed unless shown; a valid blocker is always drawn;
        /// anything else becomes an empty None building.
        /// </summary>
        private void SetFormationIcons(MergedBuilding mergedBuilding, bool mbIsDiscovered)
        {
            bool show = mbIsDiscovered;
            if (mergedBuilding.Formation.centerElement.IsValidBuilding())
            {
                if (showFormationBuildingAlreadyWhenUnlocked == true)
                {
                    // For example, on an undiscovered entry with this setting on, an unlocked
                    // centre building is drawn normally while locked ones stay greyed.
                    show |= this.BuildingIsUnlocked(mergedBuilding.Formation.centerElement.buildingType);
                }

                centerBuildingIcon.SetBuilding(mergedBuilding.Formation.centerElement.buildingType, !show);
            }
            else if (mergedBuilding.Formation.centerElement.IsValidBlocker(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations))
            {
                centerBuildingIcon.SetBlocker(mergedBuilding.Formation.centerElement.blockerType);
            }
            else
            {
                centerBuildingIcon.SetBuilding(BuildingType.None, !show);
            }

            for (int i = 0; i < 6; i++)
            {
                // Reset for each slot so that one unlocked building does not reveal the slots
                // after it.
                show = mbIsDiscovered;
                if (mergedBuilding.Formation.outerElements[i].IsValidBuilding())
                {
                    if (showFormationBuildingAlreadyWhenUnlocked == true)
                    {
                        show |= this.BuildingIsUnlocked(mergedBuilding.Formation.outerElements[i].buildingType);
                    }

                    outerBuildingIcons[i].SetBuilding(mergedBuilding.Formation.outerElements[i].buildingType, !show);
                }
                else if (mergedBuilding.Formation.outerElements[i].IsValidBlocker(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations))
                {
                    outerBuildingIcons[i].SetBlocker(mergedBuilding.Formation.outerElements[i].blockerType);
                }
                else
                {
                    outerBuildingIcons[i].SetBuilding(BuildingType.None, !show);
                }
            }
        }
        
        private void OnMergedBuildingUnlocked(MergedBuilding mergedBuilding)
        {
            // While the tab is inactive nothing changes here; the next activation refreshes
            // entries through UpdateMergedBuildingButtons.
            if (isActive == true)
            {
                var allMergedBuildings = Configurations._configs.mergedBuildings.GetAllMergedBuildings();
                for (int i = 0; i < allMergedBuildings.Count; i++)
                {
                    if (allMergedBuildings[i].MergedBuildingType == mergedBuilding.MergedBuildingType)
                    {
                        // Forces the entry to be revealed and highlighted, even if the
                        // objective-driven state has not been read yet.
                        SetEntryState(allMergedBuildings[i], showInfo: true, highlight: true);
                    }
                }
                if (lastMergedBuilding.MergedBuildingType == mergedBuilding.MergedBuildingType)
                {
                    // If the newly discovered building is the one on screen, it is redisplayed
                    // with full details.
                    ShowMergedBuilding(lastMergedBuilding, true);
                }
            }
        }

        private void OnDeckUnlocked(DeckType deck)
        {
            var usedDeck = Configurations._configs.decks.GetDeckByType(deck);
            foreach (DeckBuilding db in usedDeck.DeckBuildings)
            {
                if (BuildingIsUnlocked(db.buildingType))
                {
                    OnBuildingUnlocked(db.buildingType);
                }
            }
        }
        
        private void OnBuildingUnlocked(BuildingType buildingType)
        {
            // The cache check runs before BuildingIsUnlocked, which adds the type to the cache.
            // Each building type is therefore processed only once; a repeated unlock event for it
            // returns here.
            if (buildingType != BuildingType.None && unlockedBuildings.Contains(buildingType) == false && BuildingIsUnlocked(buildingType))
            {
                var allMergedBuildings = Configurations._configs.mergedBuildings.GetAllMergedBuildings();
                for (int i = 0; i < allMergedBuildings.Count; i++)
                {
                    if (allMergedBuildings[i].ContainsBuildingType(buildingType) == true)
                    {
                        //highlight this merged building
                        bool isDiscovered = MergedBuildingIsDiscovered(allMergedBuildings[i]);
                        
                        // Only undiscovered merged buildings get the new-unlock indicator, and
                        // each is listed once.
                        if (isDiscovered == false && mergedBuildingsWithNewUnlocks.Contains(allMergedBuildings[i].MergedBuildingType) == false)
                        {
                            mergedBuildingsWithNewUnlocks.Add(allMergedBuildings[i].MergedBuildingType);
                        }
                        
                        //hint that we've fully unlocked something
                        bool areAllUnlocked = AllBuildingsAreUnlocked(allMergedBuildings[i]);

                        // The first time an undiscovered merged building becomes fully unlocked,
                        // the tab is highlighted and the hint is shown.
                        if (areAllUnlocked == true && isDiscovered == false && fullyUnlockedUndiscoveredMergedBuildings.Contains(allMergedBuildings[i].MergedBuildingType) == false)
                        {
                            fullyUnlockedUndiscoveredMergedBuildings.Add(allMergedBuildings[i].MergedBuildingType);
                            SetTabHighlight(true);
                            SetTabHint(true);
                        }
                        SetEntryState(allMergedBuildings[i], isDiscovered, areAllUnlocked);
                    }
                }

                // Refreshes the detail view if the building on screen uses the unlocked building
                // type.
                if (isActive == true && lastMergedBuilding.ContainsBuildingType(buildingType))
                {
                    ShowMergedBuilding(lastMergedBuilding);
                }
            }
        }

        public void SetTabHighlight(bool showEffect)
        {
            if (tabUnlockEffect != null)
            {
                // The effect is always reset first and turned back on only while the glossary
                // panel is closed.
                tabUnlockEffect.SetActive(false);
                if (showEffect == true && Game.currentGame.gameMenu.GetGlossaryPanelState() == false)
                {
                    tabUnlockEffect.SetActive(showEffect);
                }
            }
        }

        private void SetTabHint(bool showHint)
        {
            // Calls SetActive only when the state actually changes.
            if (tabUnlockHint != null && tabUnlockHint.activeSelf != showHint)
            {
                tabUnlockHint.SetActive(showHint);
            }
        }

        private bool MergedBuildingIsDiscovered(MergedBuilding mergedBuilding)
        {
            // Discovery means the merged building's glossary unlock objective is completed in
            // MetaProgression.
            return IsUnlocked(mergedBuilding.GlossaryUnlockID);
        }

        private bool IsUnlocked(string id)
        {
            return MetaProgression.IsObjectiveCompleted(id);
        }
        
        private bool BuildingIsUnlocked(BuildingType buildingType)
        {
            if (unlockedBuildings.Contains(buildingType) == true)
            {
                return true;
            }
            
            // Positive results are cached, while negative results are checked again on every call.
            if (buildingType.IsUnlocked() == true)
            {
                unlockedBuildings.Add(buildingType);
                return true;
            }

            if (showPlacedBuildingsToo)
            {
                bool isPlaced = buildingType.IsPlaced();
                
                if (isPlaced == true)
                {
                    unlockedBuildings.Add(buildingType);
                }
                return isPlaced;
            }
            
            return false;
        }
        
        /// <summary>
        /// True only when every non-None formation building counts as unlocked (placed counts too)
        /// and at least one is truly unlocked. For example, two unlocked plus one placed gives
        /// true; three that are only placed give false; a formation of only None gives false.
        /// </summary>
        private bool AllBuildingsAreUnlocked(MergedBuilding mergedBuilding)
        {
            bool areAllUnlocked = true;
            bool hasUnlock = false;
            List<BuildingType> buildingsInFormation = mergedBuilding.GetBuildingsInFormation();
            for (int i = 0; i < buildingsInFormation.Count; i++)
            {
                if (buildingsInFormation[i] != BuildingType.None)
                {
                    // The non-short-circuit &= still calls BuildingIsUnlocked for every slot, so
                    // each building's result is cached even after one fails.
                    areAllUnlocked &= BuildingIsUnlocked(buildingsInFormation[i]);
                    hasUnlock |= buildingsInFormation[i].IsUnlocked();
                }
            }
            return areAllUnlocked && hasUnlock;
        }

        private void GenerateExplicitEntryNavigation(UnityEngine.UI.Selectable[] selectables)
        {
            // The selectables are in list order, so navigation runs from top to bottom in the
            // order the entries were created.
            NavigationCreator.GenerateVerticalNavigationValidated(ref selectables);
        }

        public bool IsSelected(GameObject selection)
        {
            bool selected = false;
            // A linear scan comparing each entry's GameObject with the given selection.
            for (int i = 0; i < locaTextButtons.Count; i++)
            {
                if (locaTextButtons[i].gameObject == selection)
                {
                    selected = true;
                    break;
                }
            }
            return selected;
        }

        public override GameObject GetFirstSelection()
        {
            // Without entries, the current selection is kept.
            if (locaTextButtons == null || locaTextButtons.Count == 0)
            {
                return SelectionManager.Selection;
            }
            else
            {
                return locaTextButtons[0].gameObject;
            }
        }
    }
}
