/*
 * Counts buildings placed in the current game whose graded points reach a quality, optionally
 * limited to one building type. Initialize subscribes to the game's built and undo events. Each
 * event adds one to, or removes one from, both LastValue and Progress, and GetCurrentValue simply
 * returns LastValue. OnDisable and OnReachedCounter drop the subscriptions, so counting stops once
 * the target is hit or the component is disabled. CanCreate needs the base check, a running game,
 * and either no active map parameter or an active one that passes.
 */
using System.Collections.Generic;
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class BuildingPointsQualityCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField]
        private TerraCounterParamter optionalTerraCounterParameter;
        [SerializeField]
        private ChallengeMapCounterParameter optionalChallengeMapParameter;
        [SerializeField]
        private BuildingType buildingType;
        [SerializeField]
        private PointsQuality quality = PointsQuality.Gold;


        public string GetGroup => "Building/Old/";

        public override ObjectiveCounter Initialize()
        {
            // Initialize does not call base.Initialize. It resumes from the saved Progress, so
            // counts made earlier are kept.
            LastValue = Progress;

            // Without a running game, no events are subscribed and the count stays where it was.
            if (Game.currentGame != null)
            {
                Game.currentGame.onPlayerBuildingBuilt += OnPlayerBuildingBuilt;
                Game.currentGame.onPlayerUndoBuilding += OnPlayerUndoBuilding;
            }

            // The owning BaseObjective is looked up on the same GameObject only when both cheat
            // flags call for failing it and none is assigned.
            if (stopProgressingIfCheating && alsoFailObjectiveIfCheating && baseObjective == null)
            {
                baseObjective = GetComponent<BaseObjective>();
            }

            return this;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (Game.currentGame != null)
            {
                Game.currentGame.onPlayerBuildingBuilt -= OnPlayerBuildingBuilt;
                Game.currentGame.onPlayerUndoBuilding -= OnPlayerUndoBuilding;
            }
        }

        public override void OnReachedCounter()
        {
            base.OnReachedCounter();

            if (Game.currentGame != null)
            {
                Game.currentGame.onPlayerBuildingBuilt -= OnPlayerBuildingBuilt;
                Game.currentGame.onPlayerUndoBuilding -= OnPlayerUndoBuilding;
            }
        }

        public override bool CanCreate()
        {
            if (!base.CanCreate() || Game.currentGame == null)
                return false;

            // With neither optional parameter active, the counter applies to any map.
            if (!optionalTerraCounterParameter.Active && !optionalChallengeMapParameter.Active)
                return true;

            if (optionalTerraCounterParameter.Active && optionalTerraCounterParameter.CanCreate())
                return true;

            if (optionalChallengeMapParameter.Active && optionalChallengeMapParameter.CanCreate())
                return true;

            return false;
        }

        protected override int GetCurrentValue()
        {
            return LastValue;
        }

        private void OnPlayerBuildingBuilt(Building building, int points)
        {
            UpdateProgress(building, points, true);
        }

        private void OnPlayerUndoBuilding(Building building, int points)
        {
            UpdateProgress(building, points, false);
        }

        private void UpdateProgress(Building building, int points, bool add)
        {
            // BuildingType.None matches every building.
            if (buildingType == BuildingType.None || building.BuildingType == buildingType)
            {
                // An undo subtracts only when the points passed with the undo grade at or above
                // quality, so the build and undo events must report matching points for the count
                // to stay balanced. For example, with a Gold target, a Gold-grade build adds one
                // and its undo removes it again.
                if (Configurations._configs.buildings.GetPointsQuality(points, building.QualityPoints) >= quality)
                {
                    if (add == true)
                    {
                        LastValue += 1;
                        Progress += 1;
                    }
                    else
                    {
                        LastValue -= 1;
                        Progress -= 1;
                    }
                }
            }
        }

        public override List<LocaTag> GetLocaTags()
        {
            var ltl = base.GetLocaTags();

            // The building name tag is added only when a specific type is set. The quality tag is
            // always added.
            if (buildingType != BuildingType.None)
            {
                string buildingNameLocaId = Configurations._configs.buildings.GetBuildingByType(buildingType).BuildingLoca;
                ltl.Add(LocaTags.CreateLocaTagStyle(buildingNameLocaId, LocaTagType.Building));
            }

            string pointsQualityLocaId = quality.ToLocaId();
            ltl.Add(LocaTags.CreateLocaTagStyle(pointsQualityLocaId, LocaTagType.PointsQuality));

            return ltl;
        }
    }
}
