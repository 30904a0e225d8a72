using System;
using Mirror;
using TerraScape.Animations;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Map.Decoration;
using TerraScape.Map.Editor;
using TerraScape.Networking;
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
    public static class GameScene
    {
        public static void Build()
        {
            BuildCommon();
            UnityEngine.Object.FindObjectOfType<EventSystem>().gameObject.AddComponent<InputSystemUIInputModule>();

            HexGrid hexGrid = CreateHexGrid();
            CreateCameraRig(hexGrid);
            CreateInput();

            GameObject canvas = new GameObject("GameMenu", typeof(RectTransform));
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasGroup>();
            GameMenu gameMenu = canvas.AddComponent<GameMenu>();
            canvas.SetActive(true);
            foreach (Type type in new[] { typeof(UiManager), typeof(SelectionManager), typeof(OverlayPanel), typeof(DialogPanel), typeof(TooltipPanel),
                typeof(CardInfoDynamicPanel), typeof(EscMenuPanel), typeof(MapMarkerPanelVertical), typeof(InWorldUiPoolingSystem) })
            {
                if (UnityEngine.Object.FindObjectOfType(type) == null)
                {
                    GameObject child = new GameObject(type.Name, typeof(RectTransform));
                    child.transform.SetParent(canvas.transform, false);
                    child.AddComponent(type);
                }
            }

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

            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (root.parent == null && root.GetComponent<Panel>() != null)
                {
                    root.SetParent(canvas.transform, false);
                }
            }

            CreateGameManager();
            GameManager.onInitializationComplete += InitializeGame;

            void InitializeGame(GameManager manager)
            {
                GameManager.onInitializationComplete -= InitializeGame;
                game.Initialize();
            }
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
            Set(hexGrid, "wfcMapGeneration", Unfilled<WFCMapGeneration>(gridObject));
            gridObject.SetActive(true);
            return hexGrid;
        }

        /// <summary>A cell: its terrain collider on the Terrain layer, the blocking collider of ghost cells, and the highlight prefab; its runtime references start empty.</summary>
        private static HexCell CellPrefab()
        {
            GameObject cellObject;
            bool enabled = SceneFiller.Enabled;
            SceneFiller.Enabled = false;
            try
            {
                cellObject = EngineLoop.CreatePrefab("HexCell", typeof(HexCell));
            }
            finally
            {
                SceneFiller.Enabled = enabled;
            }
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
            Set(hexMapCamera, "radialNavigationReference", Reference("Player/RadialNavigation"));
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
        private static T Unfilled<T>(GameObject owner) where T : Component
        {
            bool enabled = SceneFiller.Enabled;
            SceneFiller.Enabled = false;
            try
            {
                return owner.AddComponent<T>();
            }
            finally
            {
                SceneFiller.Enabled = enabled;
            }
        }
    }
}
