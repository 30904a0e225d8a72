/*
 * Keeps an on-screen marker for one hex cell inside the edges of PositionHintPanel. Initialize
 * stores the cell and turns the panel's Width, Height and ScaleFactor into pixel ranges.
 * SetCellPosition clamps the cell's screen position into the inner range and shows the content
 * only when the cell lies near or past the screen edge. It also turns the optional rotating object
 * toward the cell. hintCount is a counter that callers raise and lower through the two count
 * methods.
 */
using TerraScape.Map;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class PositionHint: MonoBehaviour
    {
        [SerializeField] int pixelsOffsetX = 50, pixelsOffsetY = 50;
        [SerializeField] int showFromBorderOffsetX = 10, showFromBorderOffsetY = 10;
        [SerializeField] GameObject content;
        [SerializeField] GameObject rotatingGameObject;

        private Vector2 minAndMaxXPosition, minAndMaxYPosition, centerPosition, notVisibleRangeX, notVisibleRangeY;

        HexCell hexCell;

        int hintCount;

        public void Initialize(HexCell hexCell)
        {
            this.hexCell = hexCell;
            SetReferences();
            hintCount = 1;
        }
        /// <summary>
        /// Offsets are scaled by ScaleFactor: with Width 1920, ScaleFactor 1 and pixelsOffsetX 50,
        /// the x range is 50 to 1870. Panel size is read only here, so these ranges keep the values
        /// they had at Initialize.
        /// </summary>
        private void SetReferences()
        {
            minAndMaxXPosition = new Vector2(0f + pixelsOffsetX * PositionHintPanel.Instance.ScaleFactor, PositionHintPanel.Instance.Width - pixelsOffsetX * PositionHintPanel.Instance.ScaleFactor);
            minAndMaxYPosition = new Vector2(0f + pixelsOffsetY * PositionHintPanel.Instance.ScaleFactor, PositionHintPanel.Instance.Height - pixelsOffsetY * PositionHintPanel.Instance.ScaleFactor);
            centerPosition = new Vector2(PositionHintPanel.Instance.Width/2f, PositionHintPanel.Instance.Height/2f);

            notVisibleRangeX = new Vector2(0f + showFromBorderOffsetX * PositionHintPanel.Instance.ScaleFactor, PositionHintPanel.Instance.Width - showFromBorderOffsetX * PositionHintPanel.Instance.ScaleFactor);
            notVisibleRangeY = new Vector2(0f + showFromBorderOffsetY * PositionHintPanel.Instance.ScaleFactor,  PositionHintPanel.Instance.Height - showFromBorderOffsetY * PositionHintPanel.Instance.ScaleFactor);
        }

        public int IncreaseHintCount()
        {
            // The counter has no bound in either direction; each call returns the value after the
            // change.
            hintCount++;
            return hintCount;
        }

        public int DecreaseHintCount()
        {
            hintCount--;
            return hintCount;
        }

        /// <summary>
        /// Until Initialize has run, every range is zero, so any position clamps to (0,0).
        /// </summary>
        public void SetCellPosition(Vector3 worldPosition,Vector2 screenSpacePosition)
        {
            Vector2 clampedScreenSpacePosition = GetClampedScreenSpacePosition(screenSpacePosition);
            transform.position = clampedScreenSpacePosition;

            // Visibility uses the unclamped position: on a 1920-wide panel with
            // showFromBorderOffsetX 10, x = 1000 (with y also inside its range) hides the content,
            // while x = 2000 shows it at the clamped x of 1870.
            bool iconActive = GetIconActiveDependingOnPosition(screenSpacePosition);
            
            content.SetActive(iconActive);

            if(iconActive && rotatingGameObject != null)
            {
                Quaternion rot = GetRotation(clampedScreenSpacePosition);
                rotatingGameObject.transform.rotation = rot;
            }
        }

        Vector2 GetClampedScreenSpacePosition(Vector2 screenSpacePosition)
        {
            Vector2 clampedScreenSpacePosition;
            clampedScreenSpacePosition.x = Mathf.Clamp(screenSpacePosition.x, minAndMaxXPosition.x, minAndMaxXPosition.y);
            clampedScreenSpacePosition.y = Mathf.Clamp(screenSpacePosition.y, minAndMaxYPosition.x, minAndMaxYPosition.y);

            return clampedScreenSpacePosition;
        }

        Quaternion GetRotation(Vector2 clampedScreenSpacePosition)
        {
            // Direction from the screen centre to the marker: with centre (960, 540) and marker
            // (1870, 540) it is (910, 0), and rotating up onto it turns the object to point right.
            Vector2 dir = clampedScreenSpacePosition - centerPosition;

            Quaternion targetRot = Quaternion.FromToRotation(Vector2.up, dir);

            return targetRot;
        }

        /// <summary>
        /// The comparisons are strict, so a position exactly on the border line counts as outside
        /// and shows the icon.
        /// </summary>
        bool GetIconActiveDependingOnPosition(Vector2 screenSpacePosition)
        {
            return !(screenSpacePosition.x > notVisibleRangeX.x &&
            screenSpacePosition.x < notVisibleRangeX.y &&
            screenSpacePosition.y > notVisibleRangeY.x &&
            screenSpacePosition.y < notVisibleRangeY.y);
        }

        /// <summary>
        /// hexCell is set only by Initialize, so this needs Initialize to have run first.
        /// </summary>
        public void FocusCell()
        {
            HexMapCamera.FocusStatic(hexCell.Position);
        }
    }
}
