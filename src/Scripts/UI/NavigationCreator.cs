using System.Collections.Generic;
using UnityEngine.UI;

namespace TerraScape.UI
{
    /// <summary>
    /// Links selectables with explicit navigation: a column top to bottom, or rows of groups where left and right move within a row.
    /// </summary>
    public static class NavigationCreator
    {
        public static void GenerateVerticalNavigation(ref UnityEngine.UI.Selectable[] selectables)
        {
            for (int i = 0; i < selectables.Length; i++)
            {
                Navigation navigation = new Navigation
                {
                    mode = Navigation.Mode.Explicit,
                    selectOnUp = i > 0 ? selectables[i - 1] : null,
                    selectOnDown = i < selectables.Length - 1 ? selectables[i + 1] : null
                };
                selectables[i].navigation = navigation;
            }
        }

        /// <summary>
        /// Links the selectables that pass the validators (Default if none are given) top to bottom.
        /// </summary>
        public static void GenerateVerticalNavigationValidated(ref UnityEngine.UI.Selectable[] selectables, params NavigationValidator[] validators)
        {
            UnityEngine.UI.Selectable[] validSelectables = Validate(selectables, validators).ToArray();
            GenerateVerticalNavigation(ref validSelectables);
        }

        /// <summary>
        /// Links each group's selectables that pass the validators (Default if none are given) as a row, and the rows top to bottom,
        /// keeping the column where the row above or below has one; groups with no valid selectable are skipped.
        /// </summary>
        public static void GenerateVerticalNavigationValidated(ref SelectableGroup[] selectableGroups, params NavigationValidator[] validators)
        {
            List<SelectableGroup> rows = new List<SelectableGroup>();
            for (int i = 0; i < selectableGroups.Length; i++)
            {
                if (selectableGroups[i] == null || selectableGroups[i].Selectables == null)
                {
                    continue;
                }

                List<UnityEngine.UI.Selectable> validSelectables = Validate(selectableGroups[i].Selectables, validators);
                if (validSelectables.Count > 0)
                {
                    rows.Add(new SelectableGroup(validSelectables));
                }
            }
            for (int row = 0; row < rows.Count; row++)
            {
                List<UnityEngine.UI.Selectable> rowSelectables = rows[row].Selectables;
                for (int column = 0; column < rowSelectables.Count; column++)
                {
                    Navigation navigation = new Navigation
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnLeft = column > 0 ? rowSelectables[column - 1] : null,
                        selectOnRight = column < rowSelectables.Count - 1 ? rowSelectables[column + 1] : null,
                        selectOnUp = row > 0 ? rows[row - 1].GetSelectableOrLast(column) : null,
                        selectOnDown = row < rows.Count - 1 ? rows[row + 1].GetSelectableOrLast(column) : null
                    };
                    rowSelectables[column].navigation = navigation;
                }
            }
        }

        private static List<UnityEngine.UI.Selectable> Validate(IList<UnityEngine.UI.Selectable> selectables, NavigationValidator[] validators)
        {
            if (validators == null || validators.Length == 0)
            {
                validators = new[] { NavigationValidator.Default };
            }

            List<UnityEngine.UI.Selectable> validSelectables = new List<UnityEngine.UI.Selectable>();
            for (int i = 0; i < selectables.Count; i++)
            {
                if (IsValid(selectables[i], validators))
                {
                    validSelectables.Add(selectables[i]);
                }
            }
            return validSelectables;
        }

        private static bool IsValid(UnityEngine.UI.Selectable selectable, NavigationValidator[] validators)
        {
            if (selectable == null)
            {
                return false;
            }

            for (int i = 0; i < validators.Length; i++)
            {
                switch (validators[i])
                {
                    case NavigationValidator.Default:
                        if (!selectable.gameObject.activeInHierarchy || !selectable.IsInteractable())
                        {
                            return false;
                        }
                        break;
                    case NavigationValidator.IgnoreNoneNavigation:
                        if (selectable.navigation.mode == Navigation.Mode.None)
                        {
                            return false;
                        }
                        break;
                }
            }
            return true;
        }
    }
}
