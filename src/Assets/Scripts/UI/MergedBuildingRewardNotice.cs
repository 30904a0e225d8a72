/*
 * Shows a reward notice for a stack of deck buildings or extra cards, with count, name and image.
 * It can be placed once at a fixed position, or pinned to a world point that is converted to
 * canvas coordinates again every LateUpdate until StopAdjustingToCamMovement is called. It can
 * also redirect a DOTween animation to a target transform.
 */
using DG.Tweening;
using TerraScape.Configs;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.UI
{
    public class MergedBuildingRewardNotice : Notice
    {
        [SerializeField] DOTweenAnimation targetingDoTweenAnimation = null;
        Vector2 offset = Vector2.zero;
        Vector3 inworldPosition = Vector3.zero;
        bool adjustPoisitionToCamMovement = false;
        Camera mainCamera = null;
        float scaleFactor;
        /// <summary>
        /// LateUpdate runs after all Update calls, so the notice follows the camera's position for
        /// the current frame. The flag stays false until the world-pinned overload has stored a
        /// camera.
        /// </summary>
        private void LateUpdate()
        {
            if (adjustPoisitionToCamMovement)
            {
                UpdatePosition();
            }
        }

        #region Public

        public void ShowMergedBuildingNotice(Vector3 position)
        {
            transform.position = position;
        }
        public void ShowMergedBuildingNotice(Vector3 inworldPosition, Vector2 offset, Camera mainCamera, float scaleFactor)
        {
            this.inworldPosition = inworldPosition;
            this.offset = offset;
            this.mainCamera = mainCamera;
            this.scaleFactor = scaleFactor;
            UpdatePosition();
            adjustPoisitionToCamMovement = true;
        }

        void UpdatePosition()
        {
            Vector2 screenPoint = mainCamera.WorldToScreenPoint(inworldPosition);
            // The screen point is divided by the canvas scale factor before the offset is added.
            // For example, a screen x of 800 with scale factor 2 and offset x of 10 gives an
            // anchored x of 410.
            Vector2 newPoint = new Vector3(screenPoint.x / scaleFactor, screenPoint.y / scaleFactor); 
            newPoint.x += offset.x;
            newPoint.y += offset.y;
            (transform as RectTransform).anchoredPosition = newPoint;
        }

        public void SetDeckBuilding(BuildingStack deckBuilding)
        {
            Building building = Configurations._configs.buildings.GetBuildingByType(deckBuilding.buildingType);
            LocaTag[] customParams = new[] { new LocaTagStyle() { locaID = deckBuilding.count.ToString(), locaTagType = LocaTagType.Text },
                                             new LocaTagStyle() { locaID = building.BuildingLoca, locaTagType = LocaTagType.Name } };
            SetNoticeParams(customParams);
            // Uses the notice-specific image when one is set, and otherwise falls back to the
            // general image.
            SetNoticeSprite(building.NoticeImage != null ? building.NoticeImage : building.Image);
        }

        public void SetExtraCards(CardStack extraStack)
        {
            ExtraCard card = Configurations._configs.extraCards.GetExtraByType(extraStack.cardType);
            LocaTag[] customParams = new[] { new LocaTagStyle() { locaID = extraStack.count.ToString(), locaTagType = LocaTagType.Text },
                                             new LocaTagStyle() { locaID = card.CardLoca, locaTagType = LocaTagType.Name } };
            SetNoticeParams(customParams);
            SetNoticeSprite(card.NoticeImage != null ? card.NoticeImage : card.Image);
        }

        public void SetDotweenAnimationTarget(Transform target)
        {
            if(targetingDoTweenAnimation != null)
            {
                targetingDoTweenAnimation.endValueTransform = target;
            }
        }

        /// <summary>
        /// Leaves the notice at its last computed position; it does not follow the camera again
        /// until ShowMergedBuildingNotice is called with a camera.
        /// </summary>
        public void StopAdjustingToCamMovement()
        {
            adjustPoisitionToCamMovement = false;
        }
        #endregion
    }
}
