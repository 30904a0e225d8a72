/*
 * On completion, opens the objective dialog panel with a localization ID and an optional sprite.
 * If the UI manager has no such panel, nothing happens.
 */
using TerraScape.Audio;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Objectives
{
	public class ShowDialogPanelCompletion : ObjectiveCompletion, IGroupDescription
	{
        [SerializeField]
        string locaId = string.Empty;
        [SerializeField]
        Sprite optionalSprite;

        public string GetGroup => "UI/";

        public override void OnComplete()
        {
            if (UiManager.TryGetPanel<ObjectiveDialogPanel>(out var panel))
            {
                panel.Open(locaId , optionalSprite);

            }
        }
    }
}
