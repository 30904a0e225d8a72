/*
 * When an objective is created, opens the objective dialog panel with the configured localisation
 * id and optional sprite; if UiManager has no such panel, nothing happens.
 */
using TerraScape.GameEvents;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class ShowDialogPanelCreation : ObjectiveCreation, IGroupDescription
    {
        [SerializeField] private string locaId = string.Empty;
        [SerializeField] Sprite optionalSprite;

        public string GetGroup => "UI/";

        public override void OnCreate(BaseObjective baseObjective)
        {
            if (UiManager.TryGetPanel<ObjectiveDialogPanel>(out var dialogPanel))
            {
                dialogPanel.Open(locaId, optionalSprite);
            }
        }
    }
}
