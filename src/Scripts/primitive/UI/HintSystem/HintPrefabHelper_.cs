/*
 * Sits on a hint prefab, passes localization IDs to its title and text labels and forwards the
 * continue action to the global hint manager.
 */
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class PrefabHintHelper : MonoBehaviour
    {
        [SerializeField] private TMPLocalization titleLocalization;
        [SerializeField] private TMPLocalization textLocalization;

        public void SetText(string titleID, string textID)
        {
            titleLocalization.SetLoca(titleID);
            textLocalization.SetLoca(textID);
        }
        
        public void OnContinue()
        {
            GlobalHintManager.OnContinue();
        }
    }
}
