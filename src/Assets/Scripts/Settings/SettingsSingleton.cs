/*
 * Keeps game preferences in Unity PlayerPrefs and mirrors many of them in static cached
 * properties. Changes are pushed to the audio mixer, the HDRP camera, player input, the cursor and
 * subscribers of the static Action events. Read methods fetch a stored value with a default from
 * GameSettings or current engine state, and most cache it in the matching current* property. Set
 * methods clamp toggles to 0 or 1, write PlayerPrefs and, when the value differs from the cache,
 * update it and raise an event or apply the change. ApplyAllCurrentSettings pairs each Read with
 * its Set, so setters that compare against the cache usually find nothing new, which is why the
 * language event is fired separately there. No method here calls PlayerPrefs.Save.
 */
using System;
using DG.Tweening;
using MyBox;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Application = UnityEngine.Application;

namespace TerraScape.Settings
{
	/// <summary>
	/// All members are static, so the state lasts for the whole run and is shared across scenes;
	/// the current* properties hold zero or false until a Read method or ApplyAllCurrentSettings
	/// fills them.
	/// </summary>
	public static class CurrentSettings
	{
        #region events

        /// <summary>
        /// Raised by SetLanguage only on a real change, and unconditionally by ApplyLanguage, so
        /// handlers may receive repeated calls for the same language.
        /// </summary>
        public static Action languageChangeEvent;
        /// <summary>
        /// Shared by the edge scrolling toggle and value, map grab and cursor lock; SetCursorLocked
        /// sets the cursor lock mode itself when this has no subscribers.
        /// </summary>
        public static Action cursorBehaviourChangeEvent;
        /// <summary>
        /// Raised only by SetAutosaveEnabled, and only when the clamped 0/1 flag differs from the
        /// cached one.
        /// </summary>
        public static Action autosaveEnabledhangeEvent;
        /// <summary>
        /// Raised for both the clouds toggle and the cloud shadows toggle, so a handler cannot tell
        /// which one changed without reading both.
        /// </summary>
        public static Action cloudsBehaviourChangeEvent;

        /// <summary>
        /// Raised by SetSeasonalEventsToggled only when the flag changes; ApplyAllCurrentSettings
        /// does not call that setter.
        /// </summary>
        public static Action currentSeasonalEventsChangeEvent;
        /// <summary>
        /// Raised by SetSeasonalEventShadersToggled only when the clamped flag differs from the
        /// cache.
        /// </summary>
        public static Action currentSeasonalEventShadersChangeEvent;
        #endregion
        #region acces variables
        /// <summary>
        /// Backing field with no logic in the accessor; nothing in this class reads it.
        /// </summary>
        private static bool _isPaused = false;
		public static bool isPaused
		{
			get => _isPaused;
			set
			{
				_isPaused = value;
			}
		}

		/// <summary>
		/// Public field that no method in this class reads or writes.
		/// </summary>
		public static bool isOver = false;

		/// <summary>
		/// Exposed through a pass-through property; no method here changes it.
		/// </summary>
		private static bool _keyboardActionsDisabled = false;
		public static bool keyboardActionsDisabled
		{
			get =>
				_keyboardActionsDisabled;
			set =>
				_keyboardActionsDisabled = value;
		}

        #endregion
        #region static variables

        /// <summary>
        /// PlayerPrefs key names. The string values, not the field names, identify saved data, so
        /// editing a string leaves earlier saved values unreachable and the defaults are used
        /// instead.
        /// </summary>
        public static string playerPrefString_lastPlayedVersion = "lastPlayedVersion";

        public static string playerPrefString_locaLanguage = "locaLanguage";

        public static string playerPrefString_uiScaleValue = "uiScaleValue";
        public static string playerPrefString_edgeScrollingToggled = "edgeScrollingToggled";
        public static string playerPrefString_edgeScrollingValue = "edgeScrollingValue";
        public static string playerPrefString_mapGrabValue = "mapGrabValue";
        public static string playerPrefString_cameraMoveValue = "cameraMoveValue";
        public static string playerPrefString_cameraZoomValue = "cameraZoomValue";
        public static string playerPrefString_cameraRotateValue = "cameraRotateValue";
        public static string playerPrefString_cameraInvertX = "cameraInvertX";
        public static string playerPrefString_cameraInvertY = "cameraInvertY";
        public static string playerPrefString_cursorLocked = "cursorLocked";
        public static string playerPrefString_autosaveEnabled = "autosaveEnabled";


        /// <summary>
        /// Graphics keys; the graphic quality and window mode entries are only stored here and
        /// never applied to the engine by this class.
        /// </summary>
        public static string playerPrefString_graphicQuality = "graphicQuality";
        public static string playerPrefString_windowMode = "windowMode";
        public static string playerPrefString_targetFpsToggled = "targetFpsToggled";
        public static string playerPrefString_targetFps = "targetFps";
        public static string playerPrefString_backgroundFpsToggled = "backgroundFpsToggled";
        public static string playerPrefString_backgroundFps = "backgroundFps";
        public static string playerPrefString_vSyncToggled = "vSyncToggled";
        public static string playerPrefString_antialiasingMode = "antialiasingMode";
        public static string playerPrefString_cloudsToggled = "cloudsToggled";
        public static string playerPrefString_cloudShadowsToggled = "cloudShadowsToggled";
        public static string playerPrefString_entityQualityLevel = "entityQualityLevel";
        /// <summary>
        /// The stored key text differs from the field name; keep the text unchanged so existing
        /// saves are still found.
        /// </summary>
        public static string playerPrefString_seasonalsToggled = "specialEventsToggled";
        public static string playerPrefString_seasonalEventShadersToggled = "specialEventShadersToggled";

