/*
 * Moves a notice to a given position; one overload also fills its text parameter with the
 * available slot count, while the other only moves it and keeps whatever text it had.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.UI
{
    public class ExtraSelectionSlotNotice : Notice
    {
        public void ShowDeckSelectionSlotNotice(Vector3 position, int availabelSlots)
        {
            transform.position = position;
            LocaTag[] customParams = new[] { new LocaTagStyle() { locaID = availabelSlots.ToString(), locaTagType = LocaTagType.Text } };
            SetNoticeParams(customParams);
        }
        public void ShowDeckSelectionSlotNotice(Vector3 position)
        {
            transform.position = position;
        }
    }
}
