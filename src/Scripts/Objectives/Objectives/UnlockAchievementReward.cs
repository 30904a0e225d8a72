/*
 * Unlocks a Steam achievement by ID, either on completion or through a direct call, and logs each
 * attempt. It proceeds only when the game reports achievements available and Steam is active and
 * initialized. It writes and stores stats only when Steam reports the achievement as still locked.
 */
using TerraScape.Audio;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class UnlockAchievementReward : ObjectiveCompletion, IGroupDescription
    {
        [SerializeField]
        string achievementID = string.Empty;

        public string GetGroup => "Achievement/";

        public override void OnComplete()
        {
            Debug.LogFormat("Trying to Unlock Achievement | {0}", achievementID);
            UnlockSteamAchievement();
        }

        public void TryUnlockAchievement()
        {
            Debug.LogFormat("Trying to Unlock Achievement | {0}", achievementID);
            UnlockSteamAchievement();

        }

        void UnlockSteamAchievement()
        {
            if (!GameManager.SteamHighscoresAndAchievementsAvailable())
                return;


            if (Terrascape.Steamworks.SteamManager.IsSteamProject && Terrascape.Steamworks.SteamManager.Initialized)
            {
                // GetAchievement returns false for an unknown ID, so nothing is set in that case.
                if (Steamworks.SteamUserStats.GetAchievement(achievementID, out var state))
                {
                    // An achievement that is already unlocked is left untouched, which avoids a
                    // needless StoreStats call.
                    if (state == false)
                    {
                        Steamworks.SteamUserStats.SetAchievement(achievementID);
                        Steamworks.SteamUserStats.StoreStats();
                    }
                }
            }

        }
    }
}