        /// <summary>
        /// These four strings are both PlayerPrefs keys and the exposed parameter names passed to
        /// AudioMixer.SetFloat, so they must match the mixer's parameter names.
        /// </summary>
        public static string playerPrefString_masterVolume = "masterVolume";
        public static string playerPrefString_musicVolume = "musicVolume";
        public static string playerPrefString_sfxVolume = "sfxVolume";
        public static string playerPrefString_uiVolume = "uiVolume";

        /// <summary>
        /// The notification filter, rebind, hint and overlay entries hold strings whose format is
        /// defined by their callers; this class stores them unchanged.
        /// </summary>
        public static string playerPrefString_dontShowMapRating = "dontShowMapRating";
        public static string playerPrefString_notificationFilters = "notificationFilters";
        public static string playerPrefString_rebinds = "rebinds";

        public static string playerPrefString_hints = "hints";

        public static string playerPrefString_overlayState = "overlayStates";


        #endregion
        #region current settings variables

        /// <summary>
        /// Null until GetLastPlayedVersion or SetLastPlayedVersion runs.
        /// </summary>
        public static string lastPlayedVersion { get; private set; }

        public static LocaLanguage currentLanguage { get; private set; }

        public static float currentUiScaleValue { get; private set; }
        /// <summary>
        /// Toggles are stored as ints; setters clamp them to 0 or 1, and the AsBoolean readers turn
        /// them into bool with a greater-than-zero test.
        /// </summary>
        public static int currentEdgeScrollingToggled { get; private set; }
        public static float currentEdgeScrollingValue { get; private set; }
        public static float currentMapGrabValue { get; private set; }
        public static float currentCameraMoveValue { get; private set; }
        public static float currentCameraZoomValue { get; private set; }
        public static float currentCameraRotateValue { get; private set; }
        public static bool currentCameraInvertX { get; private set; }
        public static bool currentCameraInvertY { get; private set; }
        public static int currentCursorLocked { get; private set; }
        public static int currentAutosaveEnabled { get; private set; }
        /// <summary>
        /// Not loaded by ApplyAllCurrentSettings; it stays 0 until ReadCurrentDisclaimerRead or
        /// SetDisclaimerRead runs.
        /// </summary>
        public static int currentDisclaimerRead { get; private set; }

        /// <summary>
        /// Updated only by the Read methods; SetTargetFpsToggled compares against it but never
        /// writes it.
        /// </summary>
        public static int currentTargetFpsToggled { get; private set; }
        public static int currentTargetFps { get; private set; }
        public static int currentBackgroundFpsToggled { get; private set; }
        public static int currentBackgroundFps { get; private set; }
        /// <summary>
        /// Like currentTargetFpsToggled, this changes only through ReadVSyncToggled and
        /// ReadVSyncToggledAsBoolean.
        /// </summary>
        public static int currentVSyncToggled { get; private set; }
        /// <summary>
        /// Holds the int form of HDAdditionalCameraData.AntialiasingMode as passed to
        /// SetAntialiasing.
        /// </summary>
        public static int currentAntialiasingMode { get; private set; }
        public static int currentCloudsToggled { get; private set; }
        public static int currentCloudShadowsToggled { get; private set; }
        public static int currentEntityQualityLevel { get; private set; }

        public static int currentSeasonalEventsToggled { get; private set; }
        public static int currentSeasonalEventShadersToggled { get; private set; }

        #endregion
        #region methods

