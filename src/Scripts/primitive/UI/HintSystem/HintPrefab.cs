/*
 * A hint that, when triggered, instantiates its prefab under the current game's menu and fills the
 * prefab's title and text from localization IDs. It destroys that instance when the hint
 * completes. Initialize hooks both handlers onto the base hint's events before signalling that
 * initialization is complete.
 */
using MyBox;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class PrefabHint : Hint
    {
        [SerializeField] private GameObject hintPrefab;
        [SerializeField] private string titleLocaID = string.Empty;
        [SerializeField] private string textLocaID = string.Empty;
        
        private PrefabHintHelper hint;
        
        public override void Initialize()
        {
            base.Initialize();
            
            onTrigger += TriggerAction;
            onComplete += CompleteAction;

            onInitializationComplete?.Invoke();
        }
        
        private void TriggerAction()
        {
            hint = Instantiate(hintPrefab, Game.currentGame.gameMenu.transform).GetComponent<PrefabHintHelper>();
            hint.SetText(titleLocaID, textLocaID);
        }
        
        private void CompleteAction()
        {
            Destroy(hint.gameObject);
        }
    }
}
