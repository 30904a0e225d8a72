/*
 * Moves this panel to a given point and shows just one of four corner arrows, picked by
 * ArrowDirection.
 */
using TMPro;
using UnityEngine;

namespace TerraScape.UI
{
    public class StartChallengePanel : Panel
    {
        public enum ArrowDirection { NE, SE, SW, NW }

        [SerializeField] GameObject arrowNE = default;
        [SerializeField] GameObject arrowSE = default;
        [SerializeField] GameObject arrowSW = default;
        [SerializeField] GameObject arrowNW = default;
       
        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// Each arrow is set from its own equality test, so the old arrow is hidden as part of the
        /// same call.
        /// </summary>
        public void SetArrows(ArrowDirection direction)
        {
            arrowNE.SetActive(direction == ArrowDirection.NE);
            arrowSE.SetActive(direction == ArrowDirection.SE);
            arrowSW.SetActive(direction == ArrowDirection.SW);
            arrowNW.SetActive(direction == ArrowDirection.NW);
        }

    }
}
