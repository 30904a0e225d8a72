/*
 * Gives the map preview bar its fill fraction. In Challenge mode, points are divided by the gold
 * ranking's point value, so reaching the gold score fills the bar: 600 of 1200 gives 0.5. Every
 * other mode yields 0.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.UI
{
    public class MapPreviewPointsProgressBar : ProgressBar
    {
        public override float GetTargetProgressFromPoints(int points)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                return 0; // Do Nothing for Normal and Multiplayer Modes;
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                int goldRanking = GameData.loadedData.challengeData.GetChallengeRankingValue(MapRanking.Gold);
                return (float)points / goldRanking;
            }
            return 0;
        }
    }
}
