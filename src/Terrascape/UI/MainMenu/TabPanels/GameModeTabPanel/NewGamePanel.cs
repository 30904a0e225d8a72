/*
 * Runs the single-player new game panel. It lists map presets through MapPresetPanel and, when a
 * preset is picked, fills in the map name, icon, highscore and tier, leaderboard rank, deck unlock
 * icons, description and unlock conditions. Initialize must run first: it stores the start and
 * preset callbacks, wires the seed and sandbox inputs, builds the presets with OnPresetSelected as
 * their handler and caches the DOTween animations. OnPresetSelected sets startButton.interactable
 * before SetDescriptionAndUnlocks runs, because SetUnlockDescription reads that flag to decide
 * whether to list unlock conditions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Leaderboards;
using TerraScape.Loca;
using TerraScape.Objectives;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.UI
{
    using Map = TerraScape.Configs.Map;
    public class NewGamePanel : TabPanel
    {
        [SerializeField] private MapPresetPanel presetPanel;
        [SerializeField] private Transform mapDetailsPanel;
        [SerializeField] private Button startButton;
        
        [SerializeField] private TMPLocalization mapLoca;
        
        [SerializeField] private Image mapIcon;

        [SerializeField] private string highscoreLocaId = "ui_map_highscore";
        [SerializeField] private TMPLocalization highscoreLoca;
        [SerializeField] private GameObject highscoreContainer;
        [SerializeField] private GameObject rankingAndTierContainer;
        /// <summary>
        /// Element i is shown when i is below the numeric MapRanking value, so a ranking of 2
        /// lights the first two.
        /// </summary>
        [SerializeField][Tooltip("make sure to serialize them in the correct order 1->3")] private Transform[] mapRankingTransforms;

        [SerializeField] protected GameObject tierContainer;
        [SerializeField][FormerlySerializedAs("tierIcon")] private Image tierImage;
        [SerializeField] protected Image tierBackground;
        
        [SerializeField] private UiLeaderboardEntry leaderboardRank;
        
        [SerializeField] private TextMeshProUGUI keepLevelText;

        [SerializeField] private GameObject targetScoreContainer;
        [SerializeField] private TextMeshProUGUI targetScoreText;
        
        /// <summary>
        /// Filled in deck list order, skipping Forest and SmallDecks, so it needs one icon per
        /// remaining deck.
        /// </summary>
        [SerializeField][Tooltip("make sure to serialize them in the correct order")] private UnlockableDeckIcon[] unlockableDeckIcons;

        [Header("Description & Unlocks")]
        [SerializeField] private GameObject descriptionAndUnlockContainer;
        [SerializeField] private TMPLocalization mapDescription;
        [SerializeField] private RectTransform conditionsContainer;
        [SerializeField] private UnlockObjectiveEntry conditionPrefab;
        [SerializeField] private GameObject unlockTaskTextContainer;
        [SerializeField] private TMPLocalization unlockTaskLoca;
        [SerializeField] private GameObject goalDescriptionContainer;
        [SerializeField] private TMPLocalization goalDescriptionLoca;

        [Header("Map Settings")]
        [SerializeField] private InputFieldExtended customSeedInput;
        [SerializeField] private Image mapPreviewImage;
		[SerializeField] private Toggle saveSandboxModeToggle;
		[SerializeField] private MapPresetPanel.PresetDisplayMode presetDisplayMode;

        [SerializeField] private SteamLeaderboardReader steamLeaderboardReader;

        /// <summary>
        /// Raised on every preset selection, right after the callback passed to Initialize.
        /// </summary>
        public Action<Map> onPresetSelectedExternal;

        private Action onStartSelected;
        private Action<Map> onPresetSelected;

        /// <summary>
        /// Cached by Initialize, including inactive children; PlayBackwardsAllDotweens needs it
        /// set.
        /// </summary>
        private DOTweenAnimation[] animations;

        public void Initialize(Action onStartSelected, Action<InputFieldExtended, Image> onSaveSeed, Action<bool> onSaveSandboxModeToggled, Action<Map> onMapPresetSelected)
        {
            this.onStartSelected = onStartSelected;
            this.onPresetSelected = onMapPresetSelected;
            customSeedInput.onValueChanged.AddListener((text) => onSaveSeed?.Invoke(customSeedInput, mapPreviewImage));
			saveSandboxModeToggle.onValueChanged.AddListener((toggled) =>
			{
				onSaveSandboxModeToggled?.Invoke(toggled);
			});
			presetPanel.CreatePresets(OnPresetSelected, presetDisplayMode, true);

            if (steamLeaderboardReader != null)
            {
                // Added to the same delegate as the Initialize callback, so the reader sees every
                // selection after it.
                onPresetSelected += steamLeaderboardReader.OnMapPresetSelected;
            }
            animations = GetComponentsInChildren<DOTweenAnimation>(true);
        }

        public void SetContentActiveAndSelectFirstEntry(bool setActive)
        {
            SetContentActive(setActive);
            
            if (setActive)
            {
                presetPanel.SelectFirstMapEntry();
            }
        }

        public void CreateRandomSeedAndPreview()
        {
            StartCoroutine(SelectCreateRandomSeedCoroutin());
        }

        /// <summary>
        /// Waits one frame with yield return null, then generates the seed.
        /// </summary>
        private IEnumerator SelectCreateRandomSeedCoroutin()
        {
            yield return null;
            SelectCreateRandomSeed();
        }

        private void OnPresetSelected(Map mapConfig)
        {
	        // Notifies listeners first, then sets the start button from the unlock state, then
	        // fills the details in an order that keeps that flag ready for
	        // SetDescriptionAndUnlocks.
	        var highscoreData = GameManager.highscores;
			onPresetSelected?.Invoke(mapConfig);
            onPresetSelectedExternal?.Invoke(mapConfig);
			bool mapIsUnlocked = IsUnlocked(mapConfig.UnlockID);
            startButton.interactable = mapIsUnlocked;

			mapLoca.SetLoca(mapConfig.Loca);
			mapIcon.sprite = mapConfig.MapIcon;
			// Tier highscores are keyed by map size and shape; passing this type selects the tier
			// overload of SetHighscoreData.
			var tierHighscoreData = highscoreData.GetTierHighscoreDataForMap(mapConfig.MapSize, mapConfig.MapShape);
			if (highscoreContainer != null)
			{
				SetHighscoreData(mapConfig, tierHighscoreData);
			}
            SetPresetData(mapConfig);
            SetDescriptionAndUnlocks(mapConfig);
            mapDetailsPanel.gameObject.SetActive(true);

            if (gameObject.activeInHierarchy)
            {
                RebuildLayoutAtEndOfFrame(null);
            }
        }

        /// <summary>
        /// An empty unlock ID means the map needs no objective and counts as unlocked.
        /// </summary>
        private bool IsUnlocked(string metaUniqueID)
        {
            if (string.IsNullOrEmpty(metaUniqueID))
            {
                return true;
            }

            return MetaProgression.IsObjectiveCompleted(metaUniqueID);
        }

        private void SetHighscoreData(Map mapConfig, HighscoreEntryData highscoreData)
        {
	        // A null entry counts as score 0 and MapRanking.None, which hides the score, the
	        // ranking marks and the ranking container.
	        int highscore = highscoreData?.highscore ?? 0;
            highscoreLoca.gameObject.SetActive(highscore > 0);
	        if (highscore > 0)
	        {
		        // Passes the loca ID and score joined by a space, for example "ui_map_highscore
		        // 1200".
		        highscoreLoca.SetLoca(string.Format("{0} {1}", highscoreLocaId, highscore));
	        }
	        MapRanking ranking = highscoreData?.ranking ?? MapRanking.None;
	        for (int i = 0; i < mapRankingTransforms.Length; i++)
	        {
		        mapRankingTransforms[i].gameObject.SetActive(i < (int)ranking);
	        }
	        highscoreContainer.SetActive(true);
	        tierContainer.gameObject.SetActive(false);
	        rankingAndTierContainer.SetActive(highscore > 0);
            // Called with no name, which hides the leaderboard rank in this mode.
            SetLeaderboardRank();
        }
        

		private void SetHighscoreData(Map mapConfig, TierHighscoreEntryData tierHighscoreData)
		{
            // The rank is requested whatever the highscore; an empty leaderboard name hides it.
            SetLeaderboardRank(mapConfig.LeaderboardName);

			int highscore = tierHighscoreData?.highscore ?? 0;
			highscoreLoca.gameObject.SetActive(highscore > 0);
			if (highscore > 0)
			{
				highscoreLoca.SetLoca(string.Format("{0} {1}", highscoreLocaId, highscore));
			}
            // Tier visuals change only for a tier other than None whose config is found; otherwise
            // the previous sprite and colour stay, and only the container's visibility changes.
            TierType tierType = tierHighscoreData == null ? TierType.None : tierHighscoreData.tier;
			if (tierType != TierType.None)
			{
				Tier tier = Configurations._configs.tiers.GetTierByType(tierType);
				if (tier is not null)
				{
					if (tierImage != null)
					{
						tierImage.sprite = tier.Icon;
					}

					if (tierBackground != null)
					{
						tierBackground.color = tier.BackgroundColor;
					}
				}
			}
			highscoreContainer.SetActive(highscore > 0);
			rankingAndTierContainer.SetActive(highscore > 0);
			tierContainer.gameObject.SetActive(tierType != TierType.None);
			// Ranking marks are always hidden in tier mode.
			for (int i = 0; i < mapRankingTransforms.Length; i++)
			{
				mapRankingTransforms[i].gameObject.SetActive(false);
			}
		}

        public void SetLeaderboardRank(string leaderboardName = null)
        {
	        if (leaderboardRank != null)
	        {
				// local or daily games don't show leaderboard rank
		        if (!string.IsNullOrEmpty(leaderboardName))
		        {
			        // Shows rank 0 at once, then queues a Steam request; the answer arrives later.
			        leaderboardRank.gameObject.SetActive(true);
			        leaderboardRank.Initialize(0);
			        SteamLeaderboard.AddRequest(() =>
			        {
				        SteamLeaderboard.GetPlayerRank(leaderboardName, (rank) =>
				        {
					        // Checked again in the callback because the widget may be destroyed
					        // before the rank comes back.
					        if (leaderboardRank != null)
					        {
						        leaderboardRank.Initialize(rank);
					        }
				        });
			        });
		        }
		        else
		        {
			        leaderboardRank.gameObject.SetActive(false);
		        }
	        }
        }
        
        private void SetPresetData(Map mapConfig)
        {
            int keepLevel = mapConfig.GetHighestKeepUpgradeStep().keepLevel;
            keepLevelText.text = keepLevel.ToString();

            targetScoreContainer.SetActive(false);

            // Counts only the decks shown as icons. For example, five decks that include Forest
            // and SmallDecks fill icons 0 to 2.
            int unlockableIndex = 0;
            List<Deck> decks = Configurations._configs.decks.GetAllDecks();
            for (int i = 0; i < decks.Count; i++)
            {   // skip forest and small deck, they will always be added
                if (decks[i].DeckType != DeckType.Forest && decks[i].DeckType != DeckType.SmallDecks)
                {
                    unlockableDeckIcons[unlockableIndex].SetData(decks[i], mapConfig);
                    unlockableIndex++;
                }
            }

        }

        private void SetDescriptionAndUnlocks(Map mapConfig)
        {
            mapDescription.SetLoca(mapConfig.DescriptionLoca);
            bool descriptionConditionActive = SetUnlockTask(mapConfig);
            bool conditionsContainerActive = SetGoalDescription(mapConfig);

            // The block is shown if there is a description, an unlock task or a goal description.
            descriptionAndUnlockContainer.SetActive(!string.IsNullOrEmpty(mapConfig.DescriptionLoca) || descriptionConditionActive || conditionsContainerActive);
        }

        /// <summary>
        /// Shows the unlock task only when it has text and the main quest objective is not yet
        /// completed, and returns whether it was shown.
        /// </summary>
        private bool SetUnlockTask(Map mapConfig)
        {
            if (string.IsNullOrEmpty(mapConfig.UnlockTaskTextLoca) == false)
            {
                if (MetaProgression.IsObjectiveCompleted(mapConfig.ObjectiveMainQuestsID) == false)
                {
                    bool unlockTaskContainerShouldBeActive = unlockTaskTextContainer != null && !string.IsNullOrEmpty(mapConfig.UnlockTaskTextLoca);
                    unlockTaskTextContainer.SetActive(unlockTaskContainerShouldBeActive);
                    unlockTaskLoca.SetLoca(mapConfig.UnlockTaskTextLoca);
                    unlockTaskTextContainer.GetComponent<RectTransform>().ForceUpdateRectTransforms();
                    return unlockTaskContainerShouldBeActive;
                }
                else
                {
                    unlockTaskTextContainer.SetActive(false);
                }
            }
            else
            {
                unlockTaskTextContainer.SetActive(false);
            }

            return false;
        }

        private bool SetGoalDescription(Map mapConfig)
        {
            // A goal description takes priority; without one, the unlock conditions are listed
            // instead.
            return string.IsNullOrEmpty(mapConfig.GoalDescriptionLoca) ? SetUnlockDescription(mapConfig.UnlockID) : SetMapGoalDescription(mapConfig.GoalDescriptionLoca);
        }
        
        private bool SetMapGoalDescription(string locaID)
        {
	        DestroyConditions();
	        bool goalDescriptionContainerShouldBeActive = goalDescriptionContainer != null && goalDescriptionLoca != null;
	        SetGoalDescriptionState(goalDescriptionContainerShouldBeActive);
	        SetConditionsContainerState(false);
            goalDescriptionLoca.SetLoca(locaID);
	        goalDescriptionContainer.GetComponent<RectTransform>().ForceUpdateRectTransforms();
	        return goalDescriptionContainerShouldBeActive;
        }

        /// <summary>
        /// Lists conditions only for a locked map (start button not interactable) with an unlock ID
        /// whose setting exists.
        /// </summary>
        private bool SetUnlockDescription(string unlockID)
        {
	        DestroyConditions();
			SetGoalDescriptionState(false);
	        GameEventSetting setting = Configurations._configs.objectives.GetSettingByID(unlockID);
			if (!startButton.interactable && !string.IsNullOrEmpty(unlockID) && setting != null)
			{
                SetConditionsContainerState(true);

                GameObject objectivePrefab = setting.GetPrefab;
				bool descriptionAdded = false;
                // A counter prefab gives one entry per child objective; any other prefab gives a
                // single entry, which counts only if SetObjective returns non-empty text.
                if (objectivePrefab.GetComponent<CompletedObjectivesCounter>())
                {
                    List<DisplayedObjective> completedObjectives = objectivePrefab.GetComponent<CompletedObjectivesCounter>().GetChildrenObjectives();
                    foreach (DisplayedObjective currentObjective in completedObjectives)
                    {
                        Instantiate(conditionPrefab, conditionsContainer).SetObjective(currentObjective);
                    }
                    descriptionAdded = completedObjectives.Count > 0;
                }
                else
                {
                    DisplayedObjective currentObjective = objectivePrefab.GetComponent<DisplayedObjective>();
                    descriptionAdded = !string.IsNullOrEmpty(Instantiate(conditionPrefab, conditionsContainer).SetObjective(currentObjective));
                }
                
                conditionsContainer.gameObject.SetActive(descriptionAdded);
				if (descriptionAdded)
				{
					conditionsContainer.ForceUpdateRectTransforms();
				}
			}
			else
			{
				SetConditionsContainerState(false);
			}
			return false;
		}

        /// <summary>
        /// Destroy takes effect at the end of the frame, so old entries are still present while new
        /// ones are added this frame.
        /// </summary>
        private void DestroyConditions()
        {
            foreach (Transform child in conditionsContainer)
            {
                Destroy(child.gameObject);
            }
        }
        
        /// <summary>
        /// Calls SetActive only when the state actually changes.
        /// </summary>
        private void SetGoalDescriptionState(bool state)
        {
	        if (goalDescriptionContainer != null && goalDescriptionContainer.activeSelf != state)
	        {
		        goalDescriptionContainer.SetActive(state);
	        }
        }
        
        private void SetConditionsContainerState(bool state)
        {
	        if (conditionsContainer != null && conditionsContainer.gameObject.activeSelf != state)
	        {
		        conditionsContainer.gameObject.SetActive(state);
	        }
        }

		public void PlayBackwardsAllDotweens()
		{
			// Plays every cached animation backwards.
			for (int i = 0; i < animations.Length; i++)
			{
				animations[i].DOPlayBackwards();
			}
		}
		
        public void SelectCreateRandomSeed()
        {
	        string seed = Helper.GenerateRandomSeed();
	        customSeedInput.text = seed;
        }

        public void SelectStart()
        {
            onStartSelected?.Invoke();
        }

        public void SelectCancel()
        {
            ActivateContent(false, null, true);
        }
        
        /// <summary>
        /// Manual uses the base selection. SearchAndSelectFirst returns the first Selectable under
        /// the preset panel. Any other type, or no Selectable found, gives null.
        /// </summary>
        public override GameObject GetFirstSelection()
        {
            if (selectionType == PanelSelectionType.Manual)
            {
                return base.GetFirstSelection();
            }
            else if (selectionType == PanelSelectionType.SearchAndSelectFirst)
            {   // UiMapPreset entries are hard to navigate -> select first instead
                UnityEngine.UI.Selectable firstSelection = presetPanel.GetComponentInChildren<UnityEngine.UI.Selectable>();

                if (firstSelection != null)
                {
                    return firstSelection.gameObject;
                }
            }

            return null;
        }
    }
}
