/*
 * Completes as soon as the objective dialog panel closes. Initialize subscribes to the panel's
 * onClose, and the handler sets LastValue and Progress to requiredAmount, which GetCurrentValue
 * then reports. If no panel is found, nothing subscribes and the counter never advances.
 */
using TerraScape.Loca;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class CloseDialogCounter : ObjectiveCounter, IGroupDescription
    {
        public string GetGroup => "UI/";

        public override ObjectiveCounter Initialize()
        {
            if (UiManager.TryGetPanel<ObjectiveDialogPanel>(out var diaLogPanel))
            {
                diaLogPanel.onClose += this.OnCloseDialog;
            }
            return base.Initialize();
        }
        private void OnCloseDialog()
        {
            LastValue = requiredAmount;
            Progress = requiredAmount;
        }

        protected override int GetCurrentValue()
        {
            return LastValue;
        }
    }
}
