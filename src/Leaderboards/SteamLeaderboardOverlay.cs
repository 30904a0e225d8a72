/*
 * Unity component whose public parameterless method just forwards to
 * SteamLeaderboard.OpenLeaderboard, so Unity events can invoke it.
 */
using UnityEngine;

namespace TerraScape.Leaderboards
{
    public class SteamLeaderboardOverlay : MonoBehaviour
    {
        public void OpenSteamLeaderboard()
        {
            SteamLeaderboard.OpenLeaderboard();
        }
    }
}