        /// <summary>
        /// Loads every stored preference and hands it to its setter. Many Read methods cache first,
        /// so those setters see no change and skip their side effects. The volumes are applied
        /// without saving because they were just read from PlayerPrefs.
        /// </summary>
        public static void ApplyAllCurrentSettings(AudioMixer audioMixer)
		{

			// ReadCurrentLanguage already sets currentLanguage, so SetLanguage finds no change and
			// raises nothing; ApplyLanguage then fires the event so listeners pick up the loaded
			// language.
			SetLanguage(ReadCurrentLanguage());
			ApplyLanguage();

            // The quality read falls back to the engine's current level, and the setter only
            // writes it back to PlayerPrefs.
            SetGraphicQuality(ReadCurrentGraphicQuality());
            SetAntialiasing(ReadCurrentAntialiasingMode());
            SetEntityQualityLevel(ReadCurrentEntityQualityLevel());
            // The read caches the toggle, so the setter's comparison matches and
            // GraphicSettings.ApplyTargetFpsStatic is not reached from this call; the same holds
            // for the vsync line below.
            SetTargetFpsToggled(ReadCurrentTargetFpsToggled());
            SetVSyncToggled(ReadVSyncToggled());
            SetCloudsToggled(ReadCloudsToggled());
            SetCloudShadowsToggled(ReadCloudShadowsToggled());
            // Seasonal event shaders are loaded here, but the seasonal events toggle itself is
            // not.
            SetSeasonalEventShadersToggled(ReadSeasonalEventShadersToggled());


			// The read caches the scale first, so SetUiScaleValue sees an equal value and does not
			// recalculate the resolution-dependent scale factor.
			SetUiScaleValue(ReadCurrentUiScaleValue());

			// The setter writes the flag back to PlayerPrefs, but the cache already matches, so
			// cursorBehaviourChangeEvent is not raised.
			SetEdgeScrollingToggled(ReadCurrentEdgeScrollingToggledAsBoolean());
			SetEdgeScrollingValue(ReadCurrentEdgeScrollingValue());
			SetMapGrabValue(ReadCurrentMapGrabValue());

			// Each camera read caches its value, so the setters do not push the multipliers to the
			// HexMapCamera from here.
			SetCameraMoveValue(ReadCurrentCameraMoveValue());
			SetCameraZoomValue(ReadCurrentCameraZoomValue());
			SetCameraRotateValue(ReadCurrentCameraRotateValue());
			// The invert setters assign PlayerInput outside their change check, so these calls
			// always apply the loaded value.
			SetCameraInvertX(ReadCurrentCameraInvertXValue());
			SetCameraInvertY(ReadCurrentCameraInvertYValue());

			SetCursorLocked(ReadCurrentCursorLockedAsBoolean());
			// ReadCurrentAutosaveEnabled does not cache, so after launch a stored 1 differs from
			// the initial cache of 0, and the setter writes it and raises
			// autosaveEnabledhangeEvent.
			SetAutosaveEnabled(ReadCurrentAutosaveEnabled());

			// With a null mixer the volumes are skipped, while every other setting above is still
			// applied.
			if(audioMixer != null)
			{
				SetVolumeWithoutSaving(audioMixer, playerPrefString_masterVolume, ReadCurrentVolume(playerPrefString_masterVolume));
				SetVolumeWithoutSaving(audioMixer, playerPrefString_musicVolume, ReadCurrentVolume(playerPrefString_musicVolume));
				SetVolumeWithoutSaving(audioMixer, playerPrefString_sfxVolume, ReadCurrentVolume(playerPrefString_sfxVolume));
				SetVolumeWithoutSaving(audioMixer, playerPrefString_uiVolume, ReadCurrentVolume(playerPrefString_uiVolume));
			}
		}

		/// <summary>
		/// Multiplier applied to the linear volume before the decibel conversion, which shifts the
		/// curve so 0.5 lands at 0 dB.
		/// </summary>
		private static float mixerMul = 2f;

		/// <summary>
		/// Applies the volume to the mixer, then saves the linear slider value, not the decibel
		/// figure, so ReadCurrentVolume returns what the slider had.
		/// </summary>
		public static void SetVolume(AudioMixer audioMixer, string name, float value)
		{
			SetVolumeWithoutSaving(audioMixer, name, value);
			SetFloatValue(name, value);
		}


		public static void SetVolumeWithoutSaving(AudioMixer audioMixer, string name, float value)
		{
			// Converts linear to decibels as 20·log10(value·2): 0.5 gives log10(1)=0 dB, 1 gives
			// about 6.02 dB, and 0.05 gives log10(0.1)·20 = −20 dB.
			float volume = Mathf.Log10(value * mixerMul) * 20;
			audioMixer.SetFloat(name, volume);
		}

		public static void SetFloatValue(string playerPrefName, float value)
		{
			PlayerPrefs.SetFloat(playerPrefName, value);
		}

		/// <summary>
		/// Returns defaultValue when the key is absent; with no argument that is 0.
		/// </summary>
		public static float GetFloatValue(string playerPrefName, float defaultValue = default)
		{
			return PlayerPrefs.GetFloat(playerPrefName, defaultValue);
		}

		public static void SetIntValue(string playerPrefName, int value)
		{
			PlayerPrefs.SetInt(playerPrefName, value);
		}

		public static int GetIntValue(string playerPrefName, int defaultValue = default)
		{
			return PlayerPrefs.GetInt(playerPrefName, defaultValue);
		}

		/// <summary>
		/// Booleans are stored as 1 or 0 ints, so a key written here can also be read with
		/// GetIntValue.
		/// </summary>
		public static void SetBoolValue(string playerPrefName, bool value)
		{
			int intValue = value ? 1 : 0;
            PlayerPrefs.SetInt(playerPrefName, intValue);
		}
		public static bool GetBoolValue(string playerPrefName, bool defaultValue = default)
		{
			int defaultInt = defaultValue ? 1 : 0;
			// A missing key yields defaultValue; any stored positive int reads as true, while 0 or
			// a negative value reads as false.
			return PlayerPrefs.GetInt(playerPrefName, defaultInt) > 0;
		}

		public static void ResetValue(string playerPrefName)
		{
			// After deletion, the next read of this key returns the default given to that read.
			PlayerPrefs.DeleteKey(playerPrefName);
		}

		public static string GetLastPlayedVersion()
		{
			// Passing null as the default means this returns null when no version has ever been
			// stored; it also refreshes the cached property.
			lastPlayedVersion = PlayerPrefs.GetString(playerPrefString_lastPlayedVersion, null);
			return lastPlayedVersion;
		}

		public static void SetLastPlayedVersion()
		{
			// Records Application.version, the version set in the player settings.
			lastPlayedVersion = Application.version;
			PlayerPrefs.SetString(playerPrefString_lastPlayedVersion, lastPlayedVersion);
		}

