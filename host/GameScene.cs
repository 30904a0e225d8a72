using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using TerraScape.Animations;
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Map.Decoration;
using TerraScape.Map.Editor;
using TerraScape.Networking;
using TerraScape.Save;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;
using NetworkManager = TerraScape.Networking.NetworkManager;

namespace TerraScape.Host
{
    /// <summary>
    /// The game scene: the camera rig, the "Hex Grid" with its cell and chunk prefabs, the input objects,
    /// Game with its network and animation prefabs, and the in-game canvas with the GameMenu and its panels.
    /// </summary>
    public static partial class GameScene
    {
        public static void Build()
        {
            BuildCommon();
            CreateBuildingPrefabs();
            UnityEngine.Object.FindObjectOfType<EventSystem>().gameObject.AddComponent<InputSystemUIInputModule>();

            HexGrid hexGrid = CreateHexGrid();
            CreateCameraRig(hexGrid);
            CreateInput();

            GameObject canvas = CreateCanvas();
            // the console's input and output, hidden until the console's panel shows them
            Ui<TerraScape.UI.Console>(canvas.transform, "Console").gameObject.SetActive(false);
            GameObject menu = new GameObject("GameMenu", typeof(RectTransform));
            menu.transform.SetParent(canvas.transform, false);
            menu.SetActive(false);
            menu.AddComponent<Canvas>();
            menu.AddComponent<CanvasGroup>();
            GameMenu gameMenu = menu.AddComponent<GameMenu>();
            foreach (Type type in new[] { typeof(UiManager), typeof(SelectionManager), typeof(TooltipPanel), typeof(CardInfoDynamicPanel), typeof(CardInfoStaticPanel),
                typeof(SaveLoadManager), typeof(MapMarkerPanelVertical) })
            {
                Ui<Component>(menu.transform, type.Name, type);
            }
            Set(gameMenu, "glossaryPanel", CreateGlossary(menu.transform));
            Set(gameMenu, "deckTreePanel", CreateDeckTree(menu.transform));
            Set(gameMenu, "mapRatingPanel", CreateMapRating(menu.transform));
            Set(gameMenu, "buildingsPanel", CreateBuildingsPanel(menu.transform));
            CreateEscMenu(menu.transform);
            CreateSaveAndLoad(menu.transform);
            CreateMapOverlays(menu.transform);
            CreateInWorldUi(menu);
            CreateCardPanels(menu.transform);
            CreateGlossaryTabsAndDeckTreeStates(menu.transform);
            new GameObject("GlobalObjectiveManager").AddComponent<TerraScape.Objectives.GlobalObjectiveManager>();
            CreateIngameMultiplayerPanel(menu.transform, gameMenu);
            CreateNotices(menu.transform, gameMenu);
            CreateInputPrompts(menu.transform);
            CreateGlossaryButton(menu.transform, gameMenu);
            CreateObjectivePanel(menu.transform, gameMenu);
            menu.SetActive(true);
            // the deck choice and the multiplayer game-over panels that the game menu woke with hold the gamepad's selection, a game-over panel on its Main Menu button with the camera locked
            CardCycling(Get<DeckChoicePanel>(gameMenu, "deckChoicePanel"));
            IngameMultiplayerPanel multiplayer = Get<IngameMultiplayerPanel>(gameMenu, "ingameMultiplayerPanel");
            foreach (Panel gameOver in new[] { Get<Panel>(multiplayer, "multiplayerVSGameOverPanel"), Get<Panel>(multiplayer, "multiplayerCoopGameOverPanel") })
            {
                Set(gameOver, "registerAsActive", true);
                FirstSelected(gameOver, GameOverMainMenuButton(gameOver).gameObject);
                Set(gameOver, "cameraLockMask", FullLock());
            }
            // the rating's points, tier and progress stand in its content, shown and hidden with it
            PartsIntoContent(Get<MapRatingPanel>(gameMenu, "mapRatingPanel"), "currentPointsTextfield", "targetPointsTextfield", "bannerTextfield", "bannerLoca", "descriptionLoca", "tierImage", "tierBackground", "markerContainer", "mapPointsContainer", "progressbarContainer");
            // the selection manager's record of the selection starts empty
            Set(menu.GetComponentInChildren<SelectionManager>(), "currentSelectedObject", null);

            GameObject gameObject = new GameObject("Game");
            gameObject.SetActive(false);
            TerraScape.Gameplay.Game game = Unfilled<TerraScape.Gameplay.Game>(gameObject);
            Set(game, "networkManagerPrefab", NetworkManager._networkManager);
            Set(game, "gameNetworkingPrefab", EngineLoop.CreatePrefab("GameNetworking", typeof(NetworkIdentity), typeof(GameNetworking)).GetComponent<GameNetworking>());
            game.hexGrid = hexGrid;
            Set(game, "buildingsContainer", new GameObject("Buildings").transform);
            game.pointsAndReachAnimationPrefab = EngineLoop.CreatePrefab("PointsAndReachAnimation", typeof(PointsAndReachAnimation)).GetComponent<PointsAndReachAnimation>();
            Set(game, "previewReachPrefab", EngineLoop.CreatePrefab("PreviewReach", typeof(PreviewReach)).GetComponent<PreviewReach>());
            game.gameMenu = gameMenu;
            gameObject.SetActive(true);
            CreateGameOver(gameMenu);
            CreateChallengeRatings(gameMenu);
            CreateChallengeInfo(gameMenu);
            CreateSceneParts(gameMenu);
            CreateWorld();

            // the panels that are not on the screen at the start of a game are closed
            foreach (Panel panel in canvas.GetComponentsInChildren<Panel>(true))
            {
                if ((panel.transform.parent == menu.transform || panel.transform.parent == canvas.transform) && !IsShownAtStart(panel))
                {
                    Set(panel, "deactivateContentAtStart", true);
                }
            }

            SceneGlue.Localizer(canvas);
            CreateGameManager();
            GameManager.onInitializationComplete += InitializeGame;

            void InitializeGame(GameManager manager)
            {
                GameManager.onInitializationComplete -= InitializeGame;
                game.Initialize();
            }
        }

