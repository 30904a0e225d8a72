/*
 * Allows an objective only while a matching kind of map is being played in Free game mode. The
 * component forwards CanCreate to a serialized TerraMapChecker, and the checker's mode picks the
 * test. Any needs only Free mode. AnyKingdom, AnyScenario and SpecificMap also need a running game
 * whose current map info is, in turn, a kingdom terra, a scenario terra, or has the Id mapID.
 */
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class TerraMapCondition : ObjectiveCondition, IGroupDescription
    {
        /// <summary>
        /// Chooses which map test TerraMapChecker applies. SpecificMap is the only mode that reads
        /// mapID.
        /// </summary>
        public enum Mode
        {
            Any,
            AnyKingdom,
            AnyScenario,
            SpecificMap,
        }

        [SerializeField]
        private TerraMapChecker activeTerra;

        public string GetGroup => "Map/";

        public override bool CanCreate()
        {
            return activeTerra.CanCreate();
        }

        [System.Serializable]
        public sealed class TerraMapChecker
        {
            [SerializeField]
            private Mode mode;
            [SerializeField]
            private string mapID = string.Empty;

            public bool CanCreate()
            {
                switch (mode)
                {
                    case Mode.Any:
                        {
                            // Any checks only the loaded game mode, so it can pass even when no
                            // game is running.
                            if (GameData.loadedData.gameMode == GameMode.Free)
                                return true;
                        }
                        break;
                    case Mode.AnyKingdom:
                        {
                            if (GameData.loadedData.gameMode == GameMode.Free && Game.currentGame != null
                                && Game.currentGame.currentMapInfo.IsKingdomTerra)
                                return true;
                        }
                        break;
                    case Mode.AnyScenario:
                        {
                            if (GameData.loadedData.gameMode == GameMode.Free && Game.currentGame != null
                                && Game.currentGame.currentMapInfo.IsScenarioTerra)
                                return true;
                        }
                        break;
                    case Mode.SpecificMap:
                        {
                            // The map matches only by exact, case-sensitive string equality with
                            // its Id.
                            if (GameData.loadedData.gameMode == GameMode.Free && Game.currentGame != null
                                && Game.currentGame.currentMapInfo.Id == mapID)
                                return true;
                        }
                        break;
                }

                // A mode that fails its test, or an enum value not listed above, ends here as
                // false.
                return false;
            }
        }
    }
}
