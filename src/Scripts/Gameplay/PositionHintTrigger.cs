/*
 * Links a scene object to a ping hint for the hex cell under its position. CreatePositionHint
 * looks the cell up and asks PositionHintPanel for a hint; DestroyIcon, also run from OnDestroy,
 * asks to remove it, and does nothing without an earlier successful lookup.
 */
using TerraScape.Map;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class PositionHintTrigger : MonoBehaviour
    {
        HexCell hexCell;

        private void OnDestroy()
        {
            DestroyIcon();
        }

        public void CreatePositionHint()
        {
            hexCell = Game.currentGame.hexGrid.GetCell(transform.position);

            if (hexCell != null)
            {
                PositionHintPanel.Instance.TryCreatePingHint(hexCell);

            }
        }

        public void DestroyIcon()
        {
            if (hexCell != null)
            {
                PositionHintPanel.Instance.TryDestroyPingHint(hexCell);
            }
        }
    }
}
