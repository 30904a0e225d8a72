/*
 * Places the notice at a given position; one overload also passes the slot count to the notice as
 * a single loca tag in the big style.
 */
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.UI
{
    public class DeckSelectionSlotNotice : Notice
    {
        public void ShowDeckSelectionSlotNotice(Vector3 position, int availabelSlots)
        {
            transform.position = position;

            LocaTagStyle[] locaTagStyles = new LocaTagStyle[1] { new LocaTagStyle() { locaID = availabelSlots.ToString(), locaTagType = Configs.LocaTagType.Big } };
            // Array covariance allows the LocaTagStyle array to be passed as LocaTag[], since
            // LocaTagStyle must derive from LocaTag.
            LocaTag[] locaTags = locaTagStyles;

            SetNoticeParams(locaTags);
        }

        public void ShowDeckSelectionSlotNotice(Vector3 position)
        {
            transform.position = position;
        }
    }
}
