/*
 * Prints the GlobalStatsTracker statistics to the console once GameManager finishes initialising,
 * and again whenever printConsole is ticked in the Inspector.
 */
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class GlobalStatsTester : MonoBehaviour
    {
        [SerializeField] private bool printConsole = false;

        private void Start()
        {
            GameManager.onInitializationComplete += LateStart;
        }

        private void LateStart(GameManager gameManager)
        {
            // Unsubscribing makes the startup print happen once, and the static event keeps no
            // reference to this component afterwards.
            GameManager.onInitializationComplete -= LateStart;

            GlobalStatsTracker.PrintStatsToConsole();
        }

        private void Update()
        {
            if (printConsole)
            {
                // The flag is cleared before printing, so one tick in the Inspector prints exactly
                // once.
                printConsole = false;

                GlobalStatsTracker.PrintStatsToConsole();
            }
        }
    }
}
