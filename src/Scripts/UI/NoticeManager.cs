/*
 * Creates notice objects as children of this object's transform and places each one at a UI anchor
 * or world point shifted by a serialized offset. Callers reach the manager through the static
 * Instance. Awake sets Instance, and a scene search fills it when it is unset. Card-anchored
 * notices look up the card button in the current game menu, and they skip silently when no button
 * is found. Merged-building rewards are staggered by coroutines, each reward waiting one delay
 * step longer than the one before. Depending on a serialized switch, they appear either over their
 * card or at the formation's center in the world.
 */
using MyBox;
using System.Collections;
using TerraScape.Animations;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.UI
{
    public class NoticeManager : MonoBehaviour
    {
        /// <summary>
        /// showMedalNotice gates ShowMedalNotice completely; when it is false, no medal notice is
        /// ever created.
        /// </summary>
        [Header("MedalNotice")]
        [SerializeField] bool showMedalNotice;
        [SerializeField] MedalNotice medalNoticePrefab;
        /// <summary>
        /// For every Vector2 offset in this class, only x and y are added to the anchor position,
        /// so the anchor's z is kept.
        /// </summary>
        [SerializeField] Vector2 medalNoticeOffset;

        [Header("TierNotice")]
        [SerializeField] TierNotice tierNoticePrefab;

        [Header("DeckSelectionSlot & ExtraSelectionSlot")]
        [SerializeField] DeckSelectionSlotNotice deckSelectionSlotPrefab;
        [SerializeField] Vector2 deckSelectionSlotOffset;
        [SerializeField] ExtraSelectionSlotNotice extraSelectionSlotPrefab;
        [SerializeField] Vector2 extraSelectionSlotOffset;
        /// <summary>
        /// Seconds that ShowExtraSelectionSlotNoticeWithDelay waits before spawning the extra
        /// selection slot notice.
        /// </summary>
        [SerializeField] float extraSelectionDelayIfNewDeckSlotSelection;

        /// <summary>
        /// Delay step in seconds for ShowMergedBuildingNotice: the nth reward waits n-1 steps,
        /// counting building rewards first and then extra cards.
        /// </summary>
        [SerializeField] float extraCardDelayIfMultipleDifferent;

        [Header("MergedBuildingRewardNotice")]
        [SerializeField][Tooltip("Otherwise its spawned at the card position")] bool showOverMergedBuilding;
        /// <summary>
        /// FormerlySerializedAs lets Unity load values that were saved under the old field names.
        /// </summary>
        [FormerlySerializedAs("mergedBuildingRewardNoticePrefab")][SerializeField] MergedBuildingRewardNotice mergedBuildingRewardNoticeUIPrefab;
        [FormerlySerializedAs("mergedBuildingRewardOffset")][SerializeField] Vector2 mergedBuildingRewardUIOffset;
        [SerializeField] MergedBuildingRewardNotice mergedBuildingRewardNoticeInworldPrefab;
        [SerializeField] Vector2 mergedBuildingRewardInworldOffset;
        /// <summary>
        /// Applies only to in-world notices, and only when the matching card button exists in the
        /// game menu.
        /// </summary>
        [SerializeField] bool setCardAsTargetForInworldNotice;

        [Header("RecycleNotice")]
        [SerializeField] RecycleNotice recycleNoticePrefab;

        [Header("Other")]
        [SerializeField] Canvas gameMenuCanvas;
        /// <summary>
        /// Caches Camera.main; the getter queries again whenever the cache compares equal to null,
        /// which in Unity also covers a destroyed camera.
        /// </summary>
        Camera _mainCamera;
        Camera mainCamera
        {
            get
            {
                if (_mainCamera == null)
                {
                    _mainCamera = Camera.main;
                }
                return _mainCamera;
            }
        }

        static NoticeManager instance;
        /// <summary>
        /// Returns the object assigned in Awake; if none is assigned or it was destroyed, it
        /// returns a FindObjectOfType result, which is null when the scene has no NoticeManager.
        /// </summary>
        public static NoticeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<NoticeManager>();
                }
                return instance;
            }
        }
        /// <summary>
        /// Awake overwrites instance unconditionally, so if several managers exist, the last one to
        /// wake becomes Instance.
        /// </summary>
        void Awake()
        {
            instance = this;
        }

        #region MedalNotice

        public void ShowMedalNotice(MapRanking ranking)
        {
            if (!showMedalNotice)
            {
                return;
            }

            // A null marker means the menu has none for this ranking, and then nothing is spawned.
            ProgressBarMarker medalMarker = Game.currentGame.gameMenu.GetMedalMarker(ranking);

            if (medalMarker != null)
            {
                // Uses the marker's world-space position shifted by medalNoticeOffset.
                Vector3 position = medalMarker.rectTransform.position;
                position.x += medalNoticeOffset.x;
                position.y += medalNoticeOffset.y;
                MedalNotice notice = Instantiate(medalNoticePrefab, transform);
                notice.ShowMedalNotice(position, ranking);
            }
        }

        #endregion

        #region TierNotice

        public void ShowTierNotice(TierType tierType)
        {
            // The tier notice receives no position; it is spawned under this transform and given
            // only the tier type.
            TierNotice tierNotice = Instantiate(tierNoticePrefab, transform);
            tierNotice.ShowTierNotice(tierType);
        }

        #endregion

        #region DeckSelectionSlot

        public void ShowDeckSelectionSlotNotice(RectTransform anchorTransfrom)
        {
            // anchorTransfrom must be non-null; its world position plus deckSelectionSlotOffset
            // becomes the notice position.
            Vector3 position = anchorTransfrom.position;
            position.x += deckSelectionSlotOffset.x;
            position.y += deckSelectionSlotOffset.y;
            DeckSelectionSlotNotice notice = Instantiate(deckSelectionSlotPrefab, transform);
            notice.ShowDeckSelectionSlotNotice(position);
        }


        public void ShowExtraSelectionSlotNotice(RectTransform anchorTransfrom)
        {
            Vector3 position = anchorTransfrom.position;
            position.x += extraSelectionSlotOffset.x;
            position.y += extraSelectionSlotOffset.y;
            // Uses its own prefab and offset but goes through the same ShowDeckSelectionSlotNotice
            // call as the deck slot notice.
            ExtraSelectionSlotNotice notice = Instantiate(extraSelectionSlotPrefab, transform);
            notice.ShowDeckSelectionSlotNotice(position);
        }

        public void ShowExtraSelectionSlotNoticeWithDelay(RectTransform anchorTransfrom)
        {
            // The delay is read when the coroutine starts; Unity stops the coroutine if this
            // object is deactivated or destroyed first, and then no notice appears.
            StartCoroutine(ShowExtraSelectionSlotNoticeDelayed(anchorTransfrom, extraSelectionDelayIfNewDeckSlotSelection));
        }

        IEnumerator ShowExtraSelectionSlotNoticeDelayed(RectTransform anchorTransfrom, float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowExtraSelectionSlotNotice(anchorTransfrom);
        }

        #endregion

        #region MergedBuildingRewardNotice

        public void ShowMergedBuildingNotice(MergedBuilding mergedBuilding, MergedBuildingFormationOnMap formationOnMap, Vector3 mergedBuildingCenterPosition)
        {
            // extraDelay keeps growing across both loops. For example, with a step of 0.25, two
            // building rewards and one extra card get delays 0, 0.25 and 0.5.
            float extraDelay = 0f;
            foreach (var building in mergedBuilding.BuildingReward)
            {
                if (showOverMergedBuilding)
                {
                    StartCoroutine(ShowMergedBuildingNoticeInWorldDelayed(building, formationOnMap, mergedBuildingCenterPosition, extraDelay));
                }
                else
                {
                    // Only the first reward has zero delay. In card mode it is deferred by one
                    // frame, while in-world it still goes through WaitForSeconds with zero
                    // seconds.
                    if (extraDelay > 0)
                    {
                        StartCoroutine(ShowMergedBuildingNoticeAtCardDelayed(building, extraDelay));
                    }
                    else
                    {
                        StartCoroutine(ShowMergedBuildingNoticeAtCardInNextFrame(building));
                    }
                }
                extraDelay += extraCardDelayIfMultipleDifferent;
            }

            // Extra card rewards continue the delay sequence where the building rewards stopped.
            foreach (var extraCard in mergedBuilding.ExtraCardReward)
            {
                if (showOverMergedBuilding)
                {
                    StartCoroutine(ShowMergedBuildingNoticeInWorldDelayed(extraCard, formationOnMap, mergedBuildingCenterPosition, extraDelay));
                }
                else
                {
                    if (extraDelay > 0)
                    {
                        StartCoroutine(ShowMergedBuildingNoticeAtCardDelayed(extraCard, extraDelay));
                    }
                    else
                    {
                        StartCoroutine(ShowMergedBuildingNoticeAtCardInNextFrame(extraCard));
                    }
                }
                extraDelay += extraCardDelayIfMultipleDifferent;
            }
        }

        IEnumerator ShowMergedBuildingNoticeAtCardInNextFrame(BuildingStack building)
        {
            // yield return 0 resumes on the next frame, so the card button lookup happens one
            // frame after the call.
            yield return 0;
            ShowMergedBuildingNoticeAtCard(building);
        }

        IEnumerator ShowMergedBuildingNoticeAtCardDelayed(BuildingStack building, float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowMergedBuildingNoticeAtCard(building);
        }

        IEnumerator ShowMergedBuildingNoticeAtCardInNextFrame(CardStack extras)
        {
            yield return 0;
            ShowMergedBuildingNoticeAtCard(extras);
        }

        IEnumerator ShowMergedBuildingNoticeAtCardDelayed(CardStack extras, float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowMergedBuildingNoticeAtCard(extras);
        }

        /// <summary>
        /// Finds the building card by type, spawns the UI notice there, and attaches the
        /// BuildingStack; if no button matches, nothing is spawned.
        /// </summary>
        void ShowMergedBuildingNoticeAtCard(BuildingStack deckBuilding)
        {
            CardButton cardButton = Game.currentGame.gameMenu.GetBuildingButtonCardByType(deckBuilding.buildingType);

            if (cardButton != null)
            {
                MergedBuildingRewardNotice mergedBuilding = ShowMergedBuildingNoticeAtCard(cardButton);
                mergedBuilding.SetDeckBuilding(deckBuilding);
            }
        }

        /// <summary>
        /// Same as the building variant, but looks up the extra card by cardType and attaches the
        /// CardStack.
        /// </summary>
        void ShowMergedBuildingNoticeAtCard(CardStack extraStack)
        {
            CardButton cardButton = Game.currentGame.gameMenu.GetExtraButtonCardByType(extraStack.cardType);

            if (cardButton != null)
            {
                MergedBuildingRewardNotice mergedBuilding = ShowMergedBuildingNoticeAtCard(cardButton);
                mergedBuilding.SetExtraCards(extraStack);
            }
        }

        /// <summary>
        /// Starts from the card button's position, then replaces it with its Draggable's dropSlot
        /// position when the button has a Draggable component; dropSlot is expected to be set in
        /// that case.
        /// </summary>
        MergedBuildingRewardNotice ShowMergedBuildingNoticeAtCard(CardButton cardButton)
        {
            Vector3 position = cardButton.transform.position;

            Draggable cardDraggable = cardButton.GetComponent<Draggable>();
            if (cardDraggable != null)
            {
                position = cardDraggable.dropSlot.transform.position;
            }

            position.x += mergedBuildingRewardUIOffset.x;
            position.y += mergedBuildingRewardUIOffset.y;
            MergedBuildingRewardNotice notice = Instantiate(mergedBuildingRewardNoticeUIPrefab, transform);
            notice.ShowMergedBuildingNotice(position);
            return notice;
        }

        /// <summary>
        /// Spawns at the formation center, attaches the building, and then optionally points the
        /// notice's animation at the building card button.
        /// </summary>
        void ShowMergedBuildingNoticeInWorld(BuildingStack deckBuilding, MergedBuildingFormationOnMap formationOnMap, Vector3 mergedBuildingCenterPosition)
        {
            MergedBuildingRewardNotice rewardNotice = ShowMergedBuildingNoticeInWorld(formationOnMap, mergedBuildingCenterPosition);
            rewardNotice.SetDeckBuilding(deckBuilding);

            if (setCardAsTargetForInworldNotice)
            {
                CardButton cardButton = Game.currentGame.gameMenu.GetBuildingButtonCardByType(deckBuilding.buildingType);

                if (cardButton != null)
                {
                    rewardNotice.SetDotweenAnimationTarget(cardButton.transform);
                }
            }
        }

        IEnumerator ShowMergedBuildingNoticeInWorldDelayed(BuildingStack deckBuilding, MergedBuildingFormationOnMap formationOnMap, Vector3 mergedBuildingCenterPosition, float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowMergedBuildingNoticeInWorld(deckBuilding, formationOnMap, mergedBuildingCenterPosition);
        }

        void ShowMergedBuildingNoticeInWorld(CardStack extraStack, MergedBuildingFormationOnMap formationOnMap, Vector3 mergedBuildingCenterPosition)
        {
            MergedBuildingRewardNotice rewardNotice = ShowMergedBuildingNoticeInWorld(formationOnMap, mergedBuildingCenterPosition);
            rewardNotice.SetExtraCards(extraStack);

            if (setCardAsTargetForInworldNotice)
            {
                CardButton cardButton = Game.currentGame.gameMenu.GetExtraButtonCardByType(extraStack.cardType);

                if (cardButton != null)
                {
                    rewardNotice.SetDotweenAnimationTarget(cardButton.transform);
                }
            }
        }

        IEnumerator ShowMergedBuildingNoticeInWorldDelayed(CardStack extraStack, MergedBuildingFormationOnMap formationOnMap, Vector3 mergedBuildingCenterPosition, float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowMergedBuildingNoticeInWorld(extraStack, formationOnMap, mergedBuildingCenterPosition);
        }

        MergedBuildingRewardNotice ShowMergedBuildingNoticeInWorld(MergedBuildingFormationOnMap formationOnMap, Vector3 mergedBuildingCenterPosition)
        {
            // Vector3.zero from the caller means the center is computed here as the average of the
            // center cell and its qualifying neighbor cells.
            if (mergedBuildingCenterPosition == Vector3.zero)
            {
                Vector3 centerPositionTotal = formationOnMap.centerCell.Position;
                // Starts at 1 because the center cell is already in the total, so the division
                // never divides by zero. For example, a center at (0,0,0) with qualifying
                // neighbors at (2,0,0) and (0,0,2) averages to (2,0,2)/3.
                int validBlockers = 1;
                foreach (HexDirection blockerDirection in System.Enum.GetValues(typeof(HexDirection)))
                {
                    // A direction counts only if the outer element at that direction's index
                    // passes IsValidElement with the configured valid blockers and the center cell
                    // returns a neighbor there.
                    if (formationOnMap.formation.outerElements[(int)blockerDirection].IsValidElement(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations))
                    {
                        var neighborCell = formationOnMap.centerCell.GetNeighbor(blockerDirection);
                        if (neighborCell != null)
                        {
                            centerPositionTotal += neighborCell.Position;
                            validBlockers++;
                        }
                    }
                }
                centerPositionTotal /= validBlockers;
                mergedBuildingCenterPosition = centerPositionTotal;
            }

            // The canvas scale factor goes to the notice together with the world position, the
            // in-world offset and the camera.
            float scale = gameMenuCanvas.scaleFactor;

            MergedBuildingRewardNotice notice = Instantiate(mergedBuildingRewardNoticeInworldPrefab, transform);
            notice.ShowMergedBuildingNotice(mergedBuildingCenterPosition, mergedBuildingRewardInworldOffset, mainCamera, scale);
            return notice;
        }

        #endregion

        #region Recycling Card Reward

        /// <summary>
        /// Does nothing when no building card button matches; otherwise it sets the points after
        /// spawning.
        /// </summary>
        public void ShowRecyclingNoticeAtCard(BuildingType buildingType, int points)
        {
            CardButton cardButton = Game.currentGame.gameMenu.GetBuildingButtonCardByType(buildingType);

            if (cardButton != null)
            {
                RecycleNotice recycle = ShowRecyclingNoticeAtCard(cardButton);
                recycle.SetPoints(points);
            }
        }

        /// <summary>
        /// Same as the building overload, but looks the button up by extra card type.
        /// </summary>
        public void ShowRecyclingNoticeAtCard(ExtraCardType cardType, int points)
        {
            CardButton cardButton = Game.currentGame.gameMenu.GetExtraButtonCardByType(cardType);

            if (cardButton != null)
            {
                RecycleNotice recycle = ShowRecyclingNoticeAtCard(cardButton);
                recycle.SetPoints(points);
            }
        }

        /// <summary>
        /// Uses the same positioning as the merged-building UI notice, including
        /// mergedBuildingRewardUIOffset, but spawns the recycle prefab.
        /// </summary>
        RecycleNotice ShowRecyclingNoticeAtCard(CardButton cardButton)
        {
            Vector3 position = cardButton.transform.position;

            Draggable cardDraggable = cardButton.GetComponent<Draggable>();
            if (cardDraggable != null)
            {
                position = cardDraggable.dropSlot.transform.position;
            }

            position.x += mergedBuildingRewardUIOffset.x;
            position.y += mergedBuildingRewardUIOffset.y;
            RecycleNotice notice = Instantiate(recycleNoticePrefab, transform);
            notice.ShowMergedBuildingNotice(position);
            return notice;
        }

        #endregion
    }
}
