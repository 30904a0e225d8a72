/*
 * Shows one medal goal. The ranking picks a container by its enum value minus one, so a value of 1
 * selects container 0. The ranking's loca name and the required score are written, and only that
 * container stays active. A value past the array logs a warning and leaves the element unchanged.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;

namespace TerraScape.UI
{
    public class MedalGoalElement : MonoBehaviour
    {
        [SerializeField] private GameObject[] medalContainers;

        [SerializeField] private TMPLocalization medalLocaField;
        [SerializeField] private TextMeshProUGUI requiredScoreField;

        public void Initialize(MapRanking ranking, int requiredScore)
        {
            // An index of -1 passes the check below, sets the texts and leaves every container
            // inactive.
            int index = (int)ranking - 1;
            if(index >= medalContainers.Length)
            {
                Debug.LogWarning($"No Medal Container Defined For: {ranking}");
                return;
            }

            medalLocaField.SetLoca(Helper.ToLocaId(ranking));
            requiredScoreField.text = requiredScore.ToString();

            for (int i = 0; i < medalContainers.Length; i++)
            {
                if(index == i)
                {   // Activate Correct Container
                    medalContainers[i].SetActive(true);
                }
                else
                {   // Deactivate Other Containers
                    medalContainers[i].SetActive(false);
                }
            }
        }
    }
}
