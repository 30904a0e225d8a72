/*
 * Holds the challenge being built in a hex map editor and writes deck, extra-card and map-point
 * edits straight into it. Initialize must run first: it stores this instance in a static field,
 * takes the grid's map editor and starts a blank challenge. Generating a challenge sets the change
 * flag, and a successful load or save clears it.
 */
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;
using System;
using TerraScape.Map.Editor;
using TerraScape.Gameplay;
using TerraScape.Saving;

namespace TerraScape.Challenges.Editor
{
    public class ChallengeMapEditor : MonoBehaviour
    {
        [SerializeField] ChallengeData challengeData;

        public bool HasChanges { get { return hasChanges; } }
        private bool hasChanges;

        HexGrid hexGrid;
        HexMapEditor hexMapEditor;
        static ChallengeMapEditor _challengeMapEditor;

        public void Initialize(HexGrid hexGrid)
        {
            _challengeMapEditor = this;
            this.hexGrid = hexGrid;
            hexMapEditor = this.hexGrid.hexMapEditor;
            challengeData = new();
        }
        public void SetBuilding(BuildingType building, int count)
        {
            challengeData.SetDeckBuilding(new BuildingStack(building, LegendaryBuildingType.None, count));
        }

        public void SetExtra(ExtraCardType extra, int count)
        {
            challengeData.SetExtraStack(new CardStack(extra, count));
        }
        public void SetMapPoints(MapRanking ranking, int points)
        {
            challengeData.SetMapPointsObjectiveValue(ranking, points);
        }

        public void SetObjective()
        {
        }

        #region Save'n'load
        public void GenerateNewChallenge(ChallengeData challengeData, Action onGenerated = null)
		{
            this.challengeData = challengeData;
            hasChanges = true;
            onGenerated?.Invoke();
		}
        public void LoadChallenge(string fileName, Action<bool, ChallengeData> onloaded = null)
		{
            // The load runs on a separate instance, and challengeData is replaced only in the
            // success callback, so a failed load keeps the current challenge and reports (false,
            // null).
            ChallengeData loadingData = new();
            loadingData.Load(
            fileName,
            (challengeData) =>
            {
                this.challengeData = challengeData;
                hasChanges = false;
                onloaded?.Invoke(true, challengeData);
            },
            () =>
            {
                onloaded?.Invoke(false, null);
            });
		}
        public void SaveChallenge(string fileName, Action<bool> onSaved = null, bool createNewId = false)
		{
            challengeData.Save(
                fileName,
            (success) =>
            {
                if(success)
				{
                    // onSaved runs before hasChanges is cleared, so a callback that reads
                    // HasChanges during a successful save still sees true.
                    onSaved?.Invoke(true);
                    hasChanges = false;
				}
				else
				{
                    onSaved?.Invoke(false);
				}
            }, createNewId);
		}

        #endregion Save'n'Load
    }
}
