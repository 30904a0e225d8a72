using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.EntitySystem;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;
using Xunit;

namespace TerraScape.Tests
{
    /// <summary>
    /// Each test owns one Start in a using block, so the program shuts down and the folder goes
    /// even when an assertion fails.
    /// </summary>
    public class WorldTests
    {
        /// <summary>
        /// Lines are separated by '|' and split before typing. Seed 4242 builds the same map every
        /// run, so the cells picked with First are the same too.
        /// </summary>
        private const string NewMediumSquareGame = "click Free Game|click Medium Square|click customSeedInput|type 4242|click startButton|wait 2";

        /// <summary>A new game with a tree placed on a free land cell; returns the cell.</summary>
        private static HexCell PlaceTree(Start game, out int x, out int z)
        {
            game.Type(NewMediumSquareGame.Split('|'));
            // The first land cell that holds no feature and no building.
            HexCell cell = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None);
            // The commands take the column X + Z/2 with integer division; for example X 2 and Z 5
            // give column 4.
            x = cell.Coordinates.X + cell.Coordinates.Z / 2;
            z = cell.Coordinates.Z;
            // Point shows the preview over the cell, and cell places the tree there.
            game.Type("click Tree", "point " + x + " " + z, "cell " + x + " " + z);
            return cell;
        }