		/// <summary>
		/// A stored language always wins. Otherwise the default is the Steam language when one is
		/// available, else the system language as mapped by LanguageSettings. The result is cached
		/// in currentLanguage.
		/// </summary>
		public static LocaLanguage ReadCurrentLanguage()
		{
			if(Steamworks.Functions.SteamLanguage.steamLanguage != null)
			{
				currentLanguage = (LocaLanguage)GetIntValue(playerPrefString_locaLanguage, (int) (Steamworks.Functions.SteamLanguage.steamLanguage ?? LocaLanguage.english));
			}
			else
			{
				LocaLanguage systemLanguage = LanguageSettings.ConvertFromSystemLanguage();
				currentLanguage = (LocaLanguage) GetIntValue(playerPrefString_locaLanguage, (int) systemLanguage);
			}
			
			return currentLanguage;
		}

		public static void SetLanguage(LocaLanguage language)
		{
			// Writes and raises the event only on a change, so passing the cached language does
			// nothing.
			if(language != currentLanguage)
			{
				SetIntValue(playerPrefString_locaLanguage, (int) language);

				currentLanguage = language;
				
				languageChangeEvent?.Invoke();
			}
		}

		public static void ApplyLanguage()
		{
			// Fires the event without touching the stored value, letting callers refresh text
			// after the cache was filled by a read.
			languageChangeEvent?.Invoke();
		}

		public static float ReadCurrentVolume(string volumeChannel)
		{
			// Does not cache; the same default applies to all four channels.
			return GetFloatValue(volumeChannel, GameSettings.defaultVolumeValue);
		}


		public static float ReadCurrentUiScaleValue()
		{
			currentUiScaleValue = GetFloatValue(playerPrefString_uiScaleValue, GameSettings.defaultUiScaleValue);
			return currentUiScaleValue;
		}

		public static void SetUiScaleValue(float value)
		{
			// Exact float comparison, so only a value identical to the cache skips the write and
			// the scale factor recalculation.
			if(value != currentUiScaleValue)
			{
				SetFloatValue(playerPrefString_uiScaleValue, value);

				currentUiScaleValue = value;
				
				GraphicSettings.CalculateResolutionDependentScaleFactorStatic();
			}
		}

		public static void SetEdgeScrollingToggled(bool toggled)
		{
			SetEdgeScrollingToggled(toggled ? 1 : 0);
		}
		
		/// <summary>
		/// Any positive int becomes 1 and anything else 0, so 5 is stored as 1 and −3 as 0.
		/// </summary>
		public static void SetEdgeScrollingToggled(int toggled)
		{
			if(toggled > 0)
			{
				toggled = 1;
			}
			else
			{
				toggled = 0;
			}
			
			// Written before the comparison, so PlayerPrefs is updated even when the cache already
			// matches, while the event fires only on a change.
			SetIntValue(playerPrefString_edgeScrollingToggled, toggled);

			if(toggled != currentEdgeScrollingToggled)
			{
				currentEdgeScrollingToggled = toggled;
			
				cursorBehaviourChangeEvent?.Invoke();
			}
		}

		public static int ReadCurrentEdgeScrollingToggled()
		{
			int defaultMapMoveScrollingAsInt = GameSettings.defaultEdgeScrollingToggled ? 1 : 0;
			currentEdgeScrollingToggled = GetIntValue(playerPrefString_edgeScrollingToggled, defaultMapMoveScrollingAsInt);
			// Caches the raw stored int but returns it clamped: a stored 7 caches 7 and returns 1,
			// and the AsBoolean variant then overwrites the cache with that 1.
			return currentEdgeScrollingToggled > 0 ? 1 : 0;
		}
		
		public static bool ReadCurrentEdgeScrollingToggledAsBoolean()
		{
			currentEdgeScrollingToggled = ReadCurrentEdgeScrollingToggled();
			return currentEdgeScrollingToggled > 0;
		}

		public static float ReadCurrentEdgeScrollingValue()
		{
			currentEdgeScrollingValue = GetFloatValue(playerPrefString_edgeScrollingValue, GameSettings.defaultEdgeScrollingValue);
			return currentEdgeScrollingValue;
		}

		public static void SetEdgeScrollingValue(float edgeScrolling)
		{
			// Write, cache and event all happen only when the float differs exactly from the
			// cache.
			if(edgeScrolling != currentEdgeScrollingValue)
			{
				SetFloatValue(playerPrefString_edgeScrollingValue, edgeScrolling);

				currentEdgeScrollingValue = edgeScrolling;
			
				cursorBehaviourChangeEvent?.Invoke();
			}
		}

		public static float ReadCurrentMapGrabValue()
		{
			currentMapGrabValue = GetFloatValue(playerPrefString_mapGrabValue, GameSettings.defaultMapGrabValue);
			return currentMapGrabValue;
		}

		public static void SetMapGrabValue(float mapGrab)
		{
			// Same pattern as edge scrolling: one event is shared by all cursor-related settings.
			if(mapGrab != currentMapGrabValue)
			{
				SetFloatValue(playerPrefString_mapGrabValue, mapGrab);

				currentMapGrabValue = mapGrab;
			
				cursorBehaviourChangeEvent?.Invoke();
			}
		}

		public static float ReadCurrentCameraMoveValue()
		{
			currentCameraMoveValue = GetFloatValue(playerPrefString_cameraMoveValue, GameSettings.defaultCameraMoveValue);
			return currentCameraMoveValue;
		}

		public static void SetCameraMoveValue(float value)
		{
			// The value is stored and cached on any change; the camera is updated only if a
			// HexMapCamera instance exists at that moment.
			if(value != currentCameraMoveValue)
			{
				SetFloatValue(playerPrefString_cameraMoveValue, value);

				currentCameraMoveValue = value;

				// Without a camera instance the multiplier is only saved and cached here.
				if(TerraScape.Map.HexMapCamera._hexMapCamera != null)
				{
					TerraScape.Map.HexMapCamera._hexMapCamera.CameraMoveMultiplier = value;
				}
			}
		}

