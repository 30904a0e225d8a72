/*
 * Highlights the hex cells of built buildings whose types the previewed building, optionally a
 * legendary variant, marks in its highlight influence table. At setup it precomputes the
 * influenced types for every configured building and each legendary variant, keyed by one combined
 * integer. Preview, turn-start and other-player events look up that list, collect matching built
 * buildings from a per-type cache and show their cells' elements; deselecting hides all elements.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class BuildModeBuildingOverlay : UiMapOverlay3D
    {
        private Color highValueBuildingsColor = Color.blue;

        /// <summary>
        /// Key is 1000 × legendary type + building type; the table is filled once in
        /// CreateHighlightedInfluenceTable and only read afterwards.
        /// </summary>
        private Dictionary<int, List<BuildingType>> highlightedInfluenceTable = new();
        private static int legendaryBuildingHashMultiplier = 1000;

        protected override void CreateElements()
        {
            highValueBuildingsColor = Configurations._configs.buildingPreviewSettings.colorRangeBuildingPositiveHighlighted;
            base.CreateElements();
            CreateHighlightedInfluenceTable();
            Game.currentGame.onCreatePreview += OnCreatePreview;
            Game.currentGame.onDeselectPreview += OnDeselectPreview;
            // Turn start and other players' changes reuse the preview handler as a refresh; it
            // only switches elements on, never off.
            Game.currentGame.onGetsTurnActive += OnCreatePreview;
            Game.currentGame.onChangesByOtherPlayer += OnCreatePreview; //Refresh
        }

        private void CreateHighlightedInfluenceTable()
        {
            var allBuildings = Configurations._configs.buildings.GetAllBuildings();
            for (int i = 0; i < allBuildings.Length; i++)
            {
                // Plain buildings use legendary value 0, so their key is the building type itself,
                // e.g. type 7 gives key 7; TryAdd keeps the first list on a repeated key.
                highlightedInfluenceTable.TryAdd((int)allBuildings[i].BuildingType, GetHighlightedBuildings(allBuildings[i], (LegendaryBuildingType)0));
                for (int j = 0; j < allBuildings[i].LegendaryBuildings.Count; j++)
                {
                    // Example: building type 7 with legendary type 2 gives 1000 × 2 + 7 = 2007;
                    // keys stay distinct only while building type values are below 1000.
                    highlightedInfluenceTable.TryAdd(
                        BuildModeBuildingOverlay.legendaryBuildingHashMultiplier * (int)allBuildings[i].LegendaryBuildings[j].LegendaryBuildingType + (int)allBuildings[i].BuildingType,
                        GetHighlightedBuildings(allBuildings[i], allBuildings[i].LegendaryBuildings[j].LegendaryBuildingType)
                    );
                }
            }
        }

        private void OnCreatePreview(Building building, LegendaryBuildingType legendaryBuildingType)
        {
            // Nothing is shown while the overlay is inactive or no building is given.
            if (IsActive && building != null)
            {
                var highlightedBuildings = GetBuiltBuildingsCached(GetHighlightedBuildingsCached(building.BuildingType, legendaryBuildingType));
                for (int i = 0; i < highlightedBuildings.Count; i++)
                {
                    if (elements.TryGetValue(highlightedBuildings[i].GetHexCell(), out var match))
                    {
                        match.Show(true);
                    }
                }
            }
        }

        private void OnDeselectPreview()
        {
            if (IsActive)
            {
                // Hides every element, so it also clears highlights that several refresh calls
                // have piled up.
                foreach (var element in elements)
                {
                    element.Value.Show(false);
                }
            }
        }

        protected override IOverlayElement InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
        {
            base.InitializeElement(hexCell, overlayElement);
            // Elements start hidden but already carry the highlight color, so a later Show(true)
            // needs no color.
            overlayElement.Show(false, highValueBuildingsColor);
            return overlayElement;
        }

        private List<BuiltBuilding> GetBuiltBuildings(List<BuildingType> highlightedBuildings)
        {
            var highlightedBuildingsResult = new List<BuiltBuilding>();

            var allBuiltBuildings = Game.currentGame.localPlayer.GetBuiltBuildings();
            for (int i = 0; i < allBuiltBuildings.Count; i++)
            {
                if (highlightedBuildings.Contains(allBuiltBuildings[i].buildingType))
                {
                    highlightedBuildingsResult.Add(allBuiltBuildings[i]);
                }
            }
            return highlightedBuildingsResult;
        }

        /// <summary>
        /// Concatenates the cached built buildings of each listed type; a null cache result adds
        /// nothing, and a type listed twice adds its buildings twice.
        /// </summary>
        private List<BuiltBuilding> GetBuiltBuildingsCached(List<BuildingType> highlightedBuildings)
        {
            var highlightedBuildingsResult = new List<BuiltBuilding>();

            for (int i = 0; i < highlightedBuildings.Count; i++)
            {
                var cachedBuildings = GameData.loadedData.GetBuiltBuildingsByTypeCached(highlightedBuildings[i]);

                if (cachedBuildings != null)
                {
                    highlightedBuildingsResult.AddRange(cachedBuildings);
                }
            }
            return highlightedBuildingsResult;
        }

        private List<BuildingType> GetHighlightedBuildingsCached(BuildingType buildingType, LegendaryBuildingType legendaryBuildingType)
        {
            // Returns the stored list itself, shared with the table, so callers must not change
            // it; unknown pairs get a new empty list.
            if (highlightedInfluenceTable.TryGetValue(legendaryBuildingHashMultiplier * (int)legendaryBuildingType + (int)buildingType, out var highlightedBuildings))
            {
                return highlightedBuildings;
            }
            return new List<BuildingType>();
        }

        private List<BuildingType> GetHighlightedBuildings(Building building, LegendaryBuildingType legendaryBuildingType)
        {
            // Only entries whose value is true are kept, with their integer keys cast to
            // BuildingType in the table's enumeration order.
            var table = building.GetBuildingHighlightInfluenceTable(legendaryBuildingType);

            var buildingTypes = new List<BuildingType>();

            foreach (var buildingTable in table)
            {
                if (buildingTable.Value)
                {
                    buildingTypes.Add((BuildingType)buildingTable.Key);
                }
            }
            return buildingTypes;
        }
    }
}