        private static List<IEntity> PersistentEntities()
        {
            EntityManager manager = Object.FindObjectOfType<EntityManager>();
            // The cast returns the manager's own list, so later changes show in it as long as the
            // field is not reassigned.
            return (List<IEntity>)typeof(EntityManager).GetField("persistentNodesList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        }

        [Fact]
        public void APlacedBuildingGetsAVillagerThatWalksItsPath()
        {
            using (Start game = new Start())
            {
                HexCell cell = PlaceTree(game, out _, out _);
                Assert.Equal(BuildingType.Tree, cell.BuildingType);
                // Node data is keyed by the cell's hash code.
                Assert.True(MetaNodeManager.TryGetCellNodeData(cell.GetHashCode(), out CellNodeData nodes));
                Assert.NotEmpty(nodes.MetaNodes);
                // The first persistent entity is the path walker, as the order Path, Crowd,
                // Building in the next test shows.
                IEntity villager = PersistentEntities()[0];
                Assert.Equal(cell.GetHashCode(), villager.InitialNode.HashCode);
                Vector3 before = villager.Transform.position;
                game.Type("wait");
                Vector3 after = villager.Transform.position;
                Assert.NotEqual(before, after);
                // The villager has moved but still stands on the tree's cell.
                Assert.Same(cell, Game.currentGame.hexGrid.GetCell(after));
            }
        }

        [Fact]
        public void CrowdsAnimalsAndThePointsCloudSpawnFromTheirNodesWalkAndDespawn()
        {
            using (Start game = new Start())
            {
                // The entity setting is raised before the game starts, so that the crowd and the
                // animals spawn.
                game.Type("click Settings", "click entitiesDropdown", "click High", "click Apply");
                PlaceTree(game, out _, out _);
                Assert.Equal(new[] { NodeBehaviorType.Path, NodeBehaviorType.Crowd, NodeBehaviorType.Building }, PersistentEntities().Select(e => e.InitialNode.BehaviorType));
                // Index 1 is the Crowd entity; its transforms are its members.
                Transform[] crowd = (Transform[])typeof(PersistentCrowdEntity).GetField("transforms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PersistentEntities()[1]);
                EntityManager manager = Object.FindObjectOfType<EntityManager>();
                List<IEntity> temps = (List<IEntity>)typeof(EntityManager).GetField("tempEntities", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
                // Reference equality counts each entity once, even if its type overrides Equals.
                HashSet<IEntity> seen = new HashSet<IEntity>(ReferenceEqualityComparer.Instance), died = new HashSet<IEntity>(ReferenceEqualityComparer.Instance);
                for (int i = 0; i < 12; i++)
                {
                    game.Type("wait");
                    // Died is taken before seen is updated, so an entity is only counted as gone
                    // after it was seen in an earlier wait.
                    died.UnionWith(seen.Where(e => !temps.Contains(e)));
                    seen.UnionWith(temps);
                    // There is one EntityData for the path and one for the building, one per crowd
                    // member and one per temp entity; for example, 5 crowd members and 3 temps
                    // give 10.
                    Assert.Equal(2 + crowd.Length + temps.Count, Object.FindObjectsOfType<EntityData>().Length);
                }
                Assert.Contains(died, e => e is TempEntity && !e.Alive && e.InitialNode.BehaviorType == NodeBehaviorType.Bunny);
                Assert.Contains(died, e => e is EntityFSM && !e.Alive && e.InitialNode.BehaviorType == NodeBehaviorType.Despawn && !e.Transform.gameObject.activeSelf);
                // Undo removes the tree, and with it every entity it spawned.
                game.Type("action Undo", "wait");
                Assert.Empty(PersistentEntities());
                Assert.Empty(temps);
                Assert.Empty(Object.FindObjectsOfType<EntityData>());
            }
        }

        [Fact]
        public void TheCloudsStandOverTheMapAndTheSettingsToggleHidesAndShowsThem()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                HexGrid grid = Game.currentGame.hexGrid;
                // The weather stands at the map's middle; for example, 4 chunks across and 3 down
                // give x = 138.56 and z = 90.
                Assert.Equal(new Vector3(grid.chunkCountX * 4 * 8.660254f, 0f, grid.chunkCountZ * 4 * 10f * 0.75f), Object.FindObjectOfType<WeatherSystem>().transform.position);
                Assert.Contains("found: Cloud0", game.Type("find Cloud"));
                string hidden = game.Type("key Escape", "click Settings", "click cloudsToggle", "click Apply", "find Cloud");
                Assert.DoesNotContain("found: Cloud0", hidden);
                // Hiding the clouds leaves their shadows.
                Assert.Contains("found: CloudShadow0", hidden);
                Assert.Contains("found: Cloud0", game.Type("click Settings", "click cloudsToggle", "click Apply", "find Cloud"));
            }
        }

        [Fact]
        public void AClickOnAPlacedBuildingsClickableCountsItAndPlaysItsClickEffect()
        {
            using (Start game = new Start())
            {
                PlaceTree(game, out int x, out int z);
                game.Type("action Deselect", "wait");
                Assert.Contains("found: ClickEventAction", game.Type("cell " + x + " " + z, "find ClickEventAction"));
                // There is exactly one entry for Tree, and it has counted one click.
                Assert.Equal(1, Assert.Single(Game.currentGame.localPlayer.GetGameStats().clickedObjects, c => c.objectName == "Tree").count);
            }
        }

        [Fact]
        public void TheRiverTransitionWaterfallFeatureAndAnimalAmbiencesPlayNearTheViewsCentre()
        {
            using (Start game = new Start())
            {
                // Seed 7 gives a fixed map with forest, a river and a waterfall in view.
                game.Type("click Free Game", "click Medium Full Land", "click customSeedInput", "type 7", "click startButton", "wait 2");
                HexCell[] forests = AmbientAudioSystem.Instance.CurrentCells.Where(c => c != null && c.CurrentFeatureType == HexCellFeature.Forest).ToArray();
                // The forest loop stands at the mean of the forest cells in view; for example,
                // cells at x 0 and x 10 put it at x 5.
                Vector3 middle = forests.Aggregate(Vector3.zero, (sum, c) => sum + c.WorldPosition) / forests.Length;
                string sounds = game.Type("find AudioSource");
                Assert.Contains("found: AudioSource at " + middle + " facing (0.00, 0.00, 0.00) playing ForestAmbience", sounds);
                Assert.Equal(2, Regex.Matches(sounds, "playing RiverBankAmbience").Count);
                Assert.Contains("playing SmallWaterfallAmbience", sounds);
                // Output over five waits is joined, so one deer or eagle call in any of them is
                // enough.
                string calls = string.Concat(Enumerable.Range(0, 5).Select(i => game.Type("wait", "find AudioSource")));
                Assert.Matches("playing (Deer|Eagle)Call", calls);
            }
        }

        [Fact]
        public void AWorkingBuildingsClipPlaysItsSoundAndAChallengeTogglePlaysItsClick()
        {
            using (Start game = new Start())
            {
                // The toggle click plays before the challenge starts.
                Assert.Contains("playing ChallengeToggleOn", game.Type("click Challenges", "click Challenge_challenge_1", "find AudioSource"));
                game.Type("click Start Challenge", "wait 2");
                HexCell cell = AmbientAudioSystem.Instance.CurrentCells.First(c => c != null && !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None);
                game.Type("click Tree", "cell " + (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z);
                string sounds = string.Concat(Enumerable.Range(0, 4).Select(i => game.Type("wait", "find AudioSource")));
                Assert.Contains("found: AudioSource at " + cell.WorldPosition + " facing (0.00, 0.00, 0.00) playing TreeWork", sounds);
            }
        }

        [Fact]
        public void ThePropsUnderAPreviewedBuildingHideAndThePlacedBuildingRemovesThem()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                HexCell cell = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None && c.props.Count >= 2);
                // The models are taken before placing, because the props list is emptied when the
                // building is placed.
                GameObject[] models = cell.props.Select(p => p.transform.Find("Model").gameObject).ToArray();
                int x = cell.Coordinates.X + cell.Coordinates.Z / 2, z = cell.Coordinates.Z;
                game.Type("click Tree", "point " + x + " " + z);
                Assert.All(models, m => Assert.False(m.activeSelf));
                // Three columns over moves the preview off the cell.
                game.Type("point " + (x + 3) + " " + z);
                Assert.All(models, m => Assert.True(m.activeSelf));
                game.Type("point " + x + " " + z, "cell " + x + " " + z);
                Assert.Empty(cell.props);
                // Unity's == reports destroyed objects as null, which `is null` would not.
                Assert.All(models, m => Assert.True(m == null));
            }
        }