        /// <summary>The glossary, closed: its tabs wait in its hidden content; the merged buildings' tab shows a formation of a centre and six outer icons.</summary>
        private static GlossaryPanel CreateGlossary(Transform parent)
        {
            GlossaryPanel glossary = HiddenPanel<GlossaryPanel>(parent);
            // a registered panel: its Back closes it
            Set(glossary, "registerAsActive", true);
            Transform content = Get<RectTransform>(glossary, "content");
            GlossaryMergedBuildingsPanel mergedBuildings = Ui<GlossaryMergedBuildingsPanel>(content);
            Set(mergedBuildings, "centerBuildingIcon", Ui<BuildingIcon>(mergedBuildings.transform, "CenterBuildingIcon"));
            BuildingIcon[] outer = new BuildingIcon[6];
            for (int i = 0; i < outer.Length; i++)
            {
                outer[i] = Ui<BuildingIcon>(mergedBuildings.transform, "OuterBuildingIcon" + i);
            }
            Set(mergedBuildings, "outerBuildingIcons", outer);
            Set(glossary, "mergedBuildingsPanel", mergedBuildings);
            Set(glossary, "decksPanel", Ui<GlossaryDecksPanel>(content));
            Set(glossary, "hintsPanel", Ui<GlossaryHintsPanel>(content));
            return glossary;
        }

        /// <summary>The camera held still in each way (move, angle, rotation, zoom), as the game's own full lock.</summary>
        private static CameraLockMask FullLock()
        {
            CameraLockMask mask = new CameraLockMask();
            mask.Lock();
            return mask;
        }