		public static float ReadCurrentCameraZoomValue()
		{
			currentCameraZoomValue = GetFloatValue(playerPrefString_cameraZoomValue, GameSettings.defaultCameraZoomValue);
			return currentCameraZoomValue;
		}

		public static void SetCameraZoomValue(float value)
		{
			if(value != currentCameraZoomValue)
			{
				SetFloatValue(playerPrefString_cameraZoomValue, value);

				currentCameraZoomValue = value;

				if(TerraScape.Map.HexMapCamera._hexMapCamera != null)
				{
					TerraScape.Map.HexMapCamera._hexMapCamera.CameraZoomMultiplier = value;
				}
			}
		}

		public static float ReadCurrentCameraRotateValue()
		{
			currentCameraRotateValue = GetFloatValue(playerPrefString_cameraRotateValue, GameSettings.defaultCameraRotateValue);
			return currentCameraRotateValue;
		}

		public static void SetCameraRotateValue(float value)
		{
			if(value != currentCameraRotateValue)
			{
				SetFloatValue(playerPrefString_cameraRotateValue, value);

				currentCameraRotateValue = value;

				if(TerraScape.Map.HexMapCamera._hexMapCamera != null)
				{
					TerraScape.Map.HexMapCamera._hexMapCamera.CameraRotateMultiplier = value;
				}
			}
		}

		public static bool ReadCurrentCameraInvertXValue()
		{
			// Stored as a 1/0 int through SetBoolValue, with the GameSettings default when the key
			// is absent.
			currentCameraInvertX = GetBoolValue(playerPrefString_cameraInvertX, GameSettings.defaultCameraInvertX);
			return currentCameraInvertX;
		}

		public static void SetCameraInvertX(bool value)
		{
			if(value != currentCameraInvertX)
			{
				SetBoolValue(playerPrefString_cameraInvertX, value);
				currentCameraInvertX = value;
			}
			// Sits outside the change check, so PlayerInput is set on every call, including when
			// the cache already matched.
			TerraScape.Gameplay.PlayerInput.InvertX = value;
		}

		public static bool ReadCurrentCameraInvertYValue()
		{
			currentCameraInvertY = GetBoolValue(playerPrefString_cameraInvertY, GameSettings.defaultCameraInvertY);
			return currentCameraInvertY;
		}
		
		public static void SetCameraInvertY(bool value)
		{
			if(value != currentCameraInvertY)
			{
				SetBoolValue(playerPrefString_cameraInvertY, value);
				currentCameraInvertY = value;
			}
			// As with X, the Y inversion reaches PlayerInput even when nothing new is stored.
			TerraScape.Gameplay.PlayerInput.InvertY = value;
		}

		public static void SetCursorLocked(bool locked)
		{
			SetCursorLocked(locked ? 1 : 0);
		}

		public static void SetCursorLocked(int locked)
		{
			if(locked > 0)
			{
				locked = 1;
			}
			else
			{
				locked = 0;
			}

			// Unlike edge scrolling, the value is written only on a change.
			if(locked != currentCursorLocked)
			{
				SetIntValue(playerPrefString_cursorLocked, locked);

				currentCursorLocked = locked;

				// With no subscribers, the cursor is set directly from the value just written: 1
				// gives Confined, 0 gives None.
				if(cursorBehaviourChangeEvent != null)
				{
					cursorBehaviourChangeEvent?.Invoke();
				}
				else
				{
					Cursor.lockState = ReadCurrentCursorLockedAsBoolean() 
						? CursorLockMode.Confined 
						: CursorLockMode.None;
				}
			}
		}

		public static int ReadCurrentCursorLocked()
		{
			int defaultMapMoveScrollingAsInt = GameSettings.defaultCursorLocked ? 1 : 0;
			currentCursorLocked = GetIntValue(playerPrefString_cursorLocked, defaultMapMoveScrollingAsInt);
			// Caches the raw stored int but returns it clamped to 0 or 1.
			return currentCursorLocked > 0 ? 1 : 0;
		}

		public static bool ReadCurrentCursorLockedAsBoolean()
		{
			currentCursorLocked = ReadCurrentCursorLocked();
			return currentCursorLocked > 0;
		}

		public static void SetAutosaveEnabled(bool enabled)
		{
			SetAutosaveEnabled(enabled ? 1 : 0);
		}

		public static void SetAutosaveEnabled(int enabled)
		{
			if(enabled > 0)
			{
				enabled = 1;
			}
			else
			{
				enabled = 0;
			}

			if(enabled != currentAutosaveEnabled)
			{
				SetIntValue(playerPrefString_autosaveEnabled, enabled);

				currentAutosaveEnabled = enabled;

				if(autosaveEnabledhangeEvent != null)
				{
					autosaveEnabledhangeEvent?.Invoke();
				}
			}
		}

		public static int ReadCurrentAutosaveEnabled()
		{
			int defaultMapMoveScrollingAsInt = GameSettings.defaultAutosaveEnabled ? 1 : 0;
			// Reuses the local for the stored value and never touches currentAutosaveEnabled; only
			// the AsBoolean variant caches it.
			defaultMapMoveScrollingAsInt = GetIntValue(playerPrefString_autosaveEnabled, defaultMapMoveScrollingAsInt);
			return defaultMapMoveScrollingAsInt > 0 ? 1 : 0;
		}

