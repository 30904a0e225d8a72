/*
 * Completes an objective either because another named objective is already completed or because a
 * past single-player save shows a qualifying result. Initialize checks the linked objective first.
 * It then stops if this objective is already saved as Failed; otherwise it starts a coroutine
 * chain. The chain waits a second, asks SaveLoadManager for save paths, and walks them one per
 * frame through GetGameInfos. For each save it checks the map type, the reached tier and the
 * building qualities. The first match sets Progress to requiredAmount and raises the flag that
 * ReachedCounter reports; if nothing matches, the objective is marked Failed and Progress becomes
 * -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Mirror;
using TerraScape.Configs;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using TerraScape.Save;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class CasualChallengeFixCounter : ObjectiveCounter, IGroupDescription
    {
        /// <summary>
        /// Building quality that HasOnlyRequiredQualities measures every recorded building against.
        /// </summary>
        [SerializeField] private PointsQuality quality = PointsQuality.Bronze;
        /// <summary>
        /// Minimum tier a save must reach; compared with &gt;= on the enum values, so any later
        /// TierType member also passes.
        /// </summary>
        [SerializeField, Tooltip("The ranking this counter in all same quality mode will complete at.")] private TierType tier = TierType.GoldFlask;
        /// <summary>
        /// When true, buildings at or above quality are accepted; when false, only buildings of
        /// exactly that quality are.
        /// </summary>
        [SerializeField] private bool sameQualityOrHigher;
        /// <summary>
        /// Objective ID whose saved Completed state finishes this counter at once, with no save
        /// scan; an empty value skips that check.
        /// </summary>
        [SerializeField] private string completeIfObjectiveIsDone = string.Empty;
        
        /// <summary>
        /// Parsed with format by ParseExact, which throws on a mismatch; when empty, every
        /// single-player save is scanned instead of only those since this date.
        /// </summary>
        [SerializeField, Tooltip("MUST be in format: yyyy-MM-dd HH-mm-ss")] 
        private string checkSavesSince = "2024-07-16 00-00-00";
        /// <summary>
        /// Read only by CanCreate; the comparison is inclusive, so creation is still allowed at
        /// exactly this moment.
        /// </summary>
        [SerializeField, Tooltip("MUST be in format: yyyy-MM-dd HH-mm-ss")]
        private string endDate = "2024-07-31 23-59-59";
        private string format = "yyyy-MM-dd HH-mm-ss";
        
        public string GetGroup => "Building/";

        /// <summary>
        /// Reset to zero and rebuilt on each HasOnlyRequiredQualities call, so no count carries
        /// over from one save to the next.
        /// </summary>
        private int otherQualityCount;
        private int qualityCountCorrection;
        /// <summary>
        /// The only value ReachedCounter returns; both the linked-objective path and a matching
        /// save set it together with Progress.
        /// </summary>
        private bool reachedCounterFromSaveOrAChievement;

        public override ObjectiveCounter Initialize()
        {
            ObjectiveCounter counter = base.Initialize();
            // Fetched here because the save scan later writes GameEventState through it when no
            // save qualifies.
            baseObjective = GetComponent<BaseObjective>();
            if (!string.IsNullOrEmpty(this.completeIfObjectiveIsDone))
            {
                ObjectiveData objectiveData = MetaProgression.GetObjectiveData(this.completeIfObjectiveIsDone); 
                if (objectiveData != null && objectiveData.state == GameEventState.Completed)
                {
                    Progress = requiredAmount;
                    reachedCounterFromSaveOrAChievement = true;
                    // Returning early means no coroutine is started once the linked objective has
                    // already completed this counter.
                    return counter;
                }
            }
            // An objective already saved as Failed keeps that state and is not rescanned.
            if (MetaProgression.GetObjectiveData(baseObjective.ID).state == GameEventState.Failed)
            {
                return counter;
            }
            LoadSaveGamesAndCheck();
            return counter;
        }

        public override bool CanCreate()
        {
            // Allowed only outside a running game and only while the local time is not past
            // endDate; an empty endDate means the counter is never created.
            if (Game.currentGame == null && !string.IsNullOrEmpty(this.endDate))
            {
                DateTime now = DateTime.Now;
                DateTime date = DateTime.ParseExact(this.endDate, this.format, CultureInfo.InvariantCulture);
                if (now.CompareTo(date) <= 0)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool ReachedCounter()
        {
            return reachedCounterFromSaveOrAChievement;
        }

        private void LoadSaveGamesAndCheck()
        {
            if (this.reachedCounterFromSaveOrAChievement) return;
            // StartCoroutine cannot run on an inactive GameObject, so in that case no scan happens
            // and the counter stays unreached.
            if (!this.gameObject.activeInHierarchy) return;
            StartCoroutine(GetAllSaveGames());
        }

        private IEnumerator GetAllSaveGames()
        {
            yield return new WaitForSeconds(1);
            if (!string.IsNullOrEmpty(this.checkSavesSince))
            {
                DateTime date = DateTime.ParseExact(this.checkSavesSince, this.format, CultureInfo.InvariantCulture);
                // Both branches are callback-driven: the manager hands over a list of paths, which
                // starts the per-save walk.
                SaveLoadManager.Instance.GetAllSaveGamesSinceDate(SaveGameType.Sigleplayer, saveGamePaths =>
                {
                    StartCoroutine(GetAllSaveGameInfos(saveGamePaths));
                }, date);
            }
            else
            {
                SaveLoadManager.Instance.GetAllSaveGames(SaveGameType.Sigleplayer, saveGamePaths =>
                {
                    StartCoroutine(GetAllSaveGameInfos(saveGamePaths));
                });
            }
        }
        private IEnumerator GetAllSaveGameInfos(List<string> saveGamePaths)
        {
            yield return null;
            // A null path list counts as failure. A non-null empty list instead reaches
            // GetGameInfos, whose Count check ends the chain without marking Failed or completing.
            if (saveGamePaths == null)
            {
                this.baseObjective.GameEventState = GameEventState.Failed;
                Progress = -1;
                yield break;
            }
            StartCoroutine(this.GetGameInfos(saveGamePaths, 0));
        }
        
        /// <summary>
        /// Recursive walk, one save per call: wait a frame, load the stats for saveGamePaths[index]
        /// asynchronously, and in the callback either complete or start the call for index + 1. The
        /// last path without a match marks Failed. A call made after Progress reaches
        /// RequiredAmount does nothing.
        /// </summary>
        public IEnumerator GetGameInfos(List<string> saveGamePaths, int index)
        {
            yield return null;
            if (this.Progress < this.RequiredAmount && saveGamePaths.Count > index)
            {
                GameData.loadedData.GetStatsFrom(saveGamePaths[index], (mapSize, mapShape, score, gameStats) =>
                {
                    Configs.Map currentMap = Configurations._configs.mapInfos.GetMapBySizeAndShape(mapSize, mapShape);
                    if (score > 0 && currentMap != null)
                    {
                        if (currentMap.IsScenarioTerra || currentMap.IsKingdomTerra)
                        {
                            // The score is rated with the default game-speed multiplier, whatever
                            // speed the save was played at.
                            float scorePointMultiplier = GameData.defaultGameSpeedPointsMultiplier;
                            MapTier tier = currentMap.GetCurrentReachedTierFromPoints(score, scorePointMultiplier);
                            if (tier.tierType >= this.tier)
                            {
                                if (this.HasOnlyRequiredQualities(gameStats))
                                {
                                    Progress = requiredAmount;
                                    reachedCounterFromSaveOrAChievement = true;
                                }
                            }
                        }
                    }
                    // The chain continues only while no save has qualified; a match ends it
                    // without visiting later paths.
                    if (reachedCounterFromSaveOrAChievement == false)
                    {
                        if (saveGamePaths.Count > index + 1)
                        {
                            StartCoroutine(GetGameInfos(saveGamePaths, index + 1));
                        }
                        else
                        {
                            this.baseObjective.GameEventState = GameEventState.Failed;
                            Progress = -1;
                        }
                    }
                });
            }
        }
        
        /// <summary>
        /// Sums the building counts that break the quality rule; the save qualifies only when that
        /// sum plus qualityCountCorrection is zero. Example: with 3 buildings below quality and 5
        /// at it, sameQualityOrHigher true gives 3, so the save fails.
        /// </summary>
        private bool HasOnlyRequiredQualities(GameStats gameStats)
        {
            this.otherQualityCount = 0;
            if (this.sameQualityOrHigher)
            {
                for (int i = 0; i < gameStats.buildingQualities.Count; i++)
                {
                    if (gameStats.buildingQualities[i].quality < this.quality)
                    {
                        this.otherQualityCount += gameStats.buildingQualities[i].count;
                    }
                }
            }
            else
            {
                for (int i = 0; i < gameStats.buildingQualities.Count; i++)
                {
                    if (gameStats.buildingQualities[i].quality != this.quality)
                    {
                        this.otherQualityCount += gameStats.buildingQualities[i].count;
                    }
                }
            }
            return (this.otherQualityCount + qualityCountCorrection) == 0;
        }

        public override List<LocaTag> GetLocaTags()
        {
            List<LocaTag> list = base.GetLocaTags();
            // Adds the quality and the required tier as styled tags, after the tags from the base
            // class.
            list.Add(LocaTags.CreateLocaTagStyle(this.quality.ToLocaId(), LocaTagType.PointsQualityColorSprite));
            list.Add(LocaTags.CreateLocaTagStyle(Configurations._configs.tiers.GetTierByType(this.tier).TierLoca, LocaTagType.TierStrongTextColorSprite));
            return list;
        }
    }
}
