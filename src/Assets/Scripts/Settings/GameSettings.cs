/*
 * An editor-created asset holding designer-tuned save, gameplay, recycling, effects and
 * multiplayer options behind read-only properties, together with static default values for
 * player-adjustable settings. One asset becomes the shared static gameSettings through
 * InitStaticGameSettings. Multiplayer speed multipliers live in an array indexed by the
 * MultiplayerGameSpeedType value, and the class provides lookups in both directions between a type
 * and its multiplier.
 */
using UnityEngine;

namespace TerraScape.Settings
{
    [CreateAssetMenu(fileName = "GameSettings", menuName = "TerraScape/Gameplay/GameSettings", order = 1)]
    public class GameSettings : ScriptableObject
    {
        [Header("Save")]
        [SerializeField] bool _alwaysAutoSave = true;
        public bool alwaysAutoSave { get { return _alwaysAutoSave; } }
        [SerializeField] float _autoSaveTime = 300;
        public float autoSaveTime { get { return _autoSaveTime; } }
        [SerializeField] bool _createSeparateAutosave = false;
        public bool createSeparateAutosave { get { return _createSeparateAutosave; } }
        [SerializeField] bool _useCustomSaveSlots = false;
        public bool useCustomSaveSlots { get { return _useCustomSaveSlots; } }
        /// <summary>
        /// Single-player and multiplayer saves have separate slot caps, 99 and 20 by default.
        /// </summary>
        [SerializeField] int _maxSaveSlotCount = 99;
        public int maxSaveSlotCount { get { return _maxSaveSlotCount; } }
        [SerializeField] int _maxMPSaveSlotCount = 20;
        public int maxMPSaveSlotCount { get { return _maxMPSaveSlotCount; } }
        [SerializeField, Tooltip("Save games are saved as clear json otherwise")] bool _saveAsEncriptedBinary = true;
        public bool saveAsEncriptedBinary { get { return _saveAsEncriptedBinary; } }

        [Header("Gameplay")]
        [SerializeField] bool _startWithLevel0Decks = true;
        public bool startWithLevel0Decks { get { return _startWithLevel0Decks; } }
        [SerializeField] bool _keepBuildingsSelected = true;
        public bool keepBuildingsSelected { get { return _keepBuildingsSelected; } }
        [SerializeField] bool _keepMarkersSelected = true;
        public bool keepMarkersSelected { get { return _keepMarkersSelected; } }
        [SerializeField] bool _keepPingSelected = true;
        public bool keepPingSelected { get { return _keepPingSelected; } }
        [SerializeField] bool _guaranteeNewUnlocksOnlyOnce = true;
        public bool guaranteeNewUnlocksOnlyOnce { get { return _guaranteeNewUnlocksOnlyOnce; } }
        [SerializeField] bool _useBuildingPointsInsteadOfValueForDeckLeveling = false;
        public bool useBuildingPointsInsteadOfValueForDeckLeveling { get { return _useBuildingPointsInsteadOfValueForDeckLeveling; } }
        [SerializeField] bool _countBuildingPointsWithRange = false;
        public bool countBuildingPointsWithRange { get { return _countBuildingPointsWithRange; } }
        [SerializeField] bool _enableUndoInChallenges = false;
        public bool enableUndoInChallenges { get { return _enableUndoInChallenges; } }
        [SerializeField] bool _enableUndoInFreePlay = false;
        public bool enableUndoInFreePlay { get { return _enableUndoInFreePlay; } }
        [SerializeField] bool _addUnlockedExtraSlotsOnlyIfMinOneAvailable = true;
        public bool addUnlockedExtraSlotsOnlyIfMinOneAvailable { get { return _addUnlockedExtraSlotsOnlyIfMinOneAvailable; } }

        [Header("Recycling")]
        [SerializeField] float _keepRecycleMultiplier = 1f;
        public float keepRecycleMultiplier { get { return _keepRecycleMultiplier; } }
        [SerializeField] float _drawRecycleMultiplier = 1f;
        public float drawRecycleMultiplier { get { return _drawRecycleMultiplier; } }

        [Header("VFX/SFX")]
        [SerializeField] bool _playSpawnFeatureVfx = true;
        public bool playSpawnFeatureVfx { get { return _playSpawnFeatureVfx; } }
        [SerializeField] bool _playPlaceMarkerSfx = false;
        public bool playPlaceMarkerSfx { get { return _playPlaceMarkerSfx; } }
        [SerializeField] bool _playPointsWaveVfx = false;
        public bool playPointsWaveVfx { get { return _playPointsWaveVfx; } }

