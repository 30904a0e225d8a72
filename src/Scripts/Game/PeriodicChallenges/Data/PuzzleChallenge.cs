/*
 * Adds a challenge backed by two JSON text assets, which JsonUtility deserialises again on every
 * access to ChallengeData or MapData. Validation extends the base screenshot check by also
 * requiring both assets. GetGameData combines freshly parsed copies with a back-reference to this
 * challenge. LoadMap stores that result in GameData.loadedData and then loads the game scene,
 * after an overlay fade when an overlay exists.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Objectives;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [Serializable]
    public class PuzzleChallenge : PeriodicChallenge
    {
        [Header("Rewards")]
        [SerializeField] protected ObjectiveUnlockID bronzeReward = new();
        [SerializeField] protected ObjectiveUnlockID silverReward = new();
        [SerializeField] protected ObjectiveUnlockID goldReward = new();

        [Header("Weekly Data")]
        [SerializeField] public TextAsset challengeFile;
        [SerializeField] public TextAsset mapFile;

        /// <summary>
        /// Each read parses the asset anew and returns a new object, or null when the asset is
        /// unset.
        /// </summary>
        public ChallengeData ChallengeData => LoadChallengeData();
        public MapData MapData => LoadMapData();

        public override void SetInitialData(int number)
        {
            // Base runs first, so the ID and base defaults are reset before the asset references
            // are cleared.
            base.SetInitialData(number);

            challengeFile = null;
            mapFile = null;
        }

        protected override void InternalValidation()
        {
            base.InternalValidation();

            if(challengeFile == null || mapFile == null)
            {
                throw new Exception();
            }
        }

        protected ChallengeData LoadChallengeData()
        {
            if (challengeFile != null)
            {
                return JsonUtility.FromJson<ChallengeData>(challengeFile.text);
            }

            return null;

        }

        protected MapData LoadMapData()
        {
            if (mapFile != null)
            {
                return JsonUtility.FromJson<MapData>(mapFile.text);
            }

            return null;
        }


        public override void LoadMap()
        {
            // Wrapped in an action so it can serve as the fade-in callback; GameData.loadedData is
            // assigned before the scene load is requested.
            Action loadChallengeMapAction = () => {

                GameManager.TryShowLoadingScreen();

                GameData.loadedData = GetGameData();
                SceneLoader.LoadAddressableSceneStatic(SceneLoader.Scene.Game, null); };

            // Without an overlay instance the load runs immediately, with no fade.
            if (OverlayPanel.Instance != null)
            {
                OverlayPanel.Instance.StartFadeIn(loadChallengeMapAction);
            }
            else
            {
                loadChallengeMapAction();
            }

        }
        public ObjectiveUnlockID BronzeObjectiveId { get => bronzeReward; set => bronzeReward = value; }
        public ObjectiveUnlockID SilverObjectiveId { get => silverReward; set => silverReward = value; }
        public ObjectiveUnlockID GoldObjectiveId { get => goldReward; set => goldReward = value; }

        public override MapRanking GetMapRanking(int score)
        {
            // Requires challengeFile, because ChallengeData is null without it and reading
            // rankings would then throw.
            List<ChallengeRanking> rankings = ChallengeData.rankings;
            // Scans from last to first and returns the first entry whose points the score reaches,
            // which relies on ascending points. With Bronze 0, Silver 500 and Gold 1000, a score
            // of 700 skips Gold and returns Silver.
            for (int index = rankings.Count - 1; index >= 0; index--)
            {
                var ranking = rankings[index];
                if (score >= ranking.points)
                {
                    return ranking.mapRanking;
                }
            }

            // Reached when the score is below every threshold or the list is empty.
            return MapRanking.Bronze;
        }
        public override string GetLeaderboardName()
        {
            return $"Weekly #" + Number;
        }

        public override GameData GetGameData()
        {
            // The back-reference lets the game data carry the challenge it came from.
            return new GameData(ChallengeData, MapData) { PeriodicChallenge = this };
        }
    }
}
