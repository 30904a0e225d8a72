/*
 * Finds the Selectable components under this GameObject once, on first request, and caches them in
 * a field that later calls reuse without refreshing. With onlyInteractables set, the cache keeps
 * only those interactable at that first moment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class MultiSelectable : MonoBehaviour
    {
        [SerializeField]
        private bool onlyInteractables;

        private UnityEngine.UI.Selectable[] selectables;

        public bool HasNoneInteractables()
        {
            // The loop reads the field directly, so the cache must be filled first.
            if (selectables == null)
            {
                GetSelectables();
            }

            // Returns true at the first cached entry that is not interactable; an empty array
            // gives false.
            for (int i = 0; i < selectables.Length; i++)
            {
                if (!selectables[i].interactable)
                {
                    return true;
                }
            }
            return false;
        }

        public UnityEngine.UI.Selectable[] GetSelectables()
        {
            if (selectables != null)
            {
                return selectables;
            }
            selectables = GetComponentsInChildren<UnityEngine.UI.Selectable>();
            if (onlyInteractables)
            {
                var list = new List<UnityEngine.UI.Selectable>( selectables );
                // Walks backwards so RemoveAt only shifts entries already checked; with five
                // items, removing index 3 leaves 0–2 in place.
                for (int i = selectables.Length - 1; i >= 0; i--)
                {
                    if (!list[i].interactable)
                    {
                        list.RemoveAt(i);
                        continue;
                    }
                }
                selectables = list.ToArray();
            }
            return selectables;
        }

        public int GetSelectableCount()
        {
            return GetSelectables().Length;
        }

        public bool ContainsSelectable(UnityEngine.UI.Selectable selectable)
        {
            // This local hides the field and makes sure the cache is built.
            var selectables = GetSelectables();
            for (int i = 0; i < selectables.Length; i++)
            {
                if (selectable == selectables[i])
                    return true;
            }
            return false;
        }
    }
}
