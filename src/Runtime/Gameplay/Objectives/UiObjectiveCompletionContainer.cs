/*
 * Builds the display element for one ObjectiveCompletion. Initialize checks the settings in array
 * order, and the first entry whose displayType matches the completion's DisplayType instantiates
 * its prefab under this transform and initializes it. If no entry matches, nothing is created.
 */
using System;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class UiObjectiveCompletionContainer : MonoBehaviour
    {
        [Serializable]
        private sealed class UiCompletionSettings : ISerializationCallbackReceiver
        {
            [SerializeField] [HideInInspector] private string name = string.Empty;
            [SerializeField] private CompletionDisplayType displayType = CompletionDisplayType.BuildingCard;
            [SerializeField] private GameObject completionElementPrefab;

            /// <summary>
            /// Returns true only after it has created an element, which lets Initialize stop at the
            /// first match.
            /// </summary>
            public bool CreateIfType(ObjectiveCompletion completion, Transform parent)
            {
                if (IsType(completion))
                {
                    CreateElement(completion, parent);

                    return true;
                }

                return false;
            }

            public bool IsType(ObjectiveCompletion completion)
            {
                return displayType == completion.DisplayType;
            }
            public void CreateElement(ObjectiveCompletion completion, Transform parent)
            {
                // The UiObjectiveCompletionElement is looked up on the instantiated prefab's root
                // object.
                var instance = Instantiate(completionElementPrefab, parent).GetComponent<UiObjectiveCompletionElement>();

                instance?.Initialize(completion);
            }

            public void OnBeforeSerialize()
            {

            }

            public void OnAfterDeserialize()
            {

            }
        }

        [SerializeField] private UiCompletionSettings[] settings;

        public void Initialize(ObjectiveCompletion completion)
        {
            // If several entries share a display type, the earliest one in the array wins.
            for (int i = 0; i < settings.Length; i++)
            {
                if (settings[i].CreateIfType(completion, transform))
                {
                    break;
                }
            }
        }
    }
}
