using System;
using System.IO;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.UI;
using UnityEngine;
using Xunit;

namespace TerraScape.Tests
{
    public class MapEditorTests : IDisposable
    {
        /// <summary>The next start is a new process: a panel left open doesn't keep the keyboard's actions off.</summary>
        public void Dispose()
        {
            TerraScape.Settings.CurrentSettings.keyboardActionsDisabled = false;
        }

        /// <summary>
        /// The typed lines are joined with '|' and split before typing, so no line here may contain
        /// '|'.
        /// </summary>
        private const string NewMap = "click New Map|click customSeedInput|type 4242|click generateButton|wait 2";

        /// <summary>The program started in the editor scene, as the editor is opened, with a new map of seed 4242.</summary>
        private static Start OpenEditor(bool generate = true)
        {
            // The scene variable matters only while Start is built. The finally clears it even if
            // the constructor throws, so later tests start in the main menu.
            Environment.SetEnvironmentVariable("TERRASCAPE_SCENE", "MapEditor");
            try
            {
                Start editor = new Start();
                if (generate)
                {
                    editor.Type(NewMap.Split('|'));
                }
                return editor;
            }
            finally
            {
                Environment.SetEnvironmentVariable("TERRASCAPE_SCENE", null);
            }
        }

        /// <summary>
        /// The grid is looked up on every use, so after a new map or a load this reads whatever
        /// grid exists at that moment.
        /// </summary>
        private static HexCell[] Cells => UnityEngine.Object.FindObjectOfType<HexGrid>().cells;

        private static HexCell Land(int skip = 0, bool feature = false)
        {
            // Land cells with no blocker, and with or without a feature as asked. Distinct skip
            // values give distinct cells. First throws when fewer cells match than skip + 1.
            return Cells.Where(c => !c.IsGhostCell && !c.IsUnderwater && !c.IsBorder && (c.CurrentFeatureType != HexCellFeature.None) == feature && c.BlockerType == HexCellFeature.None).Skip(skip).First();
        }

        private static string At(HexCell cell)
        {
            // Axial X is turned into the offset column the "cell" command takes. Z / 2 truncates:
            // X = -2, Z = 5 gives "0 5".
            return (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z;
        }

        private static string MapsFolder => Path.Combine(Application.persistentDataPath, "Assets/ScriptableObjects/Maps");

        [Fact]
        public void TheBrushesPaintBiomesFeaturesGhostsAndElevation()
        {
            using (Start editor = OpenEditor())
            {
                // Skips 0 to 4 give five different cells, so no brush paints over another's cell.
                HexCell desert = Land(0), ghost = Land(1), raised = Land(2), rocks = Land(3), lake = Land(4);
                editor.Type("click Biome", "click Desert", "cell " + At(desert), "click Feature", "click Rocks", "cell " + At(rocks));
                // The two RightArrow presses set the level the Elevation brush then paints, which
                // is checked as 2 below.
                editor.Type("click Ghost", "cell " + At(ghost), "click Elevation Level", "key RightArrow", "key RightArrow", "click Elevation", "cell " + At(raised), "click Water", "click Lake", "cell " + At(lake), "wait");
                Assert.Equal(HexCellBiome.Desert, desert.CurrentBiome);
                Assert.Equal(HexCellBiome.LAKE, lake.CurrentBiome);
                // Rocks may end up as a blocker or as a feature; either one passes.
                Assert.Equal(HexCellFeature.Rocks, rocks.BlockerType != HexCellFeature.None ? rocks.BlockerType : rocks.CurrentFeatureType);
                Assert.True(ghost.IsGhostCell);
                Assert.Equal(2, raised.Elevation);
                Assert.Contains("Desert 1", editor.Type("map"));
            }
        }

        [Fact]
        public void ANewMapIsGeneratedOfTheChosenSizeShapeAndSeed()
        {
            // The map is not pre-generated, so this panel's size, shape and seed choices are the
            // only ones made.
            using (Start editor = OpenEditor(false))
            {
                string shown = editor.Type("click New Map", "click mapSizeDropdown", "click Medium", "click mapShapeDropdown", "click Action", "click customSeedInput", "type 77", "click generateButton", "wait 2");
                Assert.Contains("text: mapName = new...", shown);
                MapData map = TerraScape.Map.Editor.HexMapEditor.GetCurrentMapData();
                Assert.Equal(("77", MapSize.MEDIUM, MapShape.ACTION), (map.seed, map.mapSize, map.mapShape));
                int chunks = Configurations._configs.mapInfos.GetMapChunkSizesBySize(MapSize.MEDIUM).Value.chunkCount;
                // Cells are chunkCount² chunks of ChunkSizeX × ChunkSizeZ. If chunkCount were 3
                // and chunks 5 × 5, that would be 9 × 25 = 225 cells.
                Assert.Equal(chunks * chunks * HexMetrics.ChunkSizeX * HexMetrics.ChunkSizeZ, Cells.Length);
                Assert.Contains(Cells, c => !c.IsGhostCell && !c.IsUnderwater);
                Assert.Contains(Cells, c => c.CurrentFeatureType != HexCellFeature.None);
            }
        }

        [Fact]
        public void ARiverIsDrawnByADragAndRemoved()
        {
            using (Start editor = OpenEditor())
            {
                // The east neighbour must be land and no higher than the start, so the drag gives
                // the start an outgoing river pointing east.
                HexCell from = Cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.GetNeighbor(HexDirection.E) is HexCell e && !e.IsGhostCell && !e.IsUnderwater && e.Elevation <= c.Elevation);
                HexCell to = from.GetNeighbor(HexDirection.E);
                editor.Type("click River", "drag " + At(from) + " " + At(to), "wait");
                Assert.True(from.HasOutgoingRiver && from.OutgoingRiver == HexDirection.E && to.HasIncomingRiver);
                // Removing the river at the target cell must clear both ends.
                editor.Type("click Remove River", "cell " + At(to), "wait");
                Assert.False(from.HasRiver || to.HasRiver);
            }
        }

