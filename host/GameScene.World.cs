using System;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Animations;
using TerraScape.Audio;
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.EntitySystem;
using TerraScape.Map.Decoration;
using TerraScape.Optimizations;
using UnityEngine;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>
    /// The living map: the scheduler of spread-out work, the merged meshes of the cells' props, the ambient sound around
    /// the camera, the buildings' working animations, the node graphs of the cells and the entities that walk them.
    /// </summary>
    public static partial class GameScene
    {
        /// <summary>Half the side of the square that a building's villager walks around its building.</summary>
        private const float VillagerPathRadius = 0.5f;

        /// <summary>The height of the camera's stick under which the close ambient layer plays.</summary>
        private const int AmbientCloseLayerHeight = 220;

        /// <summary>The animator parameter that blends a building's working animations.</summary>
        public const string WorkTypeParameter = "WorkType";

        /// <summary>
        /// The scene's world systems (made after Game, whose events they join as they wake): the Batcher, the
        /// BillboardJobManager, the GameOptimizer, the ambient audio, the MetaNodeManager and the EntityManager; the
        /// villager model and the click action that the entities' configuration points at; and on each building prefab
        /// its working animations and an object shown once the building is placed, with a NodeConfigurator that
        /// registers a path around the building.
        /// </summary>
        private static void CreateWorld()
        {
            new GameObject("Batcher").AddComponent<Batcher>();
            new GameObject("BillboardJobManager").AddComponent<BillboardJobManager>();
            Entities entities = Configurations().entities;
            if (entities.defaultConfigData.prefab == null)
            {
                GameObject villager = EngineLoop.CreatePrefab("Villager", typeof(EntityData), typeof(Animator), typeof(MeshRenderer));
                Set(villager.GetComponent<EntityData>(), "animator", villager.GetComponent<Animator>());
                Set(villager.GetComponent<EntityData>(), "meshRenderer", villager.GetComponent<MeshRenderer>());
                entities.defaultConfigData.prefab = villager;
            }
            CreateOptimizer(entities);
            new GameObject("MetaNodeManager").AddComponent<MetaNodeManager>();
            new GameObject("EntityManager").AddComponent<EntityManager>();

            if (entities.randomClickActionPrefabs.Count == 0)
            {
                entities.randomClickActionPrefabs.Add(EngineLoop.CreatePrefab("EntityClickAction", typeof(ParticleSystem)));
            }

            CreateAmbientAudio();

            foreach (Building building in Configurations().buildings.buildings)
            {
                foreach (Building.WeightedPrefab weightedPrefab in building.WeightedPrefabs)
                {
                    PlacedBuilding placed = weightedPrefab.prefab.GetComponent<PlacedBuilding>();
                    if ((Get<Array>(Get<AnimatorTriggerManager>(placed, "animatorTriggerManager"), "animationGroups")?.Length ?? 0) == 0)
                    {
                        CreateWorkingAnimations(placed);
                    }
                    List<GameObject> whenPlaced = Get<List<GameObject>>(placed, "activateWhenPlaced");
                    if (placed.GetComponentInChildren<NodeConfigurator>(true) == null)
                    {
                        GameObject nodes = new GameObject("Entities");
                        nodes.SetActive(false);
                        nodes.transform.SetParent(placed.transform, false);
                        NodeConfigurator configurator = nodes.AddComponent<NodeConfigurator>();
                        Set(configurator, "selfInitialize", true);
                        configurator.Paths = new List<NodeGroup> { VillagerPath() };
                        whenPlaced.Add(nodes);
                    }
                }
            }
            CreateLivingMap();
        }

        /// <summary>
        /// The optimizer with the object pool beside it (its pool of villager models as large as the most entities the settings allow), merging the props of each cell (one material, no LODs) into one mesh; the props that the
        /// feature spawner places each carry a mesh of their own and the helper that hands it to the optimizer.
        /// </summary>
        private static void CreateOptimizer(Entities entities)
        {
            GameObject optimizerObject = new GameObject("GameOptimizer");
            optimizerObject.SetActive(false);
            GameOptimizer optimizer = optimizerObject.AddComponent<GameOptimizer>();
            ObjectPool pool = optimizerObject.AddComponent<ObjectPool>();
            Set(pool, "objectPoolConfigs", new List<ObjectPoolConfig> { new ObjectPoolConfig(entities.defaultConfigData.prefab, new Vector2Int(1, entities.amountSettings.Max(a => a.amount))) });
            OptimizationGroupData props = new OptimizationGroupData();
            Set(props, "isActive", true);
            Set(props, "groupType", OptimizationGroupType.Props);
            Set(props, "combineMethod", CombineMethodType.FastSingleMaterial);
            Set(optimizer, "optimize", true);
            Set(optimizer, "optimizationGroupDatas", new[] { props });
            optimizerObject.SetActive(true);

            GameObject prop = Unfilled(() => EngineLoop.CreatePrefab("Prop", typeof(MeshFilter), typeof(MeshRenderer), typeof(BatchEntityHelper)));
            Mesh mesh = new Mesh { name = "PropMesh" };
            mesh.vertices = new[] { new Vector3(-0.5f, 0f, 0f), new Vector3(0.5f, 0f, 0f), new Vector3(0f, 1f, 0f) };
            mesh.triangles = new[] { 0, 1, 2 };
            prop.GetComponent<MeshFilter>().sharedMesh = mesh;
            prop.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "PropMaterial" };
            BatchEntityHelper helper = prop.GetComponent<BatchEntityHelper>();
            Set(helper, "optimizationGroupType", OptimizationGroupType.Props);
            helper.MeshCombineObjects = new List<MeshCombineObject> { new MeshCombineObject(prop, prop.GetComponent<MeshRenderer>(), prop.GetComponent<MeshFilter>()) };
            Set(UnityEngine.Object.FindObjectOfType<FeatureSpawner>(), "propPrefab", prop);
        }

        /// <summary>
        /// The ambient soundscape: a close layer while the camera's stick is below the threshold and a far one above,
        /// each with its 2D loop; on the close layer the biomes feature with a loop for each biome of the map (none past its edge) and the buildings
        /// feature with a loop for each building type, which also lets the buildings in view play their animations'
        /// sounds; started (no script of the game starts it) to sample, once the game is initialized, the cells around
        /// the one at the centre of the view.
        /// </summary>
        private static void CreateAmbientAudio()
        {
            foreach (MapBiome biome in Configurations().mapBiomes.GetAllBiomes())
            {
                if (biome.AmbientClip == null && biome.BiomeType != HexCellBiome.GHOST && biome.BiomeType != HexCellBiome.OutOfBounds)
                {
                    biome.AmbientClip = new AudioClip { name = biome.BiomeType + "Ambience" };
                }
            }
            foreach (Building building in Configurations().buildings.buildings)
            {
                if (building.AmbientClip == null)
                {
                    building.AmbientClip = new AudioClip { name = building.BuildingType + "Ambience" };
                }
            }
            GameObject ambientObject = new GameObject("AmbientAudioSystem");
            ambientObject.SetActive(false);
            AmbientAudioSystem ambient = ambientObject.AddComponent<AmbientAudioSystem>();
            Set(ambient, "ambientLayers", new[] { AmbientLayer(AmbientLayerType.Close, AmbientCloseLayerHeight), AmbientLayer(AmbientLayerType.Far, int.MaxValue) });
            GameObject biomes = new GameObject("Biomes");
            biomes.transform.SetParent(ambientObject.transform, false);
            Set(biomes.AddComponent<AmbientFeatureBiomes>(), "ambientLayerTypes", new List<AmbientLayerType> { AmbientLayerType.Close });
            GameObject buildings = new GameObject("Buildings");
            buildings.transform.SetParent(ambientObject.transform, false);
            Set(buildings.AddComponent<AmbientFeatureBuildings>(), "ambientLayerTypes", new List<AmbientLayerType> { AmbientLayerType.Close });
            ambientObject.SetActive(true);
            ambient.Initialize();
        }

        private static AmbientLayer AmbientLayer(AmbientLayerType type, int heightThreshold)
        {
            AmbientLayer layer = new AmbientLayer();
            Set(layer, "name", type.ToString());
            Set(layer, "ambientLayerType", type);
            Set(layer, "heightThreshhold", heightThreshold);
            Set(layer, "audioclip", new AudioClip { name = type + "LayerAmbience" });
            Set(layer, "sampleRange", 2);
            return layer;
        }

        /// <summary>
        /// The building's animation manager drives the building's animator: it starts it working once the building is
        /// placed, then blends its "WorkType" between the working animations (1 and 2, the second twice as often)
        /// every few seconds.
        /// </summary>
        private static void CreateWorkingAnimations(PlacedBuilding placed)
        {
            AnimatorTriggerManager manager = Get<AnimatorTriggerManager>(placed, "animatorTriggerManager");
            Type triggerType = typeof(AnimatorTriggerManager).GetNestedType("AnimationTrigger", System.Reflection.BindingFlags.NonPublic);
            Array triggers = Array.CreateInstance(triggerType, 2);
            for (int i = 0; i < triggers.Length; i++)
            {
                object trigger = Activator.CreateInstance(triggerType);
                Set(trigger, "value", i + 1);
                Set(trigger, "paramName", WorkTypeParameter);
                Set(trigger, "weight", i + 1);
                Set(trigger, "transitionTime", 0.5f);
                Set(trigger, "playTime", new Vector2(3f, 6f));
                triggers.SetValue(trigger, i);
            }
            Type groupType = typeof(AnimatorTriggerManager).GetNestedType("AnimationGroup", System.Reflection.BindingFlags.NonPublic);
            object group = Activator.CreateInstance(groupType);
            Set(group, "name", "Work");
            Set(group, "triggerType", AnimatorTriggerManager.TriggerType.BlendTree);
            Set(group, "animationTriggers", triggers);
            Array groups = Array.CreateInstance(groupType, 1);
            groups.SetValue(group, 0);
            Set(manager, "animationGroups", groups);
            Set(manager, "animator", Get<Animator>(placed, "animator"));
        }

        /// <summary>A path group: four corners around the building's centre, walked in turn.</summary>
        private static NodeGroup VillagerPath()
        {
            NodeGroup path = new NodeGroup();
            Set(path, "behaviorType", NodeBehaviorType.Path);
            Vector3[] corners = { new Vector3(-1f, 0f, -1f), new Vector3(1f, 0f, -1f), new Vector3(1f, 0f, 1f), new Vector3(-1f, 0f, 1f) };
            for (int i = 0; i < corners.Length; i++)
            {
                NodeData node = new NodeData();
                Set(node, "id", i + 1);
                Set(node, "behaviorType", NodeBehaviorType.Move);
                Set(node, "localPosition", corners[i] * VillagerPathRadius);
                path.Children.Add(node);
            }
            return path;
        }
    }
}
