/*
 * Decides whether a counter may be created for the running game by comparing the configured
 * gameMode with the mode that GameData reports.
 */
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    [System.Serializable]
    public class GameModeCounterParameter : CounterParameter
    {
        [SerializeField] private GameModeType gameMode = GameModeType.Any;


        /// <summary>
        /// Returns false when no game is running. Any always matches, and every other option falls
        /// through to the final false on a mismatch. For example, ChallengeMode while GameData
        /// reports GameMode.Free reaches the last line and returns false.
        /// </summary>
        public override bool CanCreate()
        {
            if (Game.currentGame == null)
            {
                return false;
            }

            // Any
            if (gameMode == GameModeType.Any)
            {
                return true;
            }

            // AnySingleplayerMode accepts Free and Challenge, which are the two modes ScapeMode
            // and ChallengeMode cover separately.
            if (gameMode == GameModeType.AnySingleplayerMode)
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    return true;
                }
            }

            if (gameMode == GameModeType.ScapeMode)
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
                {
                    return true;
                }
            }

            if (gameMode == GameModeType.ChallengeMode)
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    return true;
                }
            }

            if (gameMode == GameModeType.MultiplayerMode)
            {
                if (GameData.loadedData.IsCurrentGameModeMultiplayer())
                {
                    return true;
                }
            }

            return false;
        }

        public enum GameModeType
        {
            Any,
            ScapeMode,
            ChallengeMode,
            MultiplayerMode,
            AnySingleplayerMode
        }
    }
}
