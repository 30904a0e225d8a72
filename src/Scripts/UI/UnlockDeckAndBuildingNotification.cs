/*
 * Shows the deck-unlock and building-unlock notifications. Each one fills the deck icon and
 * tooltip, spawns a preview icon for each unlocked building of the deck with a staggered appear
 * delay, builds the unlock text from the newly unlocked building names and then shows the
 * notification. Several deck unlocks are chained one after another through hide callbacks. A
 * building unlock tied to a deck progress element can wait until that element reports its correct
 * position, can tween it to an anchor, dissolves it before hiding and resets its progress
 * afterwards.
 */
using DG.Tweening;
using MyBox;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class UnlockDeckAndBuildingNotification : Notification
    {
        [Header("DECK / BUILDING UNLOCK NOTIFICATION")]
        [SerializeField] private Image deckIcon;
        [SerializeField] private TMPLocalization unlockLoca;
        [SerializeField] private RectTransform infoLayoutContainer;
        [SerializeField] private Transform[] buildingsPreviewContainers;
        [SerializeField] private PreviewIcon buildingsPreviewPrefab;
        [SerializeField] private TooltipTrigger deckTooltipTrigger;
        /// <summary>
        /// If this text holds a component loca tag, the building name is inserted into it;
        /// otherwise the building name is placed in front of it.
        /// </summary>
        [SerializeField] private string buildingUnlockedLocaId = "";
        [SerializeField] private string deckNotificationLocaId = "";
        [SerializeField] private string buildingNotificationLocaId = "";

        [SerializeField] private float appearAnimationDelayPerCard = 0.1f;
        [SerializeField] private bool animateDeckProgress;
        [SerializeField, ConditionalField(nameof(animateDeckProgress))] private RectTransform deckProgressAnchor;
        [SerializeField, ConditionalField(nameof(animateDeckProgress))] private float deckProgressMoveTime = 1f;
        [SerializeField, ConditionalField(nameof(animateDeckProgress))] private Ease deckProgressMoveEase = Ease.Linear;
        [SerializeField] private UnityEvent onDeckUnlockedEvent;
        [SerializeField] private UnityEvent onBuildingUnlockedEvent;
        /// <summary>
        /// When set, a building unlock waits for the deck progress element to report its correct
        /// position, unless the element is already at its first position.
        /// </summary>
        [SerializeField] private bool shouldWaitForCorrectProgressPositon = true;

        public string DeckNotificationLocaId => deckNotificationLocaId;
        public string BuildingNotificationLocaId => buildingNotificationLocaId;

        private int newCount = 0;

        /// <summary>
        /// Holds the most recent deck progress handler so it can be subscribed to
        /// onPositionIsCorrect; each building-unlock call through the data overload replaces it.
        /// </summary>
        System.Action manageDeckProgress = null;


        /// <summary>
        /// Shows the first deck and, when that notification hides, removes it from the list and
        /// recurses, so the caller's list is emptied along the way: [A, B] shows A, then B, then
        /// stops on the empty list.
        /// </summary>
        public void TriggerDeckUnlockNotifications(List<DeckType> newlyUnlockedDecks)
        {
            if (newlyUnlockedDecks.Count > 0)
            {
                ShowDeckUnlockNotification(newlyUnlockedDecks[0], () =>
                {
                    newlyUnlockedDecks.RemoveAt(0);
                    TriggerDeckUnlockNotifications(newlyUnlockedDecks);
                });
            }
        }

        public void ShowDeckUnlockNotification(UnlockDeckNotificationData data, System.Action onHideCallback = null)
        {
            ShowDeckUnlockNotification(data.newlyUnlockedDeck, onHideCallback);
        }

        /// <summary>
        /// Passes no list of newly unlocked buildings to ShowBuildingPreviews, so every building of
        /// the deck that is already unlocked is marked new and named in the unlock text.
        /// </summary>
        public void ShowDeckUnlockNotification(DeckType deckType, System.Action onHideCallback = null)
        {
            ActivateContent(true, null, true);

            Deck deck = Configurations._configs.decks.GetDeckByType(deckType);

            deckIcon.sprite = deck.Image;
            deckTooltipTrigger.OverrideLocaId(deck.TooltipLoca);
            string unlockedBuildingLocaID = ShowBuildingPreviews(deck, null);

            if (LocaTagTypeExtension.ContainsLocaTag(buildingUnlockedLocaId, LocaTagType.ComponentLocaTag))
            {
                LocaTag[] locaTags = new LocaTag[]
                {
                    new LocaTag()
                    {
                        locaID = unlockedBuildingLocaID,
                        locaTagType = LocaTagType.ComponentLocaTag
                    },
                };
                unlockLoca.SetLoca(buildingUnlockedLocaId, locaTags);
            }
            else
            {
                // A building loca id "farm" and unlock id "unlocked" give "farm unlocked", which
                // is then set as a single loca id.
                string unlockID = string.Format("{0} {1}", unlockedBuildingLocaID, buildingUnlockedLocaId);

                unlockLoca.SetLoca(unlockID);
            }

            // Comes after the icon and text are set, so the layout is rebuilt with their final
            // content before the notification shows.
            Helper.ForceRebuildLayout(infoLayoutContainer);

            ShowNotification(onHideCallback, null);

            onDeckUnlockedEvent?.Invoke();
        }



        /// <summary>
        /// Shows the building unlock directly, with no hide callback and without the deck progress
        /// handling of the data overload.
        /// </summary>
        public void TriggerBuildingUnlockNotification(DeckType deckType, int deckLevel,List<BuildingType> newlyUnlockedBuildings)
        {
            ShowBuildingUnlockNotification(deckType, deckLevel, newlyUnlockedBuildings, null);
        }

        public void ShowBuildingUnlockNotification(UnlockBuildingNotificationData data, System.Action onHideCallback = null)
        {
            DeckProgress deckProgress = Game.currentGame.gameMenu.GetDeckProgressByType(data.deckType);

            if (deckProgress != null)
            {
                manageDeckProgress = () => ManageDeckProgress(deckProgress, data, onHideCallback);

                // Defers through onPositionIsCorrect only when waiting is enabled and the element
                // is not yet at its first position; otherwise the handler runs right away.
                if (shouldWaitForCorrectProgressPositon && !deckProgress.isAtFirstPosition)
                {
                    deckProgress.onPositionIsCorrect += manageDeckProgress;
                }
                else
                {
                    manageDeckProgress();
                }
            }
            else
            {
                // No deck progress element exists for this deck, so the notification shows at
                // once, with no dissolve and no progress reset.
                ShowBuildingUnlockNotification(data.deckType, data.deckLevel, data.newlyUnlockedBuildings, onHideCallback);
            }
        }

        /// <summary>
        /// The dissolve plays through the before-hide callback. After hiding, the caller's callback
        /// runs first, and only then is the progress set to zero and checked again.
        /// </summary>
        private void ManageDeckProgress(DeckProgress deckProgress, UnlockBuildingNotificationData data, System.Action onHideCallback = null)
        {
            if (animateDeckProgress)
            {
                // Auto positioning stays off from the start of the tween until the notification
                // hides, when it is turned back on before the caller's callback runs.
                deckProgress.SetMovableAutoPosition(false);

                // The notification only appears once the move to the anchor completes, after
                // deckProgressMoveTime seconds with the configured ease.
                deckProgress.transform.DOMove(deckProgressAnchor.position, deckProgressMoveTime).SetEase(deckProgressMoveEase).OnComplete(() =>
                {
                    ShowBuildingUnlockNotification(data.deckType, data.deckLevel, data.newlyUnlockedBuildings, () =>
                    {
                        deckProgress.SetMovableAutoPosition(true);
                        onHideCallback?.Invoke();
                        deckProgress.SetProgressValue(0f);
                        deckProgress.CheckAndUpdateDeckProgress();
                    }, () =>
                    {
                        deckProgress.PlayDissolveAnimation();
                    });
                });
            }
            else
            {
                ShowBuildingUnlockNotification(data.deckType, data.deckLevel, data.newlyUnlockedBuildings, () =>
                {
                    onHideCallback?.Invoke();
                    deckProgress.SetProgressValue(0f);
                    deckProgress.CheckAndUpdateDeckProgress();
                }, () =>
                {
                    deckProgress.PlayDissolveAnimation();
                });
            }
        }

        public void ShowBuildingUnlockNotification(DeckType deckType, int deckLevel, List<BuildingType> newlyUnlockedBuildings, System.Action onHideCallback=null, System.Action onBeforeHideCallback = null)
        {
            ActivateContent(true, null, true);

            Deck deck = Configurations._configs.decks.GetDeckByType(deckType);

            deckIcon.sprite = deck.Image;
            deckTooltipTrigger.OverrideLocaId(deck.TooltipLoca);
            string unlockedBuildingLocaID = ShowBuildingPreviews(deck, newlyUnlockedBuildings);

            if (LocaTagTypeExtension.ContainsLocaTag(buildingUnlockedLocaId, LocaTagType.ComponentLocaTag))
            {
                LocaTag[] locaTags = new LocaTag[]
                {
                    new LocaTag()
                    {
                        locaID = unlockedBuildingLocaID,
                        locaTagType = LocaTagType.ComponentLocaTag
                    },
                };
                unlockLoca.SetLoca(buildingUnlockedLocaId, locaTags);
            }
            else
            {
                string unlockID = string.Format("{0} {1}", unlockedBuildingLocaID, buildingUnlockedLocaId);
                unlockLoca.SetLoca(unlockID);
            }

            Helper.ForceRebuildLayout(infoLayoutContainer);

            ShowNotification(onHideCallback, onBeforeHideCallback);

            onBuildingUnlockedEvent?.Invoke();
        }

        /// <summary>
        /// Builds the unlock text and starts a delayed preview for each deck building that is
        /// unlocked or newly unlocked. With a null list, "newly unlocked" equals "unlocked";
        /// otherwise only buildings in the list count as new.
        /// </summary>
        private string ShowBuildingPreviews(Deck deck, List<BuildingType> newlyUnlockedBuildings)
        {
            string unlockString = "";
            int newCount = 0;

            List<DeckBuilding> deckBuildings = deck.GetMainDeckWeightedBuildings(true);

            for (int i = 0; i < deckBuildings.Count; i++)
            {
                DeckBuilding deckBuilding = deckBuildings[i];
                Building building = Configurations._configs.buildings.GetBuildingByType(deckBuilding.buildingType);

                bool isUnlocked = building.IsUnlocked();
                bool isNewlyUnlocked = newlyUnlockedBuildings == null ? isUnlocked : newlyUnlockedBuildings.Contains(deckBuilding.buildingType);

                if (isUnlocked || isNewlyUnlocked)
                {
                    // Not awaited: every preview starts at once and waits its own delay of index
                    // times appearAnimationDelayPerCard. With 0.1 the fourth deck building appears
                    // at 0.3 s, and skipped locked buildings still use up a delay slot.
                    TaskHelper.LogExceptions(TaskHelper.WaitOrCancel(ShowBuildingPreviewWithDelay(building, deck, isNewlyUnlocked, i * appearAnimationDelayPerCard, i)));
                }

                // The first new building adds its loca id; each later one passes the accumulated
                // text through LocaDB.Get for the current language, then appends " & " and the
                // translated building name.
                if (isNewlyUnlocked)
                {
                    if (newCount > 0)
                    {
                        unlockString = Loca.LocaDB.Get(unlockString, Settings.CurrentSettings.currentLanguage);
                        unlockString += " & ";
                        unlockString += Loca.LocaDB.Get(building.BuildingLoca, Settings.CurrentSettings.currentLanguage);
                    }
                    else
                    {
                        unlockString += building.BuildingLoca;
                    }

                    newCount++;
                }
            }

            return unlockString;
        }

        /// <summary>
        /// Waits for the delay, then instantiates the preview into the container at the
        /// deck-building index, so buildingsPreviewContainers needs at least as many entries as the
        /// deck has buildings.
        /// </summary>
        private async Task ShowBuildingPreviewWithDelay(Building building, Deck deck, bool isNewlyUnlocked, float delay, int index)
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(delay));

            PreviewIcon previewIcon = Instantiate(buildingsPreviewPrefab, buildingsPreviewContainers[index]);
            previewIcon.SetTooltipLoca(building.TooltipLoca);
            previewIcon.SetImageAndBackgroundColor(building.Image, deck.Color, building.BuildingValue);
            if (isNewlyUnlocked) previewIcon.TriggerNewlyUnlockedEvent();
            previews.Add(previewIcon.gameObject);
        }
    }
}