		public static bool ReadCurrentAutosaveEnabledAsBoolean()
		{
			currentAutosaveEnabled = ReadCurrentAutosaveEnabled();
			return currentAutosaveEnabled > 0;
		}

		public static void SetGraphicQuality(int qualityLevel) 
		{
			// Stores the level only; nothing here calls QualitySettings to apply it.
			SetIntValue(playerPrefString_graphicQuality, qualityLevel);
		}

		public static int ReadCurrentGraphicQuality() 
		{
			// When no level is stored, the engine's active quality level is returned.
			return GetIntValue(playerPrefString_graphicQuality, QualitySettings.GetQualityLevel());
		}

		public static void SetAntialiasing(int mode)
		{
			// Cached before the camera check, so the mode is kept even when no camera exists yet.
			currentAntialiasingMode = mode;

			if(TerraScape.Map.HexMapCamera._hexMapCamera != null)
			{
				// Reads the HDRP per-camera data component from the HexMapCamera's camera.
				var hd = TerraScape.Map.HexMapCamera._hexMapCamera.camera.GetComponent<HDAdditionalCameraData>();
				// The int cast compares the enum with the requested mode, so an equal value is not
				// reassigned.
				if((int) hd.antialiasing != mode)
				{
					hd.antialiasing = (HDAdditionalCameraData.AntialiasingMode) mode;
				}
			}

			// Stored last and unconditionally, so the choice persists even when no camera was
			// present to apply it to.
			SetIntValue(playerPrefString_antialiasingMode, mode);
		}

		public static int ReadCurrentAntialiasingMode()
		{
			// A missing key returns 2 without updating the cache, so the GetIntValue default of 0
			// below is only reached after a key exists.
			if(!PlayerPrefs.HasKey(playerPrefString_antialiasingMode))
			{
				return 2;
			}

			currentAntialiasingMode = GetIntValue(playerPrefString_antialiasingMode, 0);
			return currentAntialiasingMode;
		}

		public static void SetEntityQualityLevel(int qualityLevel) 
		{
			// Cached and stored unconditionally; nothing here applies it to rendering.
			currentEntityQualityLevel = qualityLevel;
			SetIntValue(playerPrefString_entityQualityLevel, qualityLevel);
		}

		public static int ReadCurrentEntityQualityLevel() 
		{
			// Like antialiasing, an absent key returns 2 and leaves the cache unchanged.
			if(!PlayerPrefs.HasKey(playerPrefString_entityQualityLevel))
			{
				return 2;
			}

			currentEntityQualityLevel = GetIntValue(playerPrefString_entityQualityLevel, 0);
			return currentEntityQualityLevel;
		}

		public static void SetWindowMode(FullScreenMode fullScreenMode)
		{
			// Stores the enum as an int only; the screen mode is not changed here.
			SetIntValue(playerPrefString_windowMode, (int) fullScreenMode);
		}

		public static FullScreenMode ReadCurrentWindowMode() 
		{
			// When nothing is stored, the current Screen.fullScreenMode is returned, so the first
			// read reflects the running window state.
			return (UnityEngine.FullScreenMode) GetIntValue(playerPrefString_windowMode, (int) Screen.fullScreenMode);
		}

		

		public static void SetDisclaimerRead(bool read)
		{
			SetDisclaimerRead(read ? 1 : 0);
		}

		/// <summary>
		/// Clamps to 0 or 1 and writes only when the value differs from the cache.
		/// </summary>
		public static void SetDisclaimerRead(int read)
		{
			if(read > 0)
			{
				read = 1;
			}
			else
			{
				read = 0;
			}

			if(read != currentDisclaimerRead)
			{
				SetIntValue(playerPrefString_edgeScrollingToggled, read);

				currentDisclaimerRead = read;
			}
		}

		public static int ReadCurrentDisclaimerRead()
		{
			// Defaults to 0 when the key is absent; the cache keeps the raw int, and the return
			// value is clamped.
			currentDisclaimerRead = GetIntValue(playerPrefString_edgeScrollingToggled, 0);
			return currentDisclaimerRead > 0 ? 1 : 0;
		}
		
		public static bool ReadCurrentDisclaimerReadAsBoolean()
		{
			currentDisclaimerRead = ReadCurrentDisclaimerRead();
			return currentDisclaimerRead > 0;
		}



        public static void SetTargetFpsToggled(bool toggled)
		{
			SetTargetFpsToggled(toggled ? 1 : 0);
		}
		
		/// <summary>
		/// Always writes the clamped flag. The comparison uses the value last cached by a Read, and
		/// this method does not update the cache, so successive calls that all differ from that
		/// value each call ApplyTargetFpsStatic.
		/// </summary>
		public static void SetTargetFpsToggled(int toggled)
		{
			if(toggled > 0)
			{
				toggled = 1;
			}
			else
			{
				toggled = 0;
			}
			
			SetIntValue(playerPrefString_targetFpsToggled, toggled);

			if(toggled != currentTargetFpsToggled)
			{
				GraphicSettings.ApplyTargetFpsStatic(false);
			}
		}

		public static int ReadCurrentTargetFpsToggled()
		{
			int defaultAsInt = GameSettings.defaultTargetFpsToggled ? 1 : 0;
			currentTargetFpsToggled = GetIntValue(playerPrefString_targetFpsToggled, defaultAsInt);
			return currentTargetFpsToggled > 0 ? 1 : 0;
		}
		
