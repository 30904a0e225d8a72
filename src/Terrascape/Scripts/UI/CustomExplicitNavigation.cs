using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class CustomExplicitNavigation : MonoBehaviour, ICustomExplicitNavigation
    {
        [Header("Custom Explicit Navigation")]
        [Space(5)]
        [SerializeField]
        private Selectable[] selectablesOnUp;
        [SerializeField]
        private Selectable[] selectablesOnDown;
        [SerializeField]
        private Selectable[] selectablesOnLeft;
        [SerializeField]
        private Selectable[] selectablesOnRight;

        public Selectable[] GetSelectablesOnRight()
        {
            return selectablesOnRight;
        }

        public Selectable[] GetSelectablesOnLeft()
        {
            return selectablesOnLeft;
        }

        public Selectable[] GetSelectablesOnUp()
        {
            return selectablesOnUp;
        }

        public Selectable[] GetSelectablesOnDown()
        {
            return selectablesOnDown;
        }
    }
}
