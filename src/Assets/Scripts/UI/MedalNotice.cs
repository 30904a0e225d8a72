/*
 * Shows a medal notice at a position, writes the map ranking into its text, and picks the sprite
 * and colour for that ranking from two inspector lists ordered bronze to gold.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.UI
{
    public class MedalNotice : Notice
    {
        [SerializeField, Tooltip("Make sure to reference them in the correct order: bronze -> gold")]
        List<Sprite> medalIcons = null;
        [SerializeField, Tooltip("Make sure to reference them in the correct order: bronze -> gold")]
        List<Color> medalColors = null;

        public void ShowMedalNotice(Vector2 position, MapRanking ranking)
        {
            transform.position = position;
            LocaTag[] customParams = new[] { new LocaTagStyle() { locaID = ranking.ToLocaId(), locaTagType = LocaTagType.MapRank} };
            SetNoticeParams(customParams);
            // The ranking's integer value indexes the lists from one. For example, a ranking of 3
            // needs at least three entries and uses index 2; a list that is too short leaves the
            // current sprite or colour unchanged.
            if ( medalIcons != null && medalIcons.Count >= ((int)ranking))
            {
                SetNoticeSprite(medalIcons[((int)ranking)-1]);
            }
            if (medalColors != null && medalColors.Count >= ((int)ranking))
            {
                SetNoticeSpriteColor(medalColors[((int)ranking) - 1]);
            }
        }
    }
}