		public static bool ReadCurrentTargetFpsToggledAsBoolean()
		{
			currentTargetFpsToggled = ReadCurrentTargetFpsToggled();
			return currentTargetFpsToggled > 0;
		}

		public static void SetTargetFpsValue(int value)
		{
			// Stored first, then ApplyTargetFpsStatic runs on every call, with no change check.
			SetIntValue(playerPrefString_targetFps, value);
			GraphicSettings.ApplyTargetFpsStatic(false);
		}

		public static int ReadCurrentTargetFpsValue()
		{
			// Not cached; callers read PlayerPrefs each time.
			return GetIntValue(playerPrefString_targetFps, GameSettings.defaultTargetFps);
		}



        public static void SetBackgroundFpsToggled(bool toggled)
		{
			SetBackgroundFpsToggled(toggled ? 1 : 0);
		}
		
		/// <summary>
		/// Only stores and caches the flag; no event is raised and nothing is applied here.
		/// </summary>
		public static void SetBackgroundFpsToggled(int toggled)
		{
			if(toggled > 0)
			{
				toggled = 1;
			}
			else
			{
				toggled = 0;
			}
			
			SetIntValue(playerPrefString_backgroundFpsToggled, toggled);

			if(toggled != currentBackgroundFpsToggled)
			{
				currentBackgroundFpsToggled = toggled;
			}
		}

		public static int ReadCurrentBackgroundFpsToggled()
		{
			int defaultAsInt = GameSettings.defaultBackgroundFpsToggled ? 1 : 0;
			currentBackgroundFpsToggled = GetIntValue(playerPrefString_backgroundFpsToggled, defaultAsInt);
			return currentBackgroundFpsToggled > 0 ? 1 : 0;
		}
		
		public static bool ReadCurrentBackgroundFpsToggledAsBoolean()
		{
			currentBackgroundFpsToggled = ReadCurrentBackgroundFpsToggled();
			return currentBackgroundFpsToggled > 0;
		}

		public static void SetBackgroundFpsValue(int value)
		{
			SetIntValue(playerPrefString_backgroundFps, value);
		}

		public static int ReadCurrentBackgroundFpsValue()
		{
			// Returns the GameSettings default when no value is stored; nothing is cached.
			return GetIntValue(playerPrefString_backgroundFps, GameSettings.defaultBackgroundFps);
		}


		public static void SetVSyncToggled(bool toggled)
		{
			SetVSyncToggled(toggled ? 1 : 0);
		}
		
		/// <summary>
		/// Same flow as the target fps toggle: always written, compared against the last read
		/// value, and the cache is not updated here.
		/// </summary>
		public static void SetVSyncToggled(int toggled)
		{
			if(toggled > 0)
			{
				toggled = 1;
			}
			else
			{
				toggled = 0;
			}
			
			SetIntValue(playerPrefString_vSyncToggled, toggled);

			if(toggled != currentVSyncToggled)
			{
				GraphicSettings.ApplyTargetFpsStatic(false);
			}
		}

		public static int ReadVSyncToggled()
		{
			int defaultAsInt = GameSettings.defaultVSyncToggled ? 1 : 0;
			currentVSyncToggled = GetIntValue(playerPrefString_vSyncToggled, defaultAsInt);
			return currentVSyncToggled > 0 ? 1 : 0;
		}
		
		public static bool ReadVSyncToggledAsBoolean()
		{
			currentVSyncToggled = ReadVSyncToggled();
			return currentVSyncToggled > 0;
		}

		public static void SetCloudsToggled(bool toggled)
		{
			SetCloudsToggled(toggled ? 1 : 0);
		}
		
		/// <summary>
		/// Written every time, but cached and announced only on a change.
		/// </summary>
		public static void SetCloudsToggled(int toggled)
		{
			if(toggled > 0)
			{
				toggled = 1;
			}
			else
			{
				toggled = 0;
			}
			
			SetIntValue(playerPrefString_cloudsToggled, toggled);

			if(toggled != currentCloudsToggled)
			{
				currentCloudsToggled = toggled;
			
				cloudsBehaviourChangeEvent?.Invoke();
			}
		}

		public static int ReadCloudsToggled()
		{
			int defaultAsInt = GameSettings.defaultCloudsToggled ? 1 : 0;
			currentCloudsToggled = GetIntValue(playerPrefString_cloudsToggled, defaultAsInt);
			return currentCloudsToggled > 0 ? 1 : 0;
		}
		
		public static bool ReadCloudsToggledAsBoolean()
		{
			currentCloudsToggled = ReadCloudsToggled();
			return currentCloudsToggled > 0;
		}

		public static void SetCloudShadowsToggled(bool toggled)
		{
			SetCloudShadowsToggled(toggled ? 1 : 0);
		}
		
		/// <summary>
		/// Shares cloudsBehaviourChangeEvent with the clouds toggle.
		/// </summary>
		public static void SetCloudShadowsToggled(int toggled)
		{
			if(toggled > 0)
			{
				toggled = 1;
			}
			else
			{
				toggled = 0;
			}
			
			SetIntValue(playerPrefString_cloudShadowsToggled, toggled);

			if(toggled != currentCloudShadowsToggled)
			{
				currentCloudShadowsToggled = toggled;
			
				cloudsBehaviourChangeEvent?.Invoke();
			}
		}

		public static int ReadCloudShadowsToggled()
		{
			int defaultAsInt = GameSettings.defaultCloudShadowsToggled ? 1 : 0;
			currentCloudShadowsToggled = GetIntValue(playerPrefString_cloudShadowsToggled, defaultAsInt);
			return currentCloudShadowsToggled > 0 ? 1 : 0;
		}
		