        [Fact]
        public void AMapIsSavedLoadedAndDeleted()
        {
            using (Start editor = OpenEditor())
            {
                string at = At(Land());
                // The ghost marks the saved map. Regenerating with the same seed drops it, so its
                // return proves the load.
                editor.Type("click Ghost", "cell " + at, "click Save Map", "click nameInput", "type island");
                Assert.Contains("text: mapName = island", editor.Type("click saveButton", "click okayButton"));
                editor.Type(NewMap.Split('|'));
                Assert.DoesNotContain(Cells, c => c.IsGhostCell && At(c) == at);
                Assert.Contains("text: mapName = island", editor.Type("click Load Map", "click island", "wait 2"));
                Assert.Contains(Cells, c => c.IsGhostCell && At(c) == at);
                editor.Type("click Load Map", "click Delete", "click positiveButton");
                // This expects the deleted map to have been the only file in the maps folder.
                Assert.Empty(Directory.GetFiles(MapsFolder));
            }
        }

        [Fact]
        public void AChallengeIsAuthoredSavedAndLoaded()
        {
            using (Start editor = OpenEditor(false))
            {
                editor.Type("click New Challenge", "click generateChallengeButton", "click Tree", "type 3", "click Gold", "type 500");
                editor.Type("click Save Challenge", "click nameInput", "type trial", "click saveButton", "click okayButton");
                // A fresh challenge empties the inputs, so the values seen after loading come from
                // the file.
                editor.Type("click New Challenge", "click generateChallengeButton");
                Assert.Contains("text: challengeName = trial", editor.Type("click Load Challenge", "click trial"));
                ChallengeData loaded = JsonUtility.FromJson<ChallengeData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Assets/ScriptableObjects/Challenges/trial.challengesave.json")));
                Assert.Equal(3, loaded.buildings.Single(b => b.buildingType == BuildingType.Tree).count);
                Assert.Equal(500, loaded.GetChallengeRankingValue(MapRanking.Gold));
                // Only inputs holding a positive value are compared, sorted, so their order on
                // screen does not matter.
                Assert.Equal(new[] { 3, 500 }, UnityEngine.Object.FindObjectsOfType<NumInputButton>().Select(b => b.GetValueAsInt()).Where(v => v > 0).OrderBy(v => v));
            }
        }

        [Fact]
        public void PaintingALandBiomeOnWaterRaisesItToLand()
        {
            using (Start editor = OpenEditor())
            {
                HexCell water = Land();
                // At the brush's starting level, the Elevation brush sinks the land cell under
                // water.
                editor.Type("click Elevation", "cell " + At(water), "wait");
                Assert.True(water.IsUnderwater);
                editor.Type("click Biome", "click Desert", "cell " + At(water), "wait");
                Assert.False(water.IsUnderwater);
                Assert.Equal(1, water.Elevation);
                Assert.Equal(HexCellBiome.Desert, water.CurrentBiome);
            }
        }

        [Fact]
        public void SavingUnderATakenNameAsksBeforeOverwriting()
        {
            using (Start editor = OpenEditor())
            {
                string[] save = { "click Save Map", "click nameInput", "type island", "click saveButton" };
                Assert.Contains("Saved successfully.", editor.Type(save));
                editor.Type("click okayButton");
                // The name field keeps "island", so this save hits the taken name and must ask
                // before writing.
                string again = editor.Type("click Save Map", "click saveButton");
                Assert.DoesNotContain("Saved successfully.", again);
                Assert.Contains("text: text = Overwrite the existing save?", again);
                Assert.Contains("Saved successfully.", editor.Type("click positiveButton"));
            }
        }

        [Fact]
        public void AGhostCellIsSavedWithoutItsFeature()
        {
            using (Start editor = OpenEditor())
            {
                // A cell with a feature is chosen so the save can show the feature dropped once
                // the cell is a ghost.
                HexCell forest = Land(0, true);
                editor.Type("click Ghost", "cell " + At(forest), "click Save Map", "click nameInput", "type island", "click saveButton");
                MapData saved = JsonUtility.FromJson<MapData>(File.ReadAllText(Path.Combine(MapsFolder, "island.mapsave.json")));
                HexCellData data = saved.allCellDatas.Single(d => d.coordinates.Equals(forest.Coordinates));
                Assert.True(data.isGhostCell);
                Assert.Equal(HexCellFeature.None, data.featureType);
                Assert.Equal(HexCellFeature.None, data.currentFeatureType);
            }
        }

        [Fact]
        public void AFileThatCannotBeReadIsNotLoaded()
        {
            using (Start editor = OpenEditor(false))
            {
                // A file with the map extension but no JSON is listed as "broken". Loading it must
                // fail and leave the load panel open.
                File.WriteAllText(Path.Combine(MapsFolder, "broken.mapsave.json"), "not a map");
                Assert.Contains("text: text = Loading failed.", editor.Type("click Load Map", "click broken"));
                Assert.Contains("panel: LoadMapPanel", editor.Type("show"));
            }
        }
    }
}
