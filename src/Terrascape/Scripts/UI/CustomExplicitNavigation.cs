/*
 * Holds four Inspector-assigned arrays of Selectables, one per direction, and returns them through
 * the ICustomExplicitNavigation getters.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class CustomExplicitNavigation : MonoBehaviour, ICustomExplicitNavigation
    {
        /// <summary>
        /// The Header and Space attributes only label and pad these fields in the Inspector.
        /// </summary>
        [Header("Custom Explicit Navigation")]
        [Space(5)]
        [SerializeField]
        private UnityEngine.UI.Selectable[] selectablesOnUp;
        [SerializeField]
        private UnityEngine.UI.Selectable[] selectablesOnDown;
        [SerializeField]
        private UnityEngine.UI.Selectable[] selectablesOnLeft;
        [SerializeField]
        private UnityEngine.UI.Selectable[] selectablesOnRight;

        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller that changes its entries
        /// changes this component's data.
        /// </summary>
        public UnityEngine.UI.Selectable[] GetSelectablesOnRight()
        {
            return selectablesOnRight;
        }

        public UnityEngine.UI.Selectable[] GetSelectablesOnLeft()
        {
            return selectablesOnLeft;
        }

        public UnityEngine.UI.Selectable[] GetSelectablesOnUp()
        {
            return selectablesOnUp;
        }

        public UnityEngine.UI.Selectable[] GetSelectablesOnDown()
        {
            return selectablesOnDown;
        }
    }
}