        [Header("Multiplayer")]
        [SerializeField] bool _autoEndTurnsInMultiplayer = true;
        public bool autoEndTurnsInMultiplayer { get { return _autoEndTurnsInMultiplayer; } }
        [SerializeField] bool _playOthersBuildSfxInMultiplayer = true;
        public bool playOthersBuildSfxInMultiplayer { get { return _playOthersBuildSfxInMultiplayer; } }
        [SerializeField] bool _playOthersBuildVfxInMultiplayer = true;
        public bool playOthersBuildVfxInMultiplayer { get { return _playOthersBuildVfxInMultiplayer; } }
        [SerializeField] bool _playOthersPlaceMarkerSfxInMultiplayer = false;
        public bool playOthersPlaceMarkerSfxInMultiplayer { get { return _playOthersPlaceMarkerSfxInMultiplayer; } }
        [SerializeField] float _playerReconnectCountdownSec = 300f;
        public float playerReconnectCountdownSec { get { return _playerReconnectCountdownSec; } }
        /// <summary>
        /// Index i holds the multiplier for the MultiplayerGameSpeedType whose underlying value is
        /// i. A freshly created asset starts with three zero entries until they are set in the
        /// inspector.
        /// </summary>
        [SerializeField, Tooltip("Make sure to serialize them in the correct order normal -> fast")] float[] multiplayerGameSpeedTypes = new float[3];
        /// <summary>
        /// Returns the array itself, so writes to its elements change the asset's values.
        /// </summary>
        public float[] MultiplayerGameSpeedTypes { get { return multiplayerGameSpeedTypes; } }
        /// <summary>
        /// Casts the enum to an index. An enum value at or beyond the array length throws
        /// IndexOutOfRangeException.
        /// </summary>
        public float GetMultiplayerGameSpeedByType(MultiplayerGameSpeedType type) => MultiplayerGameSpeedTypes[(int)type];

        [Header("Other")]
        [SerializeField] bool _isTestBuild = false;
        public bool isTestBuild { get { return _isTestBuild; } }

        [Header("Default Gameplay Settings are static within this script")]
        public static float defaultUiScaleValue = 1f;
        public static bool defaultEdgeScrollingToggled = false;
        public static float defaultEdgeScrollingValue = .5f;
        public static float defaultMapGrabValue = .5f;
        public static float defaultCameraMoveValue = 1f;
        public static float defaultCameraZoomValue = 1f;
        public static float defaultCameraRotateValue = 1f;
        public static bool defaultCameraInvertX = false;
        public static bool defaultCameraInvertY = false;
        public static bool defaultCursorLocked = true;
        public static float defaultVolumesValue = .5f;
        public static bool defaultAutosaveEnabled = true;
        public static bool defaultTargetFpsToggled = false;
        public static int defaultTargetFps = 60;
        public static bool defaultBackgroundFpsToggled = true;
        public static int defaultBackgroundFps = 15;
        public static bool defaultVSyncToggled = true;
        public static bool defaultCloudsToggled = true;
        public static bool defaultCloudShadowsToggled = true;
        /// <summary>
        /// Seasonal events and their shaders both default to on.
        /// SeasonalEventManager.CurrentSeasonalEventType depends on the corresponding stored
        /// toggle.
        /// </summary>
        public static bool defaultSeasonalEventsEnabled = true;
        public static bool defaultSeasonalEventShadersEnabled = true;

        public static float defaultVolumeValue = .5f;

        public static float defaultTooltipDelay = .5f;

        /// <summary>
        /// Shared access point, filled by the first asset that calls InitStaticGameSettings. Later
        /// calls from other assets are ignored, and nothing here resets it.
        /// </summary>
        public static GameSettings gameSettings;
        public void InitStaticGameSettings()
        {
            if (gameSettings == null)
            {
                gameSettings = this;
            }
        }

        /// <summary>
        /// Reverse lookup using exact float equality. The first equal index wins. For example, with
        /// entries {1, 1.5, 2} and a multiplier of 1.5, index 1 is returned as the enum value 1. A
        /// multiplier that matches no entry exactly, even by a rounding difference, returns Normal.
        /// </summary>
        public MultiplayerGameSpeedType GetGameSpeedScore(float multiplier)
        {
            for (int i = 0; i < multiplayerGameSpeedTypes.Length; i++)
            {
                if (multiplayerGameSpeedTypes[i] == multiplier)
                    return (MultiplayerGameSpeedType)i;
            }
            return MultiplayerGameSpeedType.Normal;
        }
    }
}