        /// <summary>The deck tree, closed: a level for each keep upgrade after the first, a button for each deck that can be drawn; the decks of a tier (the decks they depend on a tier above) in a row, the rows one under the other.</summary>
        private static DeckTreePanel CreateDeckTree(Transform parent)
        {
            DeckTreePanel deckTree = HiddenPanel<DeckTreePanel>(parent);
            Transform content = Get<RectTransform>(deckTree, "content");
            content.gameObject.AddComponent<VerticalLayoutGroup>();
            int Tier(Deck d) => d.HasDeckDependency ? 1 + d.DeckDependenciesAnd.Concat(d.DeckDependenciesOr).Max(t => Tier(Configurations().decks.GetDeckByType(t))) : 0;
            int levels = 0;
            foreach (TerraScape.Configs.Map map in Configurations().mapInfos.maps)
            {
                levels = Mathf.Max(levels, map.KeepUpgrades.Count - 1);
            }
            System.Collections.Generic.List<DeckTreeLevel> treeLevels = new System.Collections.Generic.List<DeckTreeLevel>();
            for (int i = 0; i < levels; i++)
            {
                treeLevels.Add(Ui<DeckTreeLevel>(content, "DeckTreeLevel" + (i + 1)));
            }
            Set(deckTree, "treeLevels", treeLevels);
            System.Collections.Generic.List<DeckTreeButton> buttons = new System.Collections.Generic.List<DeckTreeButton>();
            foreach (Deck deck in Configurations().decks.decks.OrderBy(Tier))
            {
                if (deck.RandomSelectable)
                {
                    string tier = "DeckTreeTier" + Tier(deck);
                    Transform row = content.Find(tier) ?? Ui<HorizontalLayoutGroup>(content, tier).transform;
                    DeckTreeButton button = Ui<DeckTreeButton>(row, "DeckTreeButton_" + deck.DeckType);
                    Set(button, "deckType", deck.DeckType);
                    buttons.Add(button);
                }
            }
            Set(deckTree, "deckTreeButtons", buttons);
            return deckTree;
        }

        /// <summary>
        /// The prefabs that the configuration asset points at in the project: each building variant's (one object that
        /// shows the preview and stands placed on the map) and the particles that fly from the reach to a new building.
        /// </summary>
        private static void CreateBuildingPrefabs()
        {
            BuildingPreviewSettings previewSettings = Configurations().buildingPreviewSettings;
            if (previewSettings.InfluenceParticle == null)
            {
                previewSettings.InfluenceParticle = EngineLoop.CreatePrefab("InfluenceParticle", typeof(ParticleSystem), typeof(TrailRenderer), typeof(InfluenceParticleSystem));
            }
            foreach (Building building in Configurations().buildings.buildings)
            {
                for (int i = 0; i < building.WeightedPrefabs.Count; i++)
                {
                    Building.WeightedPrefab weightedPrefab = building.WeightedPrefabs[i];
                    if (weightedPrefab.prefab == null)
                    {
                        weightedPrefab.prefab = EngineLoop.CreatePrefab(building.BuildingName + "_" + weightedPrefab.buildingVariant, typeof(BuildingPreview), typeof(PlacedBuilding));
                        Get<DecalProjector>(weightedPrefab.prefab.GetComponent<PlacedBuilding>(), "highlightDecalProjector").material = new Material(Shader.Find("HDRP/Decal"));
                        building.WeightedPrefabs[i] = weightedPrefab;
                    }
                }
            }
        }

        /// <summary>
        /// The labels over the map: the prefabs of the points labels (the animated one counts up in steps of 0.075 s
        /// and goes back to its pool a second after it has counted) and of the keep's button.
        /// </summary>
        private static void CreateInWorldUi(GameObject menu)
        {
            InWorldUiPoolingSystem pooling = Ui<InWorldUiPoolingSystem>(menu.transform);
            Set(pooling, "pointsLabel", UiPrefab<PointsLabel>("PointsLabel"));
            PointsLabelAnimated animated = UiPrefab<PointsLabelAnimated>("PointsLabelAnimated");
            Type stepType = typeof(PointsLabelAnimated).GetNestedType("AnimationStep", System.Reflection.BindingFlags.NonPublic);
            Array steps = Array.CreateInstance(stepType, 1);
            object step = Activator.CreateInstance(stepType);
            Set(step, "pointLimit", int.MaxValue);
            Set(step, "pointsAnimationStepSec", 0.075f);
            steps.SetValue(step, 0);
            Set(animated, "pointAnimationSettings", steps);
            Type qualityType = typeof(PointsLabelAnimated).GetNestedType("QualityRect", System.Reflection.BindingFlags.NonPublic);
            System.Collections.IList qualityRects = (System.Collections.IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(qualityType));
            foreach (PointsQuality quality in Enum.GetValues(typeof(PointsQuality)))
            {
                object qualityRect = Activator.CreateInstance(qualityType);
                Set(qualityRect, "quality", quality);
                Set(qualityRect, "qualityRect", Ui<RectTransform>(animated.transform, quality + "QualityRect"));
                Set(qualityRect, "despawnDelay", 1f);
                Set(qualityRect, "pitch", 1f);
                qualityRects.Add(qualityRect);
            }
            Set(animated, "qualityRects", qualityRects);
            Set(animated, "defaultQualityRect", Get<RectTransform>(qualityRects[0], "qualityRect"));
            PersistentCall.Add(animated, nameof(PointsLabelAnimated.onPointsAnimationFinished), animated, nameof(PointsLabelAnimated.HidePooledObject));
            Set(pooling, "pointsLabelAnimated", animated);
            Set(pooling, "pointsRangeLabelAnimated", UiPrefab<PointsRangeLabelAnimated>("PointsRangeLabelAnimated"));
            Set(pooling, "buildingButton", UiPrefab<BuildingButton>("BuildingButton"));
            Set(pooling, "gameMenu", menu.GetComponent<Canvas>());
        }

