/*
 * Keeps a list of UIReferenceHelper components and returns the first one whose element type
 * matches a request, falling back to the DefaultCenter entry when that type is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class HintPositionHelper : MonoBehaviour
    {
        [SerializeField] List<UIReferenceHelper> uiReferenceHelpers = new List<UIReferenceHelper>();

        public void AddUiReferenceHelper(UIReferenceHelper uIReferenceHelper)
        {
            // Skips a reference already in the list, so repeated registration keeps a single
            // entry.
            if (!uiReferenceHelpers.Contains(uIReferenceHelper))
            {
                uiReferenceHelpers.Add(uIReferenceHelper);
            }
        }

        public UIReferenceHelper GetUIReferenceHelperByType(UIReferenceHelper.UiElementType type)
        {
            for (int i = 0; i < uiReferenceHelpers.Count; i++)
            {
                if (uiReferenceHelpers[i].GetUiElementType == type)
                {
                    return uiReferenceHelpers[i];
                }
            }

            Debug.LogError("UI Reference Helper does not exist - using default position as fallback");
            // Stops when DefaultCenter itself is missing, so the fallback cannot recurse
            // endlessly; callers then receive null.
            if (type == UIReferenceHelper.UiElementType.DefaultCenter)
            {
                return null;
            }
            return GetUIReferenceHelperByType(UIReferenceHelper.UiElementType.DefaultCenter); //Fallback
        }
    }
}
