/*
 * Writes the value of one global statistic into a text field once, at Start. Later changes are not
 * shown, and nothing happens without a text field.
 */
using TerraScape.Configs;
using TerraScape.Objectives;
using TMPro;
using UnityEngine;

namespace TerraScape.UI
{
    public class GlobalStatsDisplay : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI textField = null;

        [SerializeField]
        private GlobalStatType globalStatType;

        private void Start()
        {
            if (textField != null)
            {
                int value = GlobalStatsTracker.GetValue(globalStatType);

                textField.text = value.ToString();
            }
        }
    }
}
