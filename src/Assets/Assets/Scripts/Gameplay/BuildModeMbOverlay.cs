/*
 * Highlights the hex cells covered by built merged buildings whose types the previewed building,
 * optionally a legendary variant, marks in its merged-building influence table. At setup it
 * precomputes, for every configured building and each legendary variant, the influenced merged
 * types under one combined integer key. Preview, turn-start and other-player events look up that
 * list, gather matching built merged buildings from a per-type cache and show the element on every
 * cell each one covers; deselecting hides all elements.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class BuildModeMbOverlay : UiMapOverlay3D
    {
        private Color highValueBuildingsColor = Color.blue;

        /// <summary>
        /// Maps 1000 × legendary type + building type to the merged building types highlighted for
        /// that pair; built once at setup, only read afterwards.
        /// </summary>
        private Dictionary<int, List<MergedBuildingType>> highlightedInfluenceTable = new();
        private static int legendaryBuildingHashMultiplier = 1000;

        protected override void CreateElements()
        {
            // Merged buildings get their own configured highlight color, read before base element
            // setup so InitializeElement has it.
            highValueBuildingsColor = Configurations._configs.buildingPreviewSettings.colorRangeMergedBuildingPositive;
            base.CreateElements();
            CreateHighlightedInfluenceTable();
            Game.currentGame.onCreatePreview += OnCreatePreview;
            Game.currentGame.onDeselectPreview += OnDeselectPreview;
            // Turn start and other players' changes call the preview handler again as a refresh;
            // it only shows elements, so earlier highlights stay until deselection.
            Game.currentGame.onGetsTurnActive += OnCreatePreview;
            Game.currentGame.onChangesByOtherPlayer += OnCreatePreview; //Refresh
        }

        private void CreateHighlightedInfluenceTable()
        {
            var allBuildings = Configurations._configs.buildings.GetAllBuildings();
            for (int i = 0; i < allBuildings.Length; i++)
            {
                // Non-legendary entries use legendary value 0, so building type 4 is stored under
                // key 4; TryAdd ignores a repeated key and keeps the first list.
                highlightedInfluenceTable.TryAdd((int)allBuildings[i].BuildingType, GetHighlightedBuildings(allBuildings[i], (LegendaryBuildingType)0));
                for (int j = 0; j < allBuildings[i].LegendaryBuildings.Count; j++)
                {
                    // Example: building type 4 with legendary type 3 gives 1000 × 3 + 4 = 3004;
                    // keys are unique only while building type values stay below 1000.
                    highlightedInfluenceTable.TryAdd(
                        BuildModeMbOverlay.legendaryBuildingHashMultiplier * (int)allBuildings[i].LegendaryBuildings[j].LegendaryBuildingType + (int)allBuildings[i].BuildingType,
                        GetHighlightedBuildings(allBuildings[i], allBuildings[i].LegendaryBuildings[j].LegendaryBuildingType)
                    );
                }
            }
        }

        private void OnCreatePreview(Building building, LegendaryBuildingType legendaryBuildingType)
        {
            if (IsActive && building != null)
            {
                // Lookup of influenced merged types, then of their built instances, goes through
                // the precomputed table and the per-type cache.
                var highlightedBuildings = GetBuiltMergedBuildingsCached(GetHighlightedMergedBuildingsCached(building.BuildingType, legendaryBuildingType));
                for (int i = 0; i < highlightedBuildings.Count; i++)
                {
                    // A merged building can span several cells, so every cell it covers is lit; a
                    // null cell list is skipped.
                    var hexCells = highlightedBuildings[i].GetHexCells();

                    if (hexCells != null)
                    {
                        for (int j = 0; j < hexCells.Count; j++)
                        {
                            // Cells that have no overlay element are passed over.
                            if (elements.TryGetValue(hexCells[j], out var match))
                            {
                                match.Show(true);
                            }
                        }
                    }
                }
            }
        }

        private void OnDeselectPreview()
        {
            if (IsActive)
            {
                // Hides every element, clearing highlights from all earlier preview and refresh
                // calls.
                foreach (var element in elements)
                {
                    element.Value.Show(false);
                }
            }
        }

        protected override IOverlayElement InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
        {
            base.InitializeElement(hexCell, overlayElement);
            // Each element starts hidden but keeps the merged highlight color for a later
            // Show(true).
            overlayElement.Show(false, highValueBuildingsColor);
            return overlayElement;
        }

        private List<BuiltMergedBuilding> GetBuiltBuildings(List<MergedBuildingType> highlightedBuildings)
        {
            var highlightedBuildingsResult = new List<BuiltMergedBuilding>();

            // Scans the local player's built merged buildings with a linear Contains per building,
            // costing built count × list length.
            var allBuiltBuildings = Game.currentGame.localPlayer.GetBuiltMergedBuildings();
            for (int i = 0; i < allBuiltBuildings.Count; i++)
            {
                if (highlightedBuildings.Contains(allBuiltBuildings[i].buildingType))
                {
                    highlightedBuildingsResult.Add(allBuiltBuildings[i]);
                }
            }
            return highlightedBuildingsResult;
        }

        private List<BuiltMergedBuilding> GetBuiltMergedBuildingsCached(List<MergedBuildingType> highlightedBuildings)
        {
            var highlightedBuildingsResult = new List<BuiltMergedBuilding>();

            for (int i = 0; i < highlightedBuildings.Count; i++)
            {
                // Per-type cached results are concatenated; a null result adds nothing, and a
                // duplicated type adds its buildings twice.
                var cachedMergedBuildings = GameData.loadedData.GetBuiltMergedBuildingsByTypeCached(highlightedBuildings[i]);

                if (cachedMergedBuildings != null)
                {
                    highlightedBuildingsResult.AddRange(cachedMergedBuildings);
                }
            }
            return highlightedBuildingsResult;
        }

        private List<MergedBuildingType> GetHighlightedMergedBuildingsCached(BuildingType buildingType, LegendaryBuildingType legendaryBuildingType)
        {
            // The returned list is the one stored in the table, shared by all callers; missing
            // pairs get a new empty list.
            if (highlightedInfluenceTable.TryGetValue(legendaryBuildingHashMultiplier * (int)legendaryBuildingType + (int)buildingType, out var highlightedBuildings))
            {
                return highlightedBuildings;
            }
            return new List<MergedBuildingType>();
        }

        private List<MergedBuildingType> GetHighlightedBuildings(Building building, LegendaryBuildingType legendaryBuildingType)
        {
            var table = building.GetMergedBuildingHighlightInfluenceTable(legendaryBuildingType);

            var buildingTypes = new List<MergedBuildingType>();

            foreach (var buildingTable in table)
            {
                // Only true entries are kept, their integer keys cast to MergedBuildingType in the
                // table's enumeration order.
                if (buildingTable.Value)
                {
                    buildingTypes.Add((MergedBuildingType)buildingTable.Key);
                }
            }
            return buildingTypes;
        }
    }
}