        private static T UiPrefab<T>(string name) where T : Component
        {
            return EngineLoop.CreatePrefab(name, typeof(RectTransform), typeof(T)).GetComponent<T>();
        }

        /// <summary>The map overlays: the preview's points, a label on each cell in the building's reach and one on the cell itself.</summary>
        private static void CreateMapOverlays(Transform parent)
        {
            GameObject overlays = new GameObject("MapOverlayManager", typeof(RectTransform));
            overlays.transform.SetParent(parent, false);
            overlays.AddComponent<MapOverlayManager>();
            PooledPreviewOverlay preview = overlays.AddComponent<PooledPreviewOverlay>();
            Set(preview, "overlayType", MapOverlayManager.OverlayType.Preview);
            Set(preview, "dontCreateButton", true);
            Set(preview, "canvasPrefab", EngineLoop.CreatePrefab("PreviewCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup)));
            Set(preview, "elementPrefab", OverlayElementPrefab<UIBuildingInfluenceElement>("InfluenceElement"));
            Set(preview, "centerElement", OverlayElementPrefab<UIPreviewCenterElement>("PreviewCenterElement"));
            CreateToggleOverlays(overlays);
        }

        /// <summary>A label of an overlay, placed through its own RectTransform.</summary>
        private static GameObject OverlayElementPrefab<T>(string name) where T : UIOverlayCellElement
        {
            GameObject element = EngineLoop.CreatePrefab(name, typeof(RectTransform), typeof(T));
            RectTransform madeUp = Get<RectTransform>(element.GetComponent<T>(), "rectTransform");
            if (madeUp != null && madeUp != element.transform)
            {
                UnityEngine.Object.DestroyImmediate(madeUp.gameObject);
            }
            Set(element.GetComponent<T>(), "rectTransform", element.transform);
            Set(element.GetComponent<T>(), "images", new Image[0]);
            return element;
        }

        /// <summary>
        /// The hand of cards, with the prefabs of its building, legendary building and special cards; the cards' drop slots
        /// stand in an arc along the screen's bottom edge, each card moves to its slot.
        /// </summary>
        private static BuildingsPanel CreateBuildingsPanel(Transform parent)
        {
            BuildingsPanel buildingsPanel = Ui<BuildingsPanel>(parent);
            Set(buildingsPanel, "defaultBuildingButton", CardPrefab<BuildingCardButton>("BuildingCard"));
            Set(buildingsPanel, "legendaryBuildingButton", CardPrefab<BuildingCardButton>("LegendaryBuildingCard"));
            Set(buildingsPanel, "defaultExtraCardButtonButton", CardPrefab<ExtraCardButton>("ExtraCard"));
            RadialLayout slots = Ui<RadialLayout>(buildingsPanel.transform, "buildingsDummyContainer");
            Set(buildingsPanel, "buildingsDummyContainer", slots.transform);
            Set(slots, "radialDistance", 2000f);
            Set(slots, "maxAngleOffset", 20f);
            Set(slots, "maxElementDistanceAngle", 4f);
            return buildingsPanel;
        }

        /// <summary>A card: a button on the card's own object whose click selects the card, the pointer resting on it shows its info; it is dragged to another place in the hand.</summary>
        private static T CardPrefab<T>(string name) where T : CardButton
        {
            GameObject card = EngineLoop.CreatePrefab(name, typeof(RectTransform), typeof(CanvasGroup), typeof(Button), typeof(CardInfoHoverable), typeof(T), typeof(Draggable));
            Set(card.GetComponent<Draggable>(), "childPositionLerpSpeed", 10f);
            T cardButton = card.GetComponent<T>();
            Button button = card.GetComponent<Button>();
            Button madeUp = Get<Button>(cardButton, "button");
            if (madeUp != null && madeUp != button)
            {
                UnityEngine.Object.DestroyImmediate(madeUp.gameObject);
            }
            Set(cardButton, "button", button);
            PersistentCall.Add(button, cardButton, nameof(CardButton.SelectCard));
            return cardButton;
        }

        /// <summary>What the card info beside the pointer, the pinned card info and the notifications show stands in their content, shown and hidden with it.</summary>
        private static void CreateCardInfoContent(GameMenu gameMenu)
        {
            foreach (Panel info in gameMenu.GetComponentsInChildren<Notification>(true).Prepend<Panel>(gameMenu.GetComponentInChildren<CardInfoDynamicPanel>(true)).Prepend(gameMenu.GetComponentInChildren<CardInfoStaticPanel>(true)))
            {
                PartsIntoContent(info);
            }
        }

        /// <summary>
        /// The map rating, closed, with a text for each way a game can stand or end, and the buttons of a game's end, each shown by
        /// the endings that offer it: Main Menu and View Map by every one, Retry by those of a game played alone (a multiplayer game is not retried).
        /// </summary>
        private static MapRatingPanel CreateMapRating(Transform parent)
        {
            MapRatingPanel mapRating = HiddenPanel<MapRatingPanel>(parent);
            RectTransform content = Get<RectTransform>(mapRating, "content");
            Button nextChallenge = MenuButton(content, "Next Challenge", mapRating, nameof(MapRatingPanel.NextChallenge));
            Set(mapRating, "nextChallengeButton", nextChallenge);
            GameObject mainMenu = MenuButton(content, "Main Menu", mapRating, nameof(MapRatingPanel.MainMenu)).gameObject;
            GameObject retry = MenuButton(content, "Retry", mapRating, nameof(MapRatingPanel.Retry)).gameObject;
            GameObject viewMap = MenuButton(content, "View Map", mapRating, nameof(MapRatingPanel.ViewMap)).gameObject;
            Set(mapRating, "allGameOverButtons", new List<GameObject> { nextChallenge.gameObject, mainMenu, retry, viewMap });
            Array states = Enum.GetValues(typeof(GameOverState));
            MapRatingPanel.GameOverCondition[] conditions = new MapRatingPanel.GameOverCondition[states.Length];
            for (int i = 0; i < conditions.Length; i++)
            {
                GameOverState state = (GameOverState)states.GetValue(i);
                conditions[i] = new MapRatingPanel.GameOverCondition { name = state.ToString(), gameOverState = state, locaID = "ui_game_over_" + state.ToString().ToLowerInvariant() };
                conditions[i].activatedElements = state == GameOverState.running ? new List<GameObject>()
                    : state is GameOverState.MPMapFull or GameOverState.MPCannotBuild or GameOverState.MPGameOver or GameOverState.MPWon ? new List<GameObject> { mainMenu, viewMap } : new List<GameObject> { mainMenu, retry, viewMap };
            }
            Set(mapRating, "gameOverConditions", conditions);
            // closed by its Back key and by the panels that close it; with the gamepad the camera stays still while it shows
            BackEvent(mapRating, mapRating.ClosePanel);
            Set(mapRating, "cameraLockMask", FullLock());
            return mapRating;
        }

        /// <summary>A panel whose content the scene holds hidden until the game opens it.</summary>
        private static T HiddenPanel<T>(Transform parent) where T : Panel
        {
            T panel = Ui<T>(parent);
            RectTransform content = Ui<RectTransform>(panel.transform, "Content");
            content.gameObject.SetActive(false);
            Set(panel, "content", content);
            return panel;
        }

        /// <summary>The panels on the screen when a game starts: the overlay that fades in the scene, the hand of cards, the deck and keep buttons with their progress, the map markers, a challenge's name.</summary>
        private static bool IsShownAtStart(Panel panel)
        {
            return panel is OverlayPanel || panel is BuildingsPanel || panel is DeckButtonPanel || panel is KeepButtonPanel || panel is DeckProgressPanel || panel is MapMarkerPanelVertical || panel is ChallengeInfoPanel;
        }

        /// <summary>The pause menu, closed, with its buttons; a button's label is its name.</summary>
        private static void CreateEscMenu(Transform parent)
        {
            EscMenuPanel escMenu = HiddenPanel<EscMenuPanel>(parent);
            RectTransform content = Get<RectTransform>(escMenu, "content");
            Set(escMenu, "escMenuContent", content);
            MenuButton(content, "Continue", escMenu, nameof(EscMenuPanel.SelectContinue));
            Set(escMenu, "retryButton", MenuButton(content, "Retry", escMenu, nameof(EscMenuPanel.SelectRetry)));
            Set(escMenu, "saveButton", MenuButton(content, "Save", escMenu, nameof(EscMenuPanel.SelectSave)));
            Set(escMenu, "loadButton", MenuButton(content, "Load", escMenu, nameof(EscMenuPanel.SelectLoad)));
            MenuButton(content, "Settings", escMenu, nameof(EscMenuPanel.SelectSettings));
            Set(escMenu, "saveAndQuitButton", MenuButton(content, "Save & Quit", escMenu, nameof(EscMenuPanel.SelectSaveQuit)));
            MenuButton(content, "Main Menu", escMenu, nameof(EscMenuPanel.SelectMainMenu));
            MenuButton(content, "Quit", escMenu, nameof(EscMenuPanel.SelectQuit));
        }

        /// <summary>A button named as its label, whose click calls the method on the target.</summary>
        private static Button MenuButton(Transform parent, string label, Component target, string method)
        {
            Button button = Ui<Button>(parent, label);
            PersistentCall.Add(button, target, method);
            return button;
        }

        /// <summary>A UI object under the parent.</summary>
        private static T Ui<T>(Transform parent, string name = null, Type type = null) where T : Component
        {
            GameObject child = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            type = type ?? typeof(T);
            return type == typeof(RectTransform) ? (T)(Component)child.transform : (T)child.AddComponent(type);
        }

        /// <summary>The grid with its map generators, feature spawner and editor, and the prefabs of its cells and chunks.</summary>
        private static HexGrid CreateHexGrid()
        {
            GameObject gridObject = new GameObject("Hex Grid");
            gridObject.SetActive(false);
            HexGrid hexGrid = gridObject.AddComponent<HexGrid>();
            Set(hexGrid, "cellPrefab", CellPrefab());
            Set(hexGrid, "chunkPrefab", EngineLoop.CreatePrefab("Chunk", typeof(HexGridChunk)).GetComponent<HexGridChunk>());
            Set(hexGrid, "heightmapMapGeneration", Unfilled<HeightmapMapGeneration>(gridObject));
            WFCMapGeneration wfcMapGeneration = Unfilled<WFCMapGeneration>(gridObject);
            Set(wfcMapGeneration, "moduleInfos", ScriptableObject.CreateInstance<TerraScape.WFC.Test.Hexagons.ModuleInfos>());
            Set(wfcMapGeneration, "biomeInfos", ScriptableObject.CreateInstance<TerraScape.WFC.Test.Hexagons.Map.BiomeInfos>());
            Set(hexGrid, "wfcMapGeneration", wfcMapGeneration);
            gridObject.SetActive(true);
            return hexGrid;
        }

        /// <summary>A cell: its terrain collider on the Terrain layer, the blocking collider of ghost cells, and the highlight prefab; its runtime references start empty.</summary>
        private static HexCell CellPrefab()
        {
            GameObject cellObject = Unfilled(() => EngineLoop.CreatePrefab("HexCell", typeof(HexCell)));
            cellObject.layer = LayerMask.NameToLayer(LayerSettings.terrainLayerName);
            BoxCollider terrain = cellObject.AddComponent<BoxCollider>();
            terrain.size = new Vector3(HexMetrics.InnerRadius * 2f, 20f, HexMetrics.OuterRadius * 1.5f);
            terrain.center = new Vector3(0f, -10f, 0f);
            GameObject blocker = new GameObject("Collider");
            blocker.transform.SetParent(cellObject.transform, false);
            HexCell cell = cellObject.GetComponent<HexCell>();
            Set(cell, "collider", blocker);
            Set(cell, "highlightPrefab", EngineLoop.CreatePrefab("HexCellHighlight", typeof(RectTransform), typeof(HexCellHighlight)).GetComponent<HexCellHighlight>());
            return cell;
        }

        /// <summary>HexMapCamera > Swivel > Stick > Main Camera, with the zoom and tilt ranges of the scene.</summary>
        private static void CreateCameraRig(HexGrid hexGrid)
        {
            GameObject rig = new GameObject("HexMapCamera");
            rig.SetActive(false);
            HexMapCamera hexMapCamera = rig.AddComponent<HexMapCamera>();
            Transform swivel = new GameObject("Swivel").transform;
            swivel.SetParent(rig.transform, false);
            Transform stick = new GameObject("Stick").transform;
            stick.SetParent(swivel, false);
            Camera camera = Camera.main;
            camera.transform.SetParent(stick, false);
            camera.gameObject.AddComponent<HDAdditionalCameraData>();
            hexMapCamera.camera = camera;
            Set(hexMapCamera, "swivel", swivel);
            Set(hexMapCamera, "stick", stick);
            Set(hexMapCamera, "hexGrid", hexGrid);
            Set(hexMapCamera, "stickMinZoom", -250f);
            Set(hexMapCamera, "stickMaxZoom", -45f);
            Set(hexMapCamera, "swivelMinTilt", 90f);
            Set(hexMapCamera, "swivelMaxTilt", 45f);
            Set(hexMapCamera, "moveSpeedMinZoom", 400f);
            Set(hexMapCamera, "moveSpeedMaxZoom", 100f);
            Set(hexMapCamera, "rotationSpeed", 180f);
            Set(hexMapCamera, "tiltSpeed", 90f);
            // the stick whose direction steps the gamepad's building preview from cell to cell: the one that moves the camera
            Set(hexMapCamera, "radialNavigationReference", Reference("Player/CameraMove"));
            // the flat plane at the terrain's height that the gamepad's ray from the view's centre hits (the camera puts it over the map)
            GameObject plane = new GameObject("RaycastHelperPlane");
            plane.layer = LayerMask.NameToLayer(LayerSettings.raycastHelperLayerName);
            plane.AddComponent<BoxCollider>().size = new Vector3(100000f, 0f, 100000f);
            Set(hexMapCamera, "raycastHelperPlane", plane.transform);
            rig.SetActive(true);
        }

        /// <summary>The player's input: Unity's PlayerInput on the game's actions, the game's PlayerInput and the helper holding its action references.</summary>
        private static void CreateInput()
        {
            GameObject input = new GameObject("PlayerInput");
            input.SetActive(false);
            UnityEngine.InputSystem.PlayerInput unityInput = input.AddComponent<UnityEngine.InputSystem.PlayerInput>();
            unityInput.actions = InputSystem.actions;
            unityInput.defaultControlScheme = TerraScape.Gameplay.PlayerInput.KeyboardMouseScheme;
            InputActionReferencehelper helper = input.AddComponent<InputActionReferencehelper>();
            Set(helper, "mousePositionReference", Reference("Player/MousePosition"));
            Set(helper, "mouseMovement", Reference("Player/MouseMovement"));
            Set(helper, "scroll", Reference("Player/CameraZoom"));
            Set(helper, "cameraMove", Reference("Player/CameraMove"));
            Set(helper, "cameraZoom", Reference("Player/CameraZoom"));
            Set(helper, "cameraRotate", Reference("Player/CameraRotate"));
            Set(helper, "cameraClickRotate", Reference("Player/CameraClickRotate"));
            Set(helper, "cameraClickMove", Reference("Player/CameraClickMove"));
            Set(helper, "cameraTilt", Reference("Player/CameraTilt"));
            TerraScape.Gameplay.PlayerInput playerInput = input.AddComponent<TerraScape.Gameplay.PlayerInput>();
            Set(playerInput, "previousTabActionReference", Reference("UI/PreviousTab"));
            Set(playerInput, "nextTabActionReference", Reference("UI/NextTab"));
            input.SetActive(true);
        }

        private static InputActionReference Reference(string action)
        {
            return InputActionReference.Create(InputSystem.actions.FindAction(action, true));
        }

        /// <summary>A component whose serialized references the scene leaves empty: the builder sets those it needs.</summary>
        internal static T Unfilled<T>(GameObject owner) where T : Component
        {
            return Unfilled(() => owner.AddComponent<T>());
        }

        private static T Unfilled<T>(Func<T> make)
        {
            bool enabled = SceneFiller.Enabled;
            SceneFiller.Enabled = false;
            try
            {
                return make();
            }
            finally
            {
                SceneFiller.Enabled = enabled;
            }
        }
    }
}