        [Fact]
        public void TheFeaturesResourceIconsAreBillboardsThatFollowTheCamera()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                UIOverlayBillboardJobElement[] icons = Object.FindObjectsOfType<UIOverlayBillboardJobElement>();
                // Every feature cell has exactly one icon.
                Assert.Equal(Game.currentGame.hexGrid.cells.Count(c => c.CurrentFeatureType != HexCellFeature.None), icons.Length);
                Quaternion before = icons[0].transform.rotation;
                game.Type("hold CameraMove 1 0");
                Assert.NotEqual(before, icons[0].transform.rotation);
                Vector3 toCamera = (Camera.main.transform.position - icons[0].transform.position).normalized;
                // The icon's forward points at the camera, within 0.01.
                Assert.True(Vector3.Distance(toCamera, icons[0].transform.rotation * Vector3.forward) < 0.01f);
            }
        }

        [Fact]
        public void AClickOnAVillagerPlaysAClickActionWhereItStands()
        {
            using (Start game = new Start())
            {
                PlaceTree(game, out int x, out int z);
                // Without a preview, a click on the cell reaches the villager instead of placing
                // another building.
                game.Type("action Deselect", "wait");
                Assert.False(Game.currentGame.HasBuildingPreview);
                IEntity villager = PersistentEntities()[0];
                Assert.DoesNotContain(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("EntityClickAction"));
                game.Type("cell " + x + " " + z);
                ParticleSystem clickAction = Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("EntityClickAction"));
                Assert.True(Vector3.Distance(clickAction.transform.position, villager.Transform.position) < 1f);
            }
        }

        [Fact]
        public void TheAmbienceLoopsTheBiomeThatMostCellsAroundTheViewShow()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                AmbientAudioSystem ambient = AmbientAudioSystem.Instance;
                HexCell centre = ambient.GetCurrentCenterCell;
                Assert.NotNull(centre);
                Assert.Equal(AmbientLayerType.Close, ambient.CurrentAmbientLayer.GetAmbientLayerType);
                // Each biome's cell count is weighted by its multiplier; for example, 10 cells at
                // 1 lose to 6 cells at 2. On a tie, the biome first met wins, because the sort is
                // stable.
                HexCellBiome major = ambient.CurrentCells.Where(c => c != null).GroupBy(c => c.CurrentBiome)
                    .OrderByDescending(g => g.Count() * Configurations._configs.mapBiomes.GetAllBiomes().First(b => b.BiomeType == g.Key).AmbientWeightMultiplier).First().Key;
                AudioSource[] playing = Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).ToArray();
                Assert.Contains(playing, a => a.clip.name == major + "Ambience" && a.transform.position == centre.WorldPosition);
            }
        }

        [Fact]
        public void TheCellPropsAreMergedAndShownApartWhileABuildingIsPreviewedOnTheCell()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                HexGrid grid = Game.currentGame.hexGrid;
                MeshRenderer[] props = grid.cells.SelectMany(c => c.props).Select(p => p.GetComponent<MeshRenderer>()).ToArray();
                // Props are matched to cells by position, and the cell needs at least two of them
                // to form a cluster.
                HexCell cell = grid.cells.First(c => !c.IsGhostCell && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None && props.Count(p => grid.GetCell(p.transform.position) == c) >= 2);
                MeshRenderer[] onCell = props.Where(p => grid.GetCell(p.transform.position) == cell).ToArray();
                MeshRenderer merged = Object.FindObjectsOfType<MeshRenderer>().Single(r => r.name.StartsWith(cell.name + " Cluster#"));
                // The merged mesh holds three vertices per prop; for example, 4 props give 12.
                Assert.Equal(3 * onCell.Length, merged.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
                Assert.True(merged.enabled);
                // While merged, the single props draw nothing.
                Assert.All(onCell, p => Assert.False(p.enabled));
                int x = cell.Coordinates.X + cell.Coordinates.Z / 2, z = cell.Coordinates.Z;
                game.Type("click Tree", "point " + x + " " + z);
                Assert.False(merged.enabled);
                Assert.All(onCell, p => Assert.True(p.enabled));
                game.Type("point " + (x + 3) + " " + z);
                Assert.True(merged.enabled);
                Assert.All(onCell, p => Assert.False(p.enabled));
            }
        }

        [Fact]
        public void APlacedBuildingStartsWorkingAndBlendsToOneOfItsWorkingAnimations()
        {
            using (Start game = new Start())
            {
                HexCell cell = PlaceTree(game, out _, out _);
                Animator animator = TerraScape.Host.Scenes.Get<Animator>(cell.placedBuilding, "animator");
                game.Type("wait");
                Assert.True(animator.GetBool("isWorking"));
                float workType = animator.GetFloat(TerraScape.Host.GameScene.WorkTypeParameter);
                // The work type blends to 1 or 2, never in between.
                Assert.True(workType == 1f || workType == 2f);
            }
        }

        [Fact]
        public void ABuildingInTheSampledAreaPlaysItsLoopAndLetsItsAnimationsSound()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                // The cell lies inside the area the ambience samples.
                HexCell cell = AmbientAudioSystem.Instance.CurrentCells.First(c => c != null && !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None);
                game.Type("click Tree", "cell " + (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z, "wait");
                Assert.Equal(BuildingType.Tree, cell.BuildingType);
                Assert.True(cell.placedBuilding.GetComponentInChildren<TriggerAmbientAnimationAudio>().IsActive);
                // Exactly one TreeAmbience source is playing; sources without a clip are skipped.
                AudioSource loop = Assert.Single(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name == "TreeAmbience");
                Assert.Equal(cell.WorldPosition, loop.transform.position);
            }
        }
    }
}
