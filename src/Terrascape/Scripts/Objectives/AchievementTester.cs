/*
 * Acts as an editor-only debug switch for Steam achievements and stats. Picking an operation in
 * the Inspector triggers OnValidate, which runs the matching SteamUserStats call on achievementID
 * and then sets the field back to None. Each call first checks SteamManager.IsSteamProject and
 * SteamManager.Initialized, and reports its result to the Unity log. The static instance set in
 * Start lets AddMessage write into the text field from any code.
 */
using Terrascape.Steamworks;
using TMPro;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class AchievementTester : MonoBehaviour
    {
        [SerializeField] private Operation operation = Operation.None;
        [SerializeField] private TextMeshProUGUI textfield = null;
        [SerializeField] private string achievementID = string.Empty;

        public enum Operation
        {
            None,
            GetAchievement,
            SetAchievement,
            ClearAchievement,
            StoreStats,
            ResetAllStats
        }

        /// <summary>
        /// Assigned in Start, so AddMessage does nothing before any tester has started; if several
        /// testers exist, the last one to start receives the messages.
        /// </summary>
        static AchievementTester instance = null;

        /// <summary>
        /// Replaces the shown text rather than appending to it.
        /// </summary>
        public static void AddMessage(string text)
        {
            if (instance != null)
            {
                instance.textfield.text = text;
            }
        }

        private void Start()
        {
            instance = this;
        }

        /// <summary>
        /// Unity calls OnValidate when a serialized value changes in the Inspector, so choosing an
        /// operation in the dropdown runs it straight away.
        /// </summary>
        private void OnValidate()
        {
            if (operation == Operation.GetAchievement)
            {
                GetAchievement();
            }
            else if (operation == Operation.SetAchievement)
            {
                SetAchievement();
            }
            else if (operation == Operation.ClearAchievement)
            {
                ClearAchievement();
            }
            else if (operation == Operation.StoreStats)
            {
                StoreStats();
            }
            else if (operation == Operation.ResetAllStats)
            {
                ResetAllStats();
            }


            // Going back to None turns the dropdown into a one-shot button; without it, every
            // later edit to any field on this component would run the same operation again.
            if (operation != Operation.None)
            {
                operation = Operation.None;
            }
        }

        private void GetAchievement()
        {
            if (SteamManager.IsSteamProject && SteamManager.Initialized)
            {
                bool achievState;
                // GetAchievement returns false when the ID is not known to Steam, and then nothing
                // is logged.
                if (Steamworks.SteamUserStats.GetAchievement(achievementID, out achievState))
                {
                    Debug.LogFormat("Steam Achievement Found | {0},{1}", achievementID, achievState);
                }
            }
        }

        private void SetAchievement()
        {
            if (SteamManager.IsSteamProject && SteamManager.Initialized)
            {
                bool achievState;
                // Sets the achievement only if it exists and is still locked; a failed lookup also
                // leads to the "Already Completed" branch.
                if (Steamworks.SteamUserStats.GetAchievement(achievementID, out achievState) && achievState == false)
                {
                    Debug.LogFormat("Set Steam Achievement | {0}", achievementID);
                    if (Steamworks.SteamUserStats.SetAchievement(achievementID))
                    {
                        Debug.Log("Set Achievement: " + achievementID);
                    }
                    // StoreStats sends the changed state to Steam; SetAchievement on its own only
                    // changes the local copy.
                    if (Steamworks.SteamUserStats.StoreStats())
                    {
                        Debug.Log("Store Steam Stats");
                    }
                }
                else
                {
                    Debug.LogFormat("Steam Achievement Already Completed | {0}", achievementID);
                }
            }
        }

        private void ClearAchievement()
        {
            if (SteamManager.IsSteamProject && SteamManager.Initialized)
            {
                bool achievState;
                // The lookup only checks that the ID exists; the achievement is cleared whether or
                // not it is currently unlocked.
                if (Steamworks.SteamUserStats.GetAchievement(achievementID, out achievState))
                {
                    if (Steamworks.SteamUserStats.ClearAchievement(achievementID))
                    {
                        Debug.LogFormat("Clear Steam Achievement | {0}", achievementID);
                    }
                    if (Steamworks.SteamUserStats.StoreStats())
                    {
                        Debug.Log("Store Steam Stats");
                    }
                }
            }
        }

        private void StoreStats()
        {
            if (SteamManager.IsSteamProject && SteamManager.Initialized)
            {
                if (Steamworks.SteamUserStats.StoreStats())
                {
                    Debug.Log("Store Steam Stats");
                }
            }
        }

        private void ResetAllStats()
        {
            if (SteamManager.IsSteamProject && SteamManager.Initialized)
            {
                // The true argument makes Steam reset the achievements as well as the stats.
                if (Steamworks.SteamUserStats.ResetAllStats(true))
                {
                    Debug.Log("Reset All Steam Stats & Achievements");
                }
                if (Steamworks.SteamUserStats.StoreStats())
                {
                    Debug.Log("Store Steam Stats");
                }
            }
        }
    }
}