		public static bool ReadCloudShadowsToggledAsBoolean()
		{
			currentCloudShadowsToggled = ReadCloudShadowsToggled();
			return currentCloudShadowsToggled > 0;
		}

		public static void SetSeasonalEventsToggled(bool toggled)
		{
			SetSeasonalEventsToggled(toggled ? 1 : 0);
		}
		
		/// <summary>
		/// Unlike the clouds toggles, PlayerPrefs is written only when the clamped value differs
		/// from the cache.
		/// </summary>
		public static void SetSeasonalEventsToggled(int toggled)
		{
			if(toggled > 0)
			{
				toggled = 1;
			}
			else
			{
				toggled = 0;
			}
			
			if(toggled != currentSeasonalEventsToggled)
			{
				SetIntValue(playerPrefString_seasonalsToggled, toggled);
				
				currentSeasonalEventsToggled = toggled;

				currentSeasonalEventsChangeEvent?.Invoke();
			}
		}

		public static int ReadSeasonalEventsToggled()
		{
			int defaultAsInt = GameSettings.defaultSeasonalEventsEnabled ? 1 : 0;
			currentSeasonalEventsToggled = GetIntValue(playerPrefString_seasonalsToggled, defaultAsInt);
			return currentSeasonalEventsToggled > 0 ? 1 : 0;
		}
		
		public static bool ReadSeasonalEventsToggledAsBoolean()
		{
			currentSeasonalEventsToggled = ReadSeasonalEventsToggled();
			return currentSeasonalEventsToggled > 0;
		}

		public static void SetSeasonalEventShadersToggled(bool toggled)
		{
			SetSeasonalEventShadersToggled(toggled ? 1 : 0);
		}
		
		/// <summary>
		/// Writes, caches and raises the shader event only on a change.
		/// </summary>
		public static void SetSeasonalEventShadersToggled(int toggled)
		{
			if(toggled > 0)
			{
				toggled = 1;
			}
			else
			{
				toggled = 0;
			}
			
			if(toggled != currentSeasonalEventShadersToggled)
			{
				SetIntValue(playerPrefString_seasonalEventShadersToggled, toggled);
				
				currentSeasonalEventShadersToggled = toggled;

				currentSeasonalEventShadersChangeEvent?.Invoke();
			}
		}

		public static int ReadSeasonalEventShadersToggled()
		{
			int defaultAsInt = GameSettings.defaultSeasonalEventShadersEnabled ? 1 : 0;
			currentSeasonalEventShadersToggled = GetIntValue(playerPrefString_seasonalEventShadersToggled, defaultAsInt);
			return currentSeasonalEventShadersToggled > 0 ? 1 : 0;
		}
		
		public static bool ReadSeasonalEventShadersToggledAsBoolean()
		{
			currentSeasonalEventShadersToggled = ReadSeasonalEventShadersToggled();
			return currentSeasonalEventShadersToggled > 0;
		}



        //MapRatingScreen
		public static void SetMapRatingDontShowToggle(bool state)
		{
			// Stored as 1 for true and 0 for false.
			int mapRatingDontShowState = state ? 1 : 0;
			SetIntValue(playerPrefString_dontShowMapRating, mapRatingDontShowState);
		}

		public static int ReadCurrentMapRatingDontShowToggle()
		{
			// Returns 0 when the key was never set.
			return GetIntValue(playerPrefString_dontShowMapRating);
		}

		//NotificationFilters
		public static void SetNotificationFiltersValue(string value) 
		{
			// The string is stored unchanged; its format is up to the caller.
			PlayerPrefs.SetString(playerPrefString_notificationFilters, value);
		}
		public static string ReadCurrentNotificationFilter()
		{
			return PlayerPrefs.GetString(playerPrefString_notificationFilters);
		}

		//Rebinds
		public static void SetCurrentRebinds(string value)
		{
			// Stores the rebind string as given; ReadCurrentRebinds returns it unchanged.
			PlayerPrefs.SetString(playerPrefString_rebinds, value);
		}

		public static string ReadCurrentRebinds()
		{
			return PlayerPrefs.GetString(playerPrefString_rebinds);
		}

		public static void DeleteRebinds()
		{
			// After this call, ReadCurrentRebinds falls back to GetString's default.
			PlayerPrefs.DeleteKey(playerPrefString_rebinds);
		}

		//HINTSYSTEM
		public static string ReadHintData()
		{
			// Returns the hint string exactly as SetCurrentHintData stored it.
			return PlayerPrefs.GetString(playerPrefString_hints);
		}

		public static void SetCurrentHintData(string value)
		{
			PlayerPrefs.SetString(playerPrefString_hints, value);
		}

		/// <summary>
		/// Thin wrapper over PlayerPrefs.HasKey, so callers can test for any key, including these
		/// constants, before reading.
		/// </summary>
		public static bool HasKey(string key)
		{
			if(PlayerPrefs.HasKey(key))
			{
				return true;
			}

			return false;
		}


		public static void SetCurrentOverlayStates(string value)
		{
			// Overlay states are kept as a single string under one key, stored unchanged.
			PlayerPrefs.SetString(playerPrefString_overlayState, value);
		}

		public static string ReadCurrentOverlayStates()
		{
			return PlayerPrefs.GetString(playerPrefString_overlayState);
		}

        #endregion
    }
}
