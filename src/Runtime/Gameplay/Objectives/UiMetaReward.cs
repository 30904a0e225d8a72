/*
 * Shows the rewards of an objective in a panel of preconfigured display slots. Each slot is bound
 * to one reward category. Initialize hides every slot and then hands each reward to the first slot
 * whose category matches, which fills in its text, amount, icons and tooltip. Unlock plays sound
 * and effects on visible slots and switches the configured unlock objects. TryUnlock does this at
 * most once per instance, and only once the quest is completed. UnlockDelayedSingle schedules
 * Unlock after a delay, and EnableNavigation acts on the slot that was matched last.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.Objectives
{
    public class UiMetaReward : MonoBehaviour
    {
        /// <summary>
        /// One display slot: a container object with optional child widgets, filled only when a
        /// reward matches its category.
        /// </summary>
        [System.Serializable]
        public class DisplayReward
        {
            public enum DisplayRewardType
            {
                Default,
                Card,
                Title,
                BannerFrontElements,
                Feature,
                Experience,
                BannerBackgroundShape,
                SpecialCardSlot,
                SpecialCard
            }

            [SerializeField] private DisplayRewardType type;

            /// <summary>
            /// Holds the enum name of the type once SetName is called, so inspector entries are
            /// labelled by category.
            /// </summary>
            [SerializeField] [ReadOnly] private string name = string.Empty;

            [SerializeField] private GameObject rewardContainer;
            [SerializeField] private TMPLocalization textLoca;
            [SerializeField] private TooltipTrigger tooltipTrigger;
            [SerializeField] private TMPro.TextMeshProUGUI amountField;
            [SerializeField] private Image icon;
            [SerializeField] private Image variantIcon;

            /// <summary>
            /// These objects are switched off or on by SetUnlockElements, whether or not the slot
            /// is visible.
            /// </summary>
            [SerializeField] private List<GameObject> onUnlockDisabled = new();
            [SerializeField] private List<GameObject> onUnlockEnabled = new();

            [SerializeField] private UnityEvent onUnlock;

            public void SetName()
            {
                name = type.ToString();
            }

            public void Disable()
            {
                rewardContainer.SetActive(false);
            }

            public bool IsActive() => rewardContainer.activeSelf;

            public bool IsType(ObjectiveReward objectiveReward)
            {
                switch (type)
                {
                    // Banner rewards are split by category: BackgroundShape goes to
                    // BannerBackgroundShape slots and every other category to BannerFrontElements.
                    // A Default slot matches nothing.
                    case DisplayRewardType.BannerFrontElements:
                        return objectiveReward is UnlockPlayerBannerReward unlockPlayerBannerReward && unlockPlayerBannerReward.CategoryType != PlayerConfig.PlayerBannerCategoryType.BackgroundShape;
                    case DisplayRewardType.BannerBackgroundShape:
                        return objectiveReward is UnlockPlayerBannerReward unlockPlayerBannerReward2 && unlockPlayerBannerReward2.CategoryType == PlayerConfig.PlayerBannerCategoryType.BackgroundShape;
                    case DisplayRewardType.Title:
                        return objectiveReward is UnlockPlayerTitleReward;
                    case DisplayRewardType.Experience:
                        return objectiveReward is PlayerExperienceReward;
                    case DisplayRewardType.Card:
                        // A Card slot accepts both plain and merged building variant rewards.
                        return objectiveReward is UnlockBuildingVariantReward || objectiveReward is UnlockMergedBuildingVariantReward;
                    case DisplayRewardType.SpecialCard:
                        return objectiveReward is UnlockSpecialCardReward;
                    case DisplayRewardType.SpecialCardSlot:
                        return objectiveReward is UnlockSpecialCardSlotReward;
                    case DisplayRewardType.Feature:
                        return objectiveReward is UnlockFeatureVariantReward;
                    default:
                        return false;
                }
            }

            public void SetRewardDetails(ObjectiveReward objectiveReward)
            {
                // The container is activated first, which is what IsActive later reports and what
                // SetUnlockVFX requires.
                rewardContainer.SetActive(true);
                SetText(objectiveReward.TextLocaID);
                SetAmount(objectiveReward.Amount);
                SetIcon(objectiveReward.Sprite);
                SetVariantIcon(objectiveReward.SpriteVariant);
                SetTooltip(objectiveReward.GetTooltipID);
            }

            public void SetUnlockVFX()
            {
                // Hidden slots, meaning those no reward matched, skip their unlock event.
                if (!rewardContainer.activeSelf)
                    return;

                onUnlock?.Invoke();
            }

            public void SetUnlockElements()
            {
                for (int i = 0; i < onUnlockDisabled.Count; i++)
                {
                    onUnlockDisabled[i].SetActive(false);
                }

                for (int i = 0; i < onUnlockEnabled.Count; i++)
                {
                    onUnlockEnabled[i].SetActive(true);
                }
            }

            public void EnableNavigation(bool state)
            {
                // A container without a Selectable is left unchanged.
                var selectable = rewardContainer.GetComponent<UnityEngine.UI.Selectable>();

                if (selectable != null)
                {
                    if (state)
                    {
                        // Enabling only resets navigation that is currently None, so any other
                        // configured mode is kept. Disabling replaces it with default navigation
                        // set to None.
                        if (selectable.navigation.mode == Navigation.Mode.None)
                            selectable.navigation = Navigation.defaultNavigation;
                    }
                    else
                    {
                        var newNav = Navigation.defaultNavigation;
                        newNav.mode = Navigation.Mode.None;
                        selectable.navigation = newNav;
                    }
                }
            }

            private void SetText(string locaID)
            {
                if (textLoca != null)
                {
                    textLoca.SetLoca(locaID);
                }
            }

            private void SetAmount(string amount)
            {
                if (amountField != null)
                {
                    // Any TMPLocalization on the amount field is removed before the amount is
                    // written as plain text. Object.Destroy completes at the end of the frame.
                    if (amountField.GetComponent<TMPLocalization>() != null)
                    {
                        Destroy(amountField.GetComponent<TMPLocalization>());
                    }

                    amountField.text = amount;
                }
            }

            private void SetIcon(Sprite sprite)
            {
                // A null sprite leaves the previous icon in place, whereas a null variant sprite
                // hides the variant icon.
                if (icon != null && sprite != null)
                {
                    icon.sprite = sprite;
                }
            }

            private void SetVariantIcon(Sprite sprite)
            {
                if (variantIcon == null)
                {
                    return;
                }

                if (sprite != null)
                {
                    variantIcon.sprite = sprite;
                    variantIcon.gameObject.SetActive(true);
                }
                else
                {
                    variantIcon.gameObject.SetActive(false);
                }
            }

            private void SetTooltip(string tooltipID)
            {
                if (tooltipTrigger != null)
                {
                    tooltipTrigger.OverrideLocaId(tooltipID);
                }
            }
        }

        /// <summary>
        /// Order matters, because SetReward stops at the first slot whose IsType matches.
        /// </summary>
        [SerializeField] private List<DisplayReward> rewardSettings = new();

        /// <summary>
        /// Set by TryUnlock so the quest check and unlock run only once.
        /// </summary>
        private bool playedUnlock;

        /// <summary>
        /// Stays empty unless the three-argument Initialize is used, and TryUnlock queries
        /// completion with it.
        /// </summary>
        private string objectiveID = string.Empty;

        /// <summary>
        /// Index of the last slot that matched. It keeps its old value, initially 0, when a reward
        /// matches nothing.
        /// </summary>
        private int index;

        /// <summary>
        /// Only the three-argument Initialize changes this, and the value persists for later Unlock
        /// calls.
        /// </summary>
        private bool playSfx = true;

        public virtual void Initialize(string objectiveID, ObjectiveReward reward, bool playSfx = true)
        {
            this.objectiveID = objectiveID;
            this.playSfx = playSfx;
            Initialize(reward);
        }

        public virtual void Initialize(ObjectiveReward reward)
        {
            DisableContainers();
            SetReward(reward);
        }

        public virtual void Initialize(ObjectiveReward[] rewards)
        {
            DisableContainers();

            // A null array leaves every slot hidden. Two rewards of the same category fill the
            // same slot, so the second overwrites the first.
            if (rewards != null)
            {
                for (int i = 0; i < rewards.Length; i++)
                {
                    SetReward(rewards[i]);
                }
            }
        }

        protected virtual void SetReward(ObjectiveReward reward)
        {
            // For example, with slots [Card, Title], an UnlockPlayerTitleReward fails at i=0 and
            // matches at i=1, so index becomes 1. A reward that matches nothing is not shown.
            for (int i = 0; i < rewardSettings.Count; i++)
            {
                if (rewardSettings[i].IsType(reward))
                {
                    index = i;

                    rewardSettings[i].SetRewardDetails(reward);

                    return;
                }
            }
        }

        public void EnableNavigation(bool state)
        {
            // Requires at least one configured slot. It acts only on the most recently matched
            // slot, not on every visible one.
            rewardSettings[index].EnableNavigation(state);
        }

        public void DisableContainers()
        {
            for (int i = 0; i < rewardSettings.Count; i++)
            {
                rewardSettings[i].Disable();
            }
        }

        public void TryUnlock()
        {
            if (!playedUnlock)
            {
                // Completion is looked up as a Quest objective.
                if (GlobalObjectiveManager.IsObjectiveCompleted(objectiveID, Objectives.ObjectiveType.Quest))
                {
                    // The flag is set before Unlock runs, so a later TryUnlock does nothing even
                    // if this Unlock is partial.
                    playedUnlock = true;
                    Unlock();
                }
            }
        }

        public void Unlock(bool vfx = true)
        {
            for (int i = 0; i < rewardSettings.Count; ++i)
            {
                if (vfx)
                {
                    // The clip plays once per visible slot. With two filled slots and vfx and
                    // playSfx both true, it sounds twice.
                    if (playSfx && rewardSettings[i].IsActive())
                    {
                        var clip = Configurations._configs.playerConfig.GetPlayerRewardEarnedClip(out float volume);
                        AudioSystem.Spawn2DSourceOneShot(clip, volume, AudioChannel.UI, true);
                    }

                    rewardSettings[i].SetUnlockVFX();
                }

                // Unlock elements are toggled for every slot, including hidden ones and when vfx
                // is false.
                rewardSettings[i].SetUnlockElements();
            }
        }

        public void UnlockDelayedSingle(float delay)
        {
            // The coroutine runs on the GameManager, so it is not stopped by deactivating this
            // object.
            GameManager._gameManager.StartCoroutine(UnlockDelaySingleRoutine(delay));
        }

        private IEnumerator UnlockDelaySingleRoutine(float delay)
        {
            // WaitForSeconds uses scaled time, so a time scale of 0 postpones the unlock.
            yield return new WaitForSeconds(delay);

            Unlock(true);
        }
    }
}
