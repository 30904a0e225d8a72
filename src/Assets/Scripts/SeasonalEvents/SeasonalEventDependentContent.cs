/*
 * Once at Start, compares the active seasonal event with the configured type and, on a match,
 * switches two object lists on or off. When the types differ, nothing is changed and every listed
 * object keeps the active state it has in the scene.
 */
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.SeasonalEvents
{
    public class SeasonalEventDependentContent : MonoBehaviour
    {
        [Header("USE THIS COMPONENT ONLY IF NECESSARY\n& DISABLE ALL NON-DEFAULT OBBJEDCTS BY DEFAULT\n\nDo NOT use for default except when it should disbale smth")]
        [SerializeField, FormerlySerializedAs("specialEventType")] public SeasonalEventType seasonalEventType;
        [SerializeField] public GameObject[] enableIfSpecialEvent;
        [SerializeField] public GameObject[] disableIfSpecialEvent;

        private void Start()
        {
            // Reads CurrentSeasonalEventType, which already reports None when the player has
            // seasonal events disabled. The check runs only here, so later changes to the event or
            // the setting are not reflected.
            if ((SeasonalEventManager.Instance != null ? SeasonalEventManager.Instance.CurrentSeasonalEventType : SeasonalEventType.None) == seasonalEventType)
            {
                if (enableIfSpecialEvent != null)
                {
                    for (int i = 0; i < enableIfSpecialEvent.Length; i++)
                    {
                        enableIfSpecialEvent[i].SetActive(true);
                    }
                }

                if (disableIfSpecialEvent != null)
                {
                    for (int i = 0; i < disableIfSpecialEvent.Length; i++)
                    {
                        disableIfSpecialEvent[i].SetActive(false);
                    }
                }
            }
        }
    }
}
