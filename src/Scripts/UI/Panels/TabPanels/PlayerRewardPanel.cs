/*
 * Picks the first selected object for this tab from the profile panel's current reward selectable.
 */
using UnityEngine;

namespace TerraScape.UI
{
    public class PlayerRewardPanel : TabPanel
    {
        public override GameObject GetFirstSelection()
        {
            if (UiManager.TryGetPanel<PlayerProfile.PlayerProfilePanel>(out var panel))
            {
                return panel.CurrentRewardSelectable.gameObject;
            }
            // Null when the lookup finds no profile panel.
            return null;
        }
    }
}
