/*
 * Shows the given challenge's name and description texts, and hides the panel content when there
 * is no challenge or the loaded game is a periodic challenge.
 */
using UnityEngine;

using TerraScape.Loca;
using TMPro;
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class ChallengeInfoPanel : Panel
    {
        [SerializeField] private TMPLocalization challengeNameLocaText;
        [SerializeField] protected TMPLocalization challengeDescriptionLoca;

        public void SetChallengeInfo(Challenge challenge)
        {
            if (challenge != null && GameData.loadedData.IsPeriodicChallenge == false)
            {
                challengeNameLocaText.SetLoca(challenge.Loca);
                challengeDescriptionLoca.SetLoca(challenge.DescriptionLoca);

                // The layout is rebuilt after both texts change and before the content is switched
                // on.
                RebuildLayout();
                SetContentActive(true);
            }
            else
            {
                SetContentActive(false);
            }
        }
    }
}
