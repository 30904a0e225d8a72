/*
 * Drives the rows of a player profile panel: banner colour swatches, selectable banner pieces and
 * level rows with their rewards. Swatches and banner pieces report clicks back to the
 * PlayerProfilePanel, which updates the profile's banner. Banner pieces also read and clear the
 * profile's newly-unlocked flags and grey themselves out while their unlock objective is
 * incomplete. Level rows build reward widgets from an objective's ObjectiveReward components and
 * later reveal them at once or one by one on a timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Networking;
using TerraScape.Objectives;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Configs.PlayerConfig;

namespace TerraScape.PlayerProfile
{
    public class UiBannerColorElement : MonoBehaviour
    {
        [SerializeField] private Image image = null;
        [SerializeField] private Button button = null;
        private PlayerProfilePanel profilePanel = null;
        private PlayerBannerCategoryType type;
        private Color color = Color.white;

        /// <summary>
        /// Each call adds another click listener, so one swatch can trigger more than one callback
        /// per click.
        /// </summary>
        public void Initialize(PlayerProfilePanel playerProfilePanel, Color color, PlayerBannerCategoryType type)
        {
            this.profilePanel = playerProfilePanel;
            this.type = type;
            this.color = color;
            image.color = color;
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            profilePanel.SetBannerElementColor(color, type);   
        }
    }

    public class UiPlayerBannerElement : MonoBehaviour
    {
        [SerializeField] private Image image = null;
        [SerializeField] private Button button = null;
        [SerializeField] private GameObject selectGraphic = null;
        [SerializeField] private GameObject newlyUnlockedGraphic = null;
        private PlayerProfilePanel playerProfilePanel = null;
        private PlayerBannerConfig config = null;
        private bool selected = false;
        private PlayerBannerCategoryType type;
        private bool initialized = false;

        /// <summary>
        /// Order matters: initialized is set last, so a Select triggered during setup skips the
        /// click sound. NewlyUnlocked runs after SetSelection, so an element selected at setup can
        /// still show its badge.
        /// </summary>
        public void Initialize(PlayerProfilePanel playerProfilePanel, PlayerBannerCategoryType type, 
                                PlayerBannerConfig config, bool selected)
        {
            this.playerProfilePanel = playerProfilePanel;
            this.type = type;
            this.config = config;
            image.sprite = this.config.Image;
            button.onClick.AddListener(Select);
            SetInteractable();
            SetSelection(selected);
            NewlyUnlocked();
            initialized = true;
        }

        /// <summary>
        /// Clears the badge and its stored ID, so the newly-unlocked mark lasts only until the
        /// element is first disabled.
        /// </summary>
        private void OnDisable()
        {
            RemoveNewlyUnlocked();
        }

        private void NewlyUnlocked()
        {
            if (MetaProgression.GetPlayerProfileData().IsNewlyUnlockedBanner(config.ID))
            {
                newlyUnlockedGraphic.SetActive(true);
            }
        }

        /// <summary>
        /// Runs only when not already selected. It updates the panel's banner and registers
        /// Deselect under this category, and Deselect unregisters itself.
        /// </summary>
        public void Select()
        {
            if (!selected)
            {
                if (initialized)
                {
                    float clipVolume;
                    AudioSystem.Spawn2DSourceOneShot(
                        Configurations._configs.playerConfig.GetSelectBannerElementClip(out clipVolume), clipVolume, AudioChannel.UI, true);
                }

                selected = true;
                RemoveNewlyUnlocked();
                selectGraphic.SetActive(true);
                playerProfilePanel.SetBannerElement(config.ID, type);
                playerProfilePanel.AddOnDeselect(type, Deselect);
            }
        }

        public void Deselect()
        {
            playerProfilePanel.RemoveOnDeselect(type, Deselect);
            selected = false;
            selectGraphic.SetActive(false);
        }

        /// <summary>
        /// Uses the badge's active state as the flag, so the profile ID is removed only when the
        /// badge was showing.
        /// </summary>
        private void RemoveNewlyUnlocked()
        {
            if (newlyUnlockedGraphic.activeSelf)
            {
                newlyUnlockedGraphic.SetActive(false);
                MetaProgression.GetPlayerProfileData().RemoveNewlyUnlockedBannerID(config.ID);
            }
        }

        private void SetSelection(bool selected)
        {
            if (selected)
            {
                Select();
            }
            else
            {
                Deselect();
            }
        }

        /// <summary>
        /// Only turns the button off when an unlock ID is set and that objective is incomplete; it
        /// never turns it back on.
        /// </summary>
        private void SetInteractable()
        {
            if (!string.IsNullOrEmpty(config.UnlockID))
            {
                if (!MetaProgression.IsObjectiveCompleted(config.UnlockID))
                {
                    button.interactable = false;
                }
            }
        }
    }

    public class UiPlayerProfileLevel : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI levelField = null;
        [SerializeField] TextMeshProUGUI lockedLevelField = null;
        [SerializeField] private GameObject lockedContainer = null;
        [SerializeField] GameObject optionalUnlockedContainer = null;
        [SerializeField] private UnityEngine.Events.UnityEvent onUnlock = null;
        [SerializeField] private UnityEngine.Events.UnityEvent onDisable = null;
        [Space]
        [SerializeField] GameObject rewardPrefab = null;
        [SerializeField] Transform rewardContainer = null;
        [SerializeField] float unlockStepTime = 2f;

        int level = 0;
        List<UiMetaReward> uiRewards = new List<UiMetaReward>();

        /// <summary>
        /// Rewards are built before SetLevel, because SetLevel's immediate unlock walks the reward
        /// list.
        /// </summary>
        public void Initialize(DisplayedObjective objective, int level, int playerLevel)
		{
			if (objective != null)
			{
				CreateRewards(objective);
			}
			SetLevel(level, playerLevel);
		}

		private void CreateRewards(DisplayedObjective objective)
        {
			ObjectiveReward[] rewards = objective.GetComponents<ObjectiveReward>();

			for (int i = 0; i < rewards.Length; i++)
			{
				UiMetaReward uiMetaReward = Instantiate(rewardPrefab, rewardContainer).GetComponent<UiMetaReward>();
				uiMetaReward.Initialize(objective.ID, rewards[i], false);
				uiRewards.Add(uiMetaReward);
			}
		}

        /// <summary>
        /// Acts only when the row's level is within playerLevel and the row is still locked, so
        /// repeated calls do nothing. With triggerEvent the rewards are revealed on the timer and
        /// onUnlock fires; otherwise they are revealed at once.
        /// </summary>
        public void Unlock(int playerLevel, bool triggerEvent = true)
        {
            if(level <= playerLevel)
            {
                if (lockedContainer.activeSelf)
                {
                    lockedContainer.SetActive(false);
                    
                    if (triggerEvent)
                    {
                        UnlockRewards(true, true);
                    }
                    else
                    {
                        UnlockRewards(true, false);
                    }

                    if(optionalUnlockedContainer != null)
                    {
                        optionalUnlockedContainer.SetActive(true);
                    }

                    if (triggerEvent)
                    {
                        onUnlock?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Initial display: an unlocked row calls Unlock(false) on its rewards right away, with no
        /// delay and no onUnlock event.
        /// </summary>
        private void SetLevel(int level, int playerLevel)
        {
            this.level = level;
            levelField.text = level.ToString();
            lockedLevelField.text = level.ToString();

            if(this.level <= playerLevel)
            {
                lockedContainer.SetActive(false);
                if (optionalUnlockedContainer != null)
                {
                    optionalUnlockedContainer.SetActive(true);
                }
                UnlockRewards(false, false);
            }
            else
            {
                lockedContainer.SetActive(true);
                if (optionalUnlockedContainer != null)
                {
                    optionalUnlockedContainer.SetActive(false);
                }
            }
        }

        private void UnlockRewards(bool unlockState, bool delayed)
        {
            if (delayed)
            {
                // Started on the game manager rather than this component, so disabling this row
                // does not stop the reveal.
                GameManager._gameManager.StartCoroutine(DelayedUnlock());
                return;
            }

            for (int i = 0; i < uiRewards.Count; i++)
            {
                uiRewards[i].Unlock(unlockState);
            }
        }

        /// <summary>
        /// Reveals one reward each time the timer reaches unlockStepTime; with the default of 2 and
        /// three rewards, they appear after about 2, 4 and 6 seconds. The timer resets to zero, so
        /// any overshoot of a step is dropped.
        /// </summary>
        private IEnumerator DelayedUnlock()
        {
            if (uiRewards.Count > 0)
            {
                int currentStep = 0;
                float timer = 0;
                while (currentStep < uiRewards.Count)
                {
                    timer += Time.deltaTime;
                    if (timer >= unlockStepTime)
                    {
                        timer = 0;
                        uiRewards[currentStep].Unlock(true);
                        currentStep++;
                    }
                    yield return null;
                }
            }
        }

        private void OnDisable()
        {
            onDisable?.Invoke();
        }
    }
}
