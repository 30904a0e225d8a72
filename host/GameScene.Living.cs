using System.Collections.Generic;
using TerraScape.Animations;
using TerraScape.Audio;
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.EntitySystem;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Map.Decoration;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>
    /// The rest of the living map: the weather, the other ambiences, the world objects' clicks, the features' resource
    /// icons (billboards), and on each building prefab a crowd, a building entity and the animals (bunny and sheep) that
    /// walk from a spawn node around the building, a points cloud whose spawn node sends out entities that wander its
    /// linked nodes until they reach its despawn node, a clickable object, a placeable and a working clip with a sound.
    /// </summary>
    public static partial class GameScene
    {
        /// <summary>The seconds between the events of a building's working clip, each of which triggers its random effect.</summary>
        private const float WorkClipLength = 2f;

        /// <summary>The layer of the world objects that the click event manager's ray finds (Unity's Default layer).</summary>
        private const int ClickableLayer = 0;

        /// <summary>The seconds that an animal's call, a building's working sound and a toggle's click last.</summary>
        public const float SoundLength = 2f;

        /// <summary>
        /// The living map's other parts: the weather, the river, transition, waterfall, feature and animal ambiences,
        /// the world objects' clicks, the props that a building hides, and on each building prefab the node groups,
        /// a clickable object, the placeable with its trigger area and the working clip's effect with its sound.
        /// </summary>
        private static void CreateLivingMap()
        {
            CreateWeather();
            CreateOtherAmbiences();
            Set(new GameObject("ClickEventManager").AddComponent<ClickEventManager>(), "layerMask", (LayerMask)(1 << ClickableLayer));
            CreatePlaceableProp(Get<GameObject>(Object.FindObjectOfType<FeatureSpawner>(), "propPrefab"));
            CreateResourcesOverlay();
            foreach (Building building in Configurations().buildings.buildings)
            {
                foreach (Building.WeightedPrefab weightedPrefab in building.WeightedPrefabs)
                {
                    PlacedBuilding placed = weightedPrefab.prefab.GetComponent<PlacedBuilding>();
                    NodeConfigurator configurator = placed.GetComponentInChildren<NodeConfigurator>(true);
                    if (configurator.PointClouds.Count == 0)
                    {
                        AddLivingNodes(configurator);
                        CreateClickEvent(placed, building.BuildingName);
                        CreatePlaceable(placed);
                        CreateTriggeredAnimation(placed, building.BuildingType + "Work");
                    }
                }
            }
        }

        /// <summary>The weather system over the map, with three clouds and their shadows that the settings' toggles show.</summary>
        private static void CreateWeather()
        {
            GameObject weatherObject = new GameObject("WeatherSystem");
            weatherObject.SetActive(false);
            WeatherSystem weather = weatherObject.AddComponent<WeatherSystem>();
            List<GameObject> clouds = new List<GameObject>(), shadows = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                Vector3 offset = new Vector3((i - 1) * 40f, 0f, (i % 2) * 30f);
                clouds.Add(new GameObject("Cloud" + i));
                clouds[i].transform.SetParent(weatherObject.transform, false);
                clouds[i].transform.localPosition = offset + Vector3.up * 60f;
                shadows.Add(new GameObject("CloudShadow" + i));
                shadows[i].transform.SetParent(weatherObject.transform, false);
                shadows[i].transform.localPosition = offset;
            }
            Set(weather, "cloudGameObjects", clouds);
            Set(weather, "cloudShadowGameObjects", shadows);
            weatherObject.SetActive(true);
        }

        /// <summary>
        /// The close layer's river, transition, waterfall, feature and animal ambiences beside the biomes' and buildings',
        /// with a loop for each map transition and feature; a deer and an eagle in the middle of the map, whose calls the
        /// animal ambience plays now and then while they are near the view's centre.
        /// </summary>
        private static void CreateOtherAmbiences()
        {
            foreach (MapTransition transition in Configurations().mapTransitions.GetAllMapTransitions())
            {
                transition.AmbientClip ??= new AudioClip { name = transition.Transition + "Ambience" };
            }
            foreach (MapFeature feature in Configurations().mapFeatures.GetAllMapFeatures())
            {
                feature.AmbientClip ??= new AudioClip { name = feature.FeatureType + "Ambience" };
            }
            GameObject ambientObject = Object.FindObjectOfType<AmbientAudioSystem>().gameObject;
            AddAmbience<AmbientFeatureRiver>(ambientObject, "River");
            AddAmbience<AmbientFeatureTransitions>(ambientObject, "Transitions");
            AddAmbience<AmbientFeatureWaterfall>(ambientObject, "Waterfalls");
            AddAmbience<AmbientHexFeature>(ambientObject, "Features");
            AddAmbience<AmbientFeatureAnimals>(ambientObject, "Animals");

            foreach ((string name, AmbientFeatureAnimals.AnimalType type, Vector3 position) in new[] { ("Deer", AmbientFeatureAnimals.AnimalType.Deer, new Vector3(120f, 2f, 70f)), ("Eagle", AmbientFeatureAnimals.AnimalType.Eagle, new Vector3(100f, 2f, 60f)) })
            {
                AmbientAnimal animal = new GameObject(name).AddComponent<AmbientAnimal>();
                animal.transform.position = position;
                Set(animal, "animalType", type);
                Set(animal, "audioClips", new[] { Sound(name + "Call", SoundLength) });
            }
        }

        /// <summary>A sound that lasts the given seconds (blank, as the stand-in's clips are).</summary>
        public static AudioClip Sound(string name, float seconds)
        {
            AudioClip clip = new AudioClip { name = name };
            Set(clip, "<length>k__BackingField", seconds);
            return clip;
        }

        private static void AddAmbience<T>(GameObject ambientObject, string name) where T : AmbientFeature
        {
            GameObject feature = new GameObject(name);
            feature.transform.SetParent(ambientObject.transform, false);
            Set(feature.AddComponent<T>(), "ambientLayerTypes", new List<AmbientLayerType> { AmbientLayerType.Close });
        }

        /// <summary>
        /// The 3D overlay of the features' resources beside the preview's: over each cell with a feature its icon (the
        /// feature's image), a billboard that the billboard job manager turns to the camera; shown from the start. The
        /// canvas lies over the map, an element's prefab is hidden until the overlay shows it.
        /// </summary>
        private static void CreateResourcesOverlay()
        {
            Texture2D texture = new Texture2D(1, 1);
            foreach (MapFeature feature in Configurations().mapFeatures.GetAllMapFeatures())
            {
                feature.Image ??= Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            }
            ResourcesOverlay3D overlay = Object.FindObjectOfType<MapOverlayManager>().gameObject.AddComponent<ResourcesOverlay3D>();
            Set(overlay, "overlayType", MapOverlayManager.OverlayType.Resources);
            Set(overlay, "dontCreateButton", true);
            Set(overlay, "defaultActiveState", true);
            GameObject canvas = EngineLoop.CreatePrefab("ResourcesCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
            canvas.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Set(overlay, "canvasPrefab", canvas);
            GameObject element = OverlayElementPrefab<UIOverlayBillboardJobElement>("ResourceElement");
            element.SetActive(false);
            Set(element.GetComponent<UIOverlayBillboardJobElement>(), "images", new[] { Child<Image>(element, "icon") });
            Set(overlay, "elementPrefab", element);
        }

        /// <summary>An object on the placed building that, clicked, counts the building's name and plays its click effect.</summary>
        private static void CreateClickEvent(PlacedBuilding placed, string objectName)
        {
            GameObject clickable = new GameObject("ClickEvent");
            clickable.SetActive(false);
            clickable.transform.SetParent(placed.transform, false);
            clickable.transform.localPosition = Vector3.up;
            clickable.layer = ClickableLayer;
            clickable.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            ClickEventTrigger trigger = Unfilled<ClickEventTrigger>(clickable);
            ClickAction action = new ClickAction();
            action.randomPrefabs.Add(EngineLoop.CreatePrefab("ClickEventAction", typeof(ParticleSystem)));
            Set(trigger, "clickActions", new[] { action });
            Set(trigger, "objectName", objectName);
            Get<List<GameObject>>(placed, "activateWhenPlaced").Add(clickable);
        }

        /// <summary>A prop that a building hides: tagged removable, its model the hideable part, a collidable of its placeable.</summary>
        private static void CreatePlaceableProp(GameObject prop)
        {
            prop.tag = "Removable";
            GameObject model = new GameObject("Model");
            model.transform.SetParent(prop.transform, false);
            Placeable placeable = Unfilled<Placeable>(prop);
            Set(placeable, "hideableGameObject", model);
            Set(placeable, "triggerables", new List<Triggerable>());
            prop.AddComponent<BoxCollider>().isTrigger = true;
            prop.AddComponent<Rigidbody>();
            Unfilled<Collidable>(prop).placeable = placeable;
        }

        /// <summary>The building's placeable: its trigger area over the cell hides the props in it while previewed and removes them once placed.</summary>
        private static void CreatePlaceable(PlacedBuilding placed)
        {
            GameObject area = new GameObject("TriggerArea");
            area.transform.SetParent(placed.transform, false);
            BoxCollider collider = area.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            collider.size = new Vector3(20f, 20f, 20f);
            Placeable placeable = Unfilled<Placeable>(placed.gameObject);
            Set(placeable, "autoHideCollidingObjects", true);
            Set(placeable, "triggerables", new List<Triggerable> { Unfilled<Triggerable>(area) });
        }

        /// <summary>
        /// The working clip's effect on the building's animator: each event of the clip (every few seconds while the
        /// building works) starts or stops its dust, and starting it plays the clip's sound through the building's
        /// animation audio trigger.
        /// </summary>
        private static void CreateTriggeredAnimation(PlacedBuilding placed, string clipName)
        {
            Animator animator = Get<Animator>(placed, "animator");
            TriggerAmbientAnimationAudio audioTrigger = Get<TriggerAmbientAnimationAudio>(placed, "animationAudioTrigger");
            TriggerAmbientAnimationAudio.AnimationAudioSetting sound = new TriggerAmbientAnimationAudio.AnimationAudioSetting { nameID = "Work", audioClips = new[] { Sound(clipName, SoundLength) } };
            Set(audioTrigger, "animationAudioSettings", new[] { sound });
            GameObject dust = new GameObject("WorkDust", typeof(ParticleSystem));
            dust.transform.SetParent(animator.transform, false);
            TriggeredAnimation triggered = Unfilled<TriggeredAnimation>(animator.gameObject);
            Set(triggered, "potentialVisualEffectElements", new List<PotentialVfxElement> { new PotentialVfxElement { id = "Work", useParticleSystemsInstead = true, objectWithParticleSystems = dust, startChance = 1f, stopChance = 1f } });
            triggered.useAudio = true;
            triggered.audioTrigger = audioTrigger;
            Unfilled(() => AnimationEventCall.Add(animator, Get<string>(placed, "animationId"), nameof(TriggeredAnimation.TriggerRandomPotentialEffect), WorkClipLength));
        }

        /// <summary>Half the side of the square of the points cloud's nodes.</summary>
        private const float PointsCloudRadius = 0.4f;

        /// <summary>The crowd's, the building entity's and the animals' paths, and the points cloud, beside the villager's path.</summary>
        private static void AddLivingNodes(NodeConfigurator configurator)
        {
            configurator.Paths.Add(LivingPath(NodeBehaviorType.Crowd, 10, NodeBehaviorType.Move, 0.4f));
            configurator.Paths.Add(LivingPath(NodeBehaviorType.Building, 20, NodeBehaviorType.Move, 0.3f));
            configurator.Paths.Add(LivingPath(NodeBehaviorType.Bunny, 30, NodeBehaviorType.Despawn, 0.2f));
            configurator.Paths.Add(LivingPath(NodeBehaviorType.Sheep, 40, NodeBehaviorType.Despawn, 0.35f));
            configurator.PointClouds = new List<NodeGroup> { PointsCloud(50) };
        }

        /// <summary>A group of the type: a spawn node and three corners of a square of the half side around the building, the last of the given type.</summary>
        private static NodeGroup LivingPath(NodeBehaviorType type, int id, NodeBehaviorType last, float radius)
        {
            NodeGroup path = LivingNode<NodeGroup>(id, type, Vector3.zero);
            path.Children.Add(LivingNode<NodeData>(id + 1, NodeBehaviorType.Spawn, new Vector3(-1f, 0f, -1f) * radius));
            path.Children.Add(LivingNode<NodeData>(id + 2, NodeBehaviorType.Move, new Vector3(1f, 0f, -1f) * radius));
            path.Children.Add(LivingNode<NodeData>(id + 3, NodeBehaviorType.Move, new Vector3(1f, 0f, 1f) * radius));
            path.Children.Add(LivingNode<NodeData>(id + 4, last, new Vector3(-1f, 0f, 1f) * radius));
            return path;
        }

        /// <summary>A points cloud: a spawn node linked to two target nodes, linked to each other and to a despawn node.</summary>
        private static NodeGroup PointsCloud(int id)
        {
            NodeGroup cloud = LivingNode<NodeGroup>(id, NodeBehaviorType.PointsCloud, Vector3.zero);
            cloud.Children.Add(LivingNode<NodeData>(id + 1, NodeBehaviorType.Spawn, new Vector3(0f, 0f, -1f) * PointsCloudRadius));
            cloud.Children.Add(LivingNode<NodeData>(id + 2, NodeBehaviorType.Move, new Vector3(-1f, 0f, 0f) * PointsCloudRadius));
            cloud.Children.Add(LivingNode<NodeData>(id + 3, NodeBehaviorType.Move, new Vector3(1f, 0f, 0f) * PointsCloudRadius));
            cloud.Children.Add(LivingNode<NodeData>(id + 4, NodeBehaviorType.Despawn, new Vector3(0f, 0f, 1f) * PointsCloudRadius));
            cloud.Links.Add(new NodeLinkData { ID = id + 1, LinkIds = new List<int> { id + 2, id + 3 } });
            cloud.Links.Add(new NodeLinkData { ID = id + 2, LinkIds = new List<int> { id + 3, id + 4 } });
            cloud.Links.Add(new NodeLinkData { ID = id + 3, LinkIds = new List<int> { id + 2, id + 4 } });
            return cloud;
        }

        private static T LivingNode<T>(int id, NodeBehaviorType type, Vector3 localPosition) where T : NodeData, new()
        {
            T node = new T();
            Set(node, "id", id);
            Set(node, "behaviorType", type);
            Set(node, "localPosition", localPosition);
            return node;
        }
    }
}
