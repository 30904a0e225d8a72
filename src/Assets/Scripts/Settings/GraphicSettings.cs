/*
 * Applies display settings and is reached from anywhere through static wrappers that forward to
 * the most recently awakened instance. At Start it first writes device-specific defaults for any
 * setting the player has never saved, then applies all stored settings, quality and frame rate.
 * Each frame it polls the screen size. It recomputes a canvas scale factor from the screen height
 * and the player's UI scale, then broadcasts that factor through static events to listeners such
 * as ResolutionDependentCanvasScaler. Quality changes are persisted through CurrentSettings,
 * pushed to Unity through GraphicQualities, and swap the global Volume profile.
 */
using Steamworks;
using System;
using TerraScape.EntitySystem;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace TerraScape.Settings
{
    public class GraphicSettings : MonoBehaviour
    {
        /// <summary>
        /// Points to the last instance that ran Awake and is not cleared in this class. Every
        /// static wrapper except ApplyTargetFpsStatic dereferences it without a check, so each of
        /// them needs an awake instance.
        /// </summary>
        private static GraphicSettings _graphicSettings = null;

        public static int minResolutionWith = 1280;
        public static int minResolutionHeight = 720;
        public static float referenceResolutionHeight = 1080f;
        /// <summary>
        /// Factor for screens shorter than the reference height, traced in
        /// CalculateResolutionDependentScaleFactorStatic.
        /// </summary>
        public static float canvasScaleFactorFactor = 0.00118f;
        public static float currentResolutionDependentCanvasScaleFactor = 1f;
        private static float customCanvasScaleFactorPercentageMin = 0.8f;
        private static float customCanvasScaleFactorPercentageMax = 1.2f;
        public static float currentResolutionDependentCanvasScaleFactorMin = 1f;
        public static float currentResolutionDependentCanvasScaleFactorMax = 1f;

        public static Action onScreenSizeChanged = null;
        public static Action onResolutionChanged = null;
        public static Action<float> onResolutionDependentCanvasScaleFactorChanged = null;

        private Vector2 lastScreenSize;
        [SerializeField] GraphicQualities qualitySettings;

        /// <summary>
        /// Found once in Awake. If the scene has no Volume, AdaptPostProcessing does nothing.
        /// </summary>
        Volume globalVolume;

        private void Awake()
        {
            _graphicSettings = this;

            if (globalVolume == null)
            {
                globalVolume = FindObjectOfType<Volume>();
            }

            _graphicSettings = this;
            // Computed in Awake so the static factor is valid before any Start runs. Because
            // lastScreenSize starts at (0,0), the first Update also recomputes it and raises
            // onScreenSizeChanged.
            CalculateResolutionDependentScaleFactorStatic();
        }

        private void Start()
        {
            // Order matters. Device defaults are written only for keys still missing from
            // PlayerPrefs, and the two calls after this one read those values back. Reversing the
            // order would apply the settings before the device defaults exist.
            CheckPlatformSettings();
            CurrentSettings.ApplyAllCurrentSettings(null);
            ApplyCurrentSettings();
        }

        void Update()
        {
            CheckAndUpdateScreenSize();
        }

        /// <summary>
        /// Applies device defaults only when GetCurrentDevice recognises the device.
        /// </summary>
        void CheckPlatformSettings()
        {
            // check platform
            bool steamDeckFromSteam = false;
            try
            {
                steamDeckFromSteam = SteamUtils.IsSteamRunningOnSteamDeck();
            }
            catch
            {

            }

            if (!steamDeckFromSteam)
            {
                steamDeckFromSteam = SystemInfo.deviceName == "steamdeck";
            }

            CustomDevice currentDevice = GetCurrentDevice();
            if (currentDevice != CustomDevice.NONE)
            {
                ApplyDefaultGraphicSettingsForDevice(currentDevice);
            }
        }

        CustomDevice GetCurrentDevice()
        {
            // check platform
            bool steamDeckFromSteam = false;
            // Any exception from the Steam query is swallowed and treated as "not a Steam Deck",
            // so detection falls back to the device name below.
            try
            {
                steamDeckFromSteam = SteamUtils.IsSteamRunningOnSteamDeck();
            }
            catch
            {

            }

            if (!steamDeckFromSteam)
            {
                // Exact, case-sensitive comparison with the system device name.
                steamDeckFromSteam = SystemInfo.deviceName == "steamdeck";
            }

            // The only device recognised here. Every other machine yields NONE.
            if (steamDeckFromSteam)
            {
                return CustomDevice.SteamDeck;
            }

            return CustomDevice.NONE;
        }

        void ApplyCurrentSettings()
        {
            SetCurrentQuality(CurrentSettings.ReadCurrentGraphicQuality());
            ApplyTargetFps();
        }

        /// <summary>
        /// Each default is written only when PlayerPrefs has no value for its key, so a choice the
        /// player has saved always wins. On a first launch on the device, all the defaults listed
        /// here are applied.
        /// </summary>
        void ApplyDefaultGraphicSettingsForDevice(CustomDevice device)
        {
            DefaultDeviceGraphicQuality? deviceGraphic = qualitySettings.GetDefaultSettingsForDevice(device);
            if (deviceGraphic.HasValue)
            {
                Debug.LogFormat($"GRAPHIC SETTINGS - ApplyDefaultGraphicSettingsForDevice {device}");

                if (!PlayerPrefs.HasKey(CurrentSettings.playerPrefString_graphicQuality))
                {
                    // This also persists the level through CurrentSettings.SetGraphicQuality, and
                    // it swaps the post-processing profile.
                    SetCurrentQuality(deviceGraphic.Value.defaultQualityLevel);
                }

                if (!PlayerPrefs.HasKey(CurrentSettings.playerPrefString_targetFps))
                {
                    CurrentSettings.SetTargetFpsValue(deviceGraphic.Value.defaultTargetFPS);
                }

                if (!PlayerPrefs.HasKey(CurrentSettings.playerPrefString_targetFpsToggled))
                {
                    CurrentSettings.SetTargetFpsToggled(deviceGraphic.Value.defaultTargetFPSOn);
                    // VSync is set to the opposite of the target-fps toggle, so exactly one of the
                    // two frame limiters starts enabled.
                    CurrentSettings.SetVSyncToggled(!deviceGraphic.Value.defaultTargetFPSOn);
                }

                if (!PlayerPrefs.HasKey(CurrentSettings.playerPrefString_antialiasingMode))
                {
                    CurrentSettings.SetAntialiasing((int)deviceGraphic.Value.defaultAntialiasing);
                }

                if (!PlayerPrefs.HasKey(CurrentSettings.playerPrefString_entityQualityLevel))
                {
                    CurrentSettings.SetEntityQualityLevel(deviceGraphic.Value.defaultEntityQuality);
                    // The level is both stored and pushed straight to the live entities.
                    EntityManager.UpdateEntityQuality(deviceGraphic.Value.defaultEntityQuality);
                }

                if (!PlayerPrefs.HasKey(CurrentSettings.playerPrefString_cloudsToggled))
                {
                    CurrentSettings.SetCloudsToggled(deviceGraphic.Value.defaultCloudsOn);
                }

                if (!PlayerPrefs.HasKey(CurrentSettings.playerPrefString_cloudShadowsToggled))
                {
                    CurrentSettings.SetCloudShadowsToggled(deviceGraphic.Value.defaultCloudShadowsOn);
                }
            }
        }

        void CheckAndUpdateScreenSize()
        {
            // Compared every frame. Any change in width or height triggers a recompute and the
            // size-change event.
            Vector2 currentScreenSize = new Vector2(Screen.width, Screen.height);
            if (lastScreenSize != currentScreenSize)
            {
                lastScreenSize = currentScreenSize;
                CalculateResolutionDependentScaleFactorStatic();
                onScreenSizeChanged?.Invoke();
            }
        }

        /// <summary>
        /// Below the 1080 reference height, the offset is min(height × 0.00118, 1) and the player's
        /// UI scale is capped at 1. For example, a height of 720 with a scale of 1.2 gives 0.8496 ×
        /// 1 = 0.8496. At or above the reference height, the offset is height / 1080, so a height
        /// of 1440 with a scale of 1.2 gives 1.333 × 1.2 = 1.6. The result is stored in the static
        /// field and broadcast.
        /// </summary>
        public static void CalculateResolutionDependentScaleFactorStatic()
        {
            float usedOffsetFactor = 1f;
            float userScaleFactor = CurrentSettings.ReadCurrentUiScaleValue();
            float usedUserScaleFactor = 1f;

            if (Screen.height < referenceResolutionHeight)
            {
                usedOffsetFactor = Mathf.Min(Screen.height * canvasScaleFactorFactor, 1f);
                // On small screens the player's setting can only shrink the UI, never enlarge it.
                userScaleFactor = Mathf.Min(userScaleFactor, 1f);
            }
            else
            {
                usedOffsetFactor = Screen.height / referenceResolutionHeight;
            }

            usedUserScaleFactor = usedOffsetFactor * userScaleFactor;

            currentResolutionDependentCanvasScaleFactor = usedUserScaleFactor;
            onResolutionDependentCanvasScaleFactorChanged?.Invoke(usedUserScaleFactor);
        }

        public static void ChangeResolutionStatic(Resolution resolution)
        {
            _graphicSettings.ChangeResolution(resolution);
        }

        public void ChangeResolution(Resolution resolution)
        {
            // Each dimension is raised independently to at least 1280×720, so 1024×768 becomes
            // 1280×768. The current fullscreen mode is kept.
            int width = Mathf.Max(resolution.width, minResolutionWith);
            int height = Mathf.Max(resolution.height, minResolutionHeight);
            Screen.SetResolution(width, height, Screen.fullScreenMode);

            ApplyTargetFps();

            // Screen.height may still report the old size in this frame. Once the size actually
            // changes, the Update poll recomputes the factor again.
            CalculateResolutionDependentScaleFactorStatic();
            onResolutionChanged?.Invoke();
        }

        public static void SetCurrentQualityStatic(int qualityLevel)
        {
            _graphicSettings.SetCurrentQuality(qualityLevel);
        }

        public void SetCurrentQuality(int qualityLevel)
        {
            GraphicQuality quality = qualitySettings.GetQualityLevel(qualityLevel);
            SetCurrentQuality(quality);
        }

        public static void SetCurrentQualityStatic(GraphicQuality quality)
        {
            _graphicSettings.SetCurrentQuality(quality);
        }

        /// <summary>
        /// The level is persisted first, and then Unity's quality level and the Volume profile are
        /// switched.
        /// </summary>
        public void SetCurrentQuality(GraphicQuality quality)
        {
            CurrentSettings.SetGraphicQuality(quality.qualityLevel);
            qualitySettings.SetCurrentQuality(quality);
            AdaptPostProcessing(quality);
        }

        public static void SetCurrentWindowModeStatic(FullScreenMode fullScreenMode)
        {
            _graphicSettings.SetCurrentWindowMode(fullScreenMode);
        }
        public void SetCurrentWindowMode(FullScreenMode fullScreenMode)
        {
            // The mode is persisted and then applied to the screen immediately.
            CurrentSettings.SetWindowMode(fullScreenMode);
            Screen.fullScreenMode = fullScreenMode;
        }

        public static void AdaptPostProcessingStatic(GraphicQuality quality)
        {
            _graphicSettings.AdaptPostProcessing(quality);
        }

        public void AdaptPostProcessing(GraphicQuality quality)
        {
            // Replaces the whole profile asset with the one the preset references.
            if (globalVolume != null)
            {
                globalVolume.profile = quality.ppVolume;
            }
        }

        /// <summary>
        /// The only static wrapper that tolerates a missing instance. Without one it returns
        /// silently.
        /// </summary>
        public static void ApplyTargetFpsStatic(bool background = false)
        {
            if (_graphicSettings == null)
            {
                return;
            }
            _graphicSettings.ApplyTargetFps(background);
        }

        /// <summary>
        /// In background with background fps enabled, the background rate is used. In background
        /// with it disabled, nothing changes and the current rate stays. In foreground with target
        /// fps enabled, that rate is used with vsync off. Otherwise the frame rate is set to -1,
        /// the platform default, and vsync follows its stored toggle.
        /// </summary>
        public void ApplyTargetFps(bool background = false)
        {
            if (background && CurrentSettings.ReadCurrentBackgroundFpsToggledAsBoolean())
            {
                SetTargetFrameRate(CurrentSettings.ReadCurrentBackgroundFpsValue());
            }
            else
            {
                if (!background)
                {
                    if (CurrentSettings.ReadCurrentTargetFpsToggledAsBoolean())
                    {
                        SetTargetFrameRate(CurrentSettings.ReadCurrentTargetFpsValue());
                    }
                    else
                    {
                        bool vsync = CurrentSettings.ReadVSyncToggledAsBoolean();
                        SetTargetFrameRate(-1, vsync);
                    }
                }
            }
        }

        void SetTargetFrameRate(int frames, bool vsync = false)
        {
            // Unity ignores targetFrameRate on desktop while vSyncCount is above 0, which is why
            // the fixed-rate paths pass vsync as false.
            QualitySettings.vSyncCount = vsync ? 1 : 0;
            Application.targetFrameRate = frames;
        }
    }
}
