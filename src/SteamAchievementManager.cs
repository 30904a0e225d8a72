using Steamworks;
using UnityEngine;

namespace Terrascape.Steamworks {
	// at start up the game requests the current steam user stats and achievements
	public class SteamAchievementManager : MonoBehaviour {
		private void Start() {
			if (SteamManager.IsSteamProject && SteamManager.Initialized)
				if (SteamUserStats.RequestCurrentStats()) Debug.Log("Received Steam User Data & Achievements");
		}
	}
}
