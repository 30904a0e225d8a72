/*
 * Manages a settings tab that loads the stored gameplay, graphics and audio preferences into UI
 * widgets, lets the player edit them, and then either saves them through CurrentSettings and
 * GraphicSettings or rolls the widgets back. Intitialize must run first. It builds the dropdown
 * options together with the arrays that map a selected index back to a language, resolution,
 * quality or window mode, wires the reset buttons, and loads stored values into both the widgets
 * and the prev snapshot fields. Showing the tab copies the widget values into those fields, and
 * hiding it through ActivateContent(false) runs Cancel, which writes the copied values back. Apply
 * saves every widget value and refreshes the copies, so the Cancel that ApplyAndClose triggers
 * leaves the applied values in place. Volume sliders can be heard live through OnVolumeChanged,
 * but only Apply saves them and only Cancel restores them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MyBox;
using UnityEngine.Audio;
using UnityEngine.UI;
using Mirror;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.EntitySystem;
using TerraScape.HintSystem;
using TerraScape.Settings;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;
using TMPro;

namespace TerraScape.UI
{
    /// <summary>
    /// ActivateContent is overridden below so that showing and hiding this tab also mark the points
    /// where values are copied and restored.
    /// </summary>
    public class SettingsPanel : TabPanel
    {
        //--------------------------------------------------------------------------------------------------------------
        [Header("Gameplay")]
        [SerializeField] private LocalizedDropdown languagesDropdown = default;
        [SerializeField] private Slider uiScaleSlider = default;
        [SerializeField] private Button uiScaleResetButton = default;
        [SerializeField] private Toggle edgeScrollingToggle = default;
        [SerializeField] private Slider edgeScrollingSlider = default;
        [SerializeField] private Button edgeScrollingResetButton = default;
        [SerializeField] private Slider mapGrabSlider = default;
        [SerializeField] private Button mapGrabResetButton = default;
        [SerializeField] private Slider cameraMoveSlider = default;
        [SerializeField] private Button cameraMoveResetButton = default;
        [SerializeField] private Slider cameraZoomSlider = default;
        [SerializeField] private Button cameraZoomResetButton = default;
        [SerializeField] private Slider cameraRotateSlider = default;
        [SerializeField] private Button cameraRotateResetButton = default;
        [SerializeField] private Toggle cameraInvertXToggle = default;
        [SerializeField] private Toggle cameraInvertYToggle = default;
        [SerializeField] private Toggle lockCursorToggle = default;
        [SerializeField] private Toggle enableAutosaveToggle = default;
        [SerializeField] private Toggle showTutorialsToggle = default;
        
        //--------------------------------------------------------------------------------------------------------------
        [Header("Graphics")]
        [SerializeField] private GraphicQualities graphicQualitySettings = default;

        [SerializeField] private TMP_Dropdown resolutionsDropdown = default;
        [SerializeField] private LocalizedDropdown qualityDropdown = default;
        [SerializeField] private LocalizedDropdown windowDropdown = default;
        [SerializeField] private LocalizedDropdown antialiasingDropdown = default;
        [SerializeField] private Toggle targetFpsToggle = default;
        /// <summary>
        /// Its text is parsed as an integer by SaveValues and Apply, and rewritten from
        /// prevTargetFps by InitPlayerPrefValues and Cancel; backgroundFpsInput below is handled
        /// the same way.
        /// </summary>
        [SerializeField] private InputFieldExtended targetFpsInput = default;
        [SerializeField] private Toggle backgroundFpsToggle = default;
        [SerializeField] private InputFieldExtended backgroundFpsInput = default;
        [SerializeField] private Toggle vSyncToggle = default;
        [SerializeField] private Toggle cloudsToggle = default;
        [SerializeField] private Toggle cloudShadowsToggle = default;
        
        /// <summary>
        /// Supplies the amount settings whose order defines the entitiesDropdown options; Apply
        /// passes the selected index straight through as the entity quality level.
        /// </summary>
        [SerializeField] private Entities entitiesSettings = default;
        [SerializeField] private LocalizedDropdown entitiesDropdown = default;
        [SerializeField] private Toggle seasonalEventShadersToggle = default;
        
        //--------------------------------------------------------------------------------------------------------------
        [Header("Audio")]
        [SerializeField] public AudioMixer audioMixer = default;
        [SerializeField] private Slider masterVolumeSlider = default;
        [SerializeField] private Button masterVolumeResetButton = default;
        [SerializeField] private Slider musicVolumeSlider = default;
        [SerializeField] private Button musicVolumeResetButton = default;
        [SerializeField] private Slider sfxVolumeSlider = default;
        [SerializeField] private Button sfxVolumeResetButton = default;
        [SerializeField] private Slider uiVolumeSlider = default;
        [SerializeField] private Button uiVolumeResetButton = default;
        
        //--------------------------------------------------------------------------------------------------------------
        private Array languages = default;
        /// <summary>
        /// Holds the filtered list built in InitDropdowns; its indices match resolutionsDropdown's
        /// options one to one, and Apply relies on that to turn the selected index back into a
        /// Resolution.
        /// </summary>
        private Resolution[] resolutions = default;
        /// <summary>
        /// Indices match windowDropdown's options and may hold a fourth entry when the current
        /// screen mode is not one of the three fixed modes.
        /// </summary>
        private List<FullScreenMode> windowModes = default;
        /// <summary>
        /// After InitAntialiasingDropDown, only its Length is read, as the upper bound checked in
        /// SetAntialiasingMode.
        /// </summary>
        private Array aaModes = default;
        
        //--------------------------------------------------------------------------------------------------------------
        private bool prevSeasonalEventShadersToggled = GameSettings.defaultSeasonalEventShadersEnabled;
        
        //--------------------------------------------------------------------------------------------------------------
        private float prevUiScaleValue = GameSettings.defaultUiScaleValue;
        /// <summary>
        /// The prev fields hold the values Cancel restores. Cancel sets the float slider copies,
        /// except the UI scale, to -1 after it runs, and -1 tells the next Cancel to skip that
        /// slider until SaveValues, Apply or InitPlayerPrefValues fills it again.
        /// </summary>
        private bool prevEdgeScrollingToggled = GameSettings.defaultEdgeScrollingToggled;
        private float prevEdgeScrollingValue = GameSettings.defaultEdgeScrollingValue;
        private float prevMapGrabValue = GameSettings.defaultMapGrabValue;
        private float prevCameraMoveValue = GameSettings.defaultCameraMoveValue;
        private float prevCameraZoomValue = GameSettings.defaultCameraZoomValue;
        private float prevCameraRotateValue = GameSettings.defaultCameraRotateValue;
        private bool prevCameraInvertX = GameSettings.defaultCameraInvertX;
        private bool prevCameraInvertY = GameSettings.defaultCameraInvertY;
        private bool prevCursorLocked = GameSettings.defaultCursorLocked;
        private bool prevAutosaveEnabled = GameSettings.defaultAutosaveEnabled;
        /// <summary>
        /// Starts false instead of using a stored default; SaveValues reads the real tutorial state
        /// from GlobalHintManager when the tab opens.
        /// </summary>
        private bool prevShowTutorials = default;
        /// <summary>
        /// Set by ResetTutorial so that ApplyHints resets hints even when the tutorial toggle was
        /// already on; only SaveValues and Cancel clear it.
        /// </summary>
        private bool hasResetTutorial = default;
        
        //--------------------------------------------------------------------------------------------------------------
        private bool prevTargetFpsToggled = GameSettings.defaultTargetFpsToggled;
        private int prevTargetFps = GameSettings.defaultTargetFps;
        private bool prevBackgroundFpsToggled = GameSettings.defaultBackgroundFpsToggled;
        private int prevBackgroundFps = GameSettings.defaultBackgroundFps;
        private bool prevVSyncToggled = GameSettings.defaultVSyncToggled;
        private bool prevCloudsToggled = GameSettings.defaultCloudsToggled;
        private bool prevCloudShadowsToggled = GameSettings.defaultCloudShadowsToggled;
        //--------------------------------------------------------------------------------------------------------------
        private float prevMasterVolume = GameSettings.defaultVolumeValue;
        private float prevMusicVolume = GameSettings.defaultVolumeValue;
        private float prevSfxVolume = GameSettings.defaultVolumeValue;
        private float prevUiVolume = GameSettings.defaultVolumeValue;
        
        //--------------------------------------------------------------------------------------------------------------
        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// The base class handles showing or hiding first, then the widget values are copied or
        /// restored. Because Hide comes through here, every close path ends in Cancel.
        /// </summary>
        public override void ActivateContent(bool activate = true, Action callback = null, bool tryUseHook = true)
        {

            base.ActivateContent(activate, callback, tryUseHook);
            
            if (activate)
            {
                // Copying the values on open gives Cancel the state from the moment the tab was
                // shown, not the state at Intitialize.
                SaveValues();
            }
            else
            {
                // After Apply this only writes back what was just applied; without Apply it undoes
                // the player's edits.
                Cancel();
            }
        }

        //--------------------------------------------------------------------------------------------------------------
        public void Intitialize()
        {
            // The stored graphic quality is applied before the dropdowns are built, so the quality
            // dropdown's start index can match QualitySettings.GetQualityLevel().
            RestoreQualitySettings();
            // Antialiasing is applied from storage here because InitDropdowns only reads the
            // stored mode to choose the dropdown's start entry.
            InitAntialiasingSettings();
            InitDropdowns();
            InitResetButtons();
            InitPlayerPrefValues();
            // Applies the stored quality a second time, after the widgets have been filled with
            // stored values.
            RestoreQualitySettings();
        }

        //--------------------------------------------------------------------------------------------------------------
        private void InitDropdowns()
        {
            // Options are added in enum declaration order, so the dropdown index is a position in
            // this array, and Apply uses languages.GetValue with that index.
            languages = Enum.GetValues(typeof(LocaLanguage));
            List<string> langOptions = new List<string>();
            int startLanguage = -1;
            int currentValue = 0;
            foreach (LocaLanguage language in languages)
            {
                // startLanguage stays -1 if no enum value matches the current language.
                if(language == CurrentSettings.currentLanguage)
                    startLanguage = currentValue;
                langOptions.Add((language).ToLocaId());
                currentValue += 1;
            }
            languagesDropdown.Init(langOptions, startLanguage);
            
            
            
            // Screen.resolutions may list the same size several times at different refresh rates.
            resolutions = Screen.resolutions;
            List<Resolution>  filteredRes = new List<Resolution>();
            for (int i = 0; i < resolutions.Length; i++)
            {
                // Sizes smaller than the minimum width or height are dropped.
                if (resolutions[i].width >= GraphicSettings.minResolutionWith &&
                    resolutions[i].height >= GraphicSettings.minResolutionHeight)
                {
                    Resolution res = new Resolution();
                    res.width = resolutions[i].width;
                    res.height = resolutions[i].height;
                    // Every entry gets the current refresh rate, so sizes that differ only in
                    // refresh rate become equal. For example, 1920x1080 at 60 and at 144 both
                    // become 1920x1080 at the current rate, and the Contains check keeps just one.
                    res.refreshRate = Screen.currentResolution.refreshRate;

                    // Resolution is a struct, so Contains compares width, height and refresh rate
                    // by value rather than by reference.
                    if (!filteredRes.Contains(res))
                        filteredRes.Add(res);
                }
            }

            resolutions = filteredRes.ToArray();
            
            // ToArray never returns null, so in practice this falls back to the unfiltered list
            // only when no size met the minimum.
            if (resolutions == null || resolutions.Length == 0)
                resolutions = Screen.resolutions;

            resolutionsDropdown.ClearOptions();   
            int startResIndex = -1;
            for (int i = 0; i < resolutions.Length; i++)
            {
                // The start entry must match the current resolution's width, height and refresh
                // rate. If the unfiltered fallback list is used, an entry at another refresh rate
                // is never chosen.
                if (((resolutions[i].refreshRate == Screen.currentResolution.refreshRate) && 
                    (resolutions[i].width == Screen.currentResolution.width) && 
                    (resolutions[i].height == Screen.currentResolution.height)))
                {
                    startResIndex = i;
                }

                resolutionsDropdown.options.Add(new TMP_Dropdown.OptionData()
                {
                    text = $"{resolutions[i].width} x {resolutions[i].height}"
                });
            }
            // If nothing matched, the dropdown keeps whatever value it already had.
            if (startResIndex > -1 && startResIndex < resolutions.Length)
                resolutionsDropdown.value = startResIndex;
            resolutionsDropdown.RefreshShownValue();
            
            
            
            List<string> options = new List<string>();
            int startIndex = -1;
            // Matches entries by their qualityLevel field against Unity's active level, so the
            // dropdown order follows graphicQualitySettings.qualities, not Unity's quality index.
            for (int i = 0; i < graphicQualitySettings.qualities.Count; i++)
            {
                GraphicQuality qual = graphicQualitySettings.qualities[i];
                if (qual.qualityLevel == QualitySettings.GetQualityLevel())
                {
                    startIndex = i;
                }
                options.Add(qual.qualityLoca);
            }
            qualityDropdown.Init(options, startIndex);
            
            
            
            
            // Borderless fullscreen, exclusive fullscreen and windowed always appear in this
            // order.
            windowModes = new List<FullScreenMode>();
            List<string> windowOptions = new List<string>();
            windowModes.Add(FullScreenMode.FullScreenWindow);
            windowModes.Add(FullScreenMode.ExclusiveFullScreen);
            windowModes.Add(FullScreenMode.Windowed);
            // Adding the current mode when it is missing makes sure the dropdown has a start entry
            // for it.
            if (!windowModes.Contains(Screen.fullScreenMode))
                windowModes.Add(Screen.fullScreenMode);
            
            int startWindowIndex = -1;
            for (int i = 0; i < windowModes.Count; i++)
            {
                // Every entry differs from the others, so at most one index matches.
                if (windowModes[i] == Screen.fullScreenMode)
                    startWindowIndex = i;
                windowOptions.Add((windowModes[i]).ToLocaId());
            }
            windowDropdown.Init(windowOptions, startWindowIndex);
            
            
            InitAntialiasingDropDown();
            InitEntityDropdown();
        }
        
        //--------------------------------------------------------------------------------------------------------------
        private void InitAntialiasingDropDown()
        {
            // Enum.GetValues returns the modes in ascending numeric order.
            aaModes = Enum.GetValues(typeof(HDAdditionalCameraData.AntialiasingMode));
            List<string> aaOptions = new List<string>();
            
            int startValue = -1;
            foreach (HDAdditionalCameraData.AntialiasingMode mode in aaModes)
            {
                // Stores the mode's numeric value rather than its position in the loop. The two
                // agree only while the enum values run 0, 1, 2 and so on without gaps, and Cancel
                // and SetAntialiasingMode treat them the same way.
                if ((int)mode == CurrentSettings.currentAntialiasingMode)
                    startValue = (int)mode;
                aaOptions.Add((mode).ToLocaId());
            }
            
            antialiasingDropdown.Init(aaOptions, startValue);
        }

        //--------------------------------------------------------------------------------------------------------------
        private void InitEntityDropdown()
        {
            // The array order here defines both the dropdown options and the level that Apply
            // later passes to SetEntityQualityLevel.
            Entities.AmountSetting[] settings = entitiesSettings.GetAmountQualitySettings();
            List<string> options = new List<string>();
            int startIndex = -1;
            
            for (int i = 0; i < settings.Length; i++)
            {
                // The stored level is read again on every pass; the last matching setting wins,
                // and -1 remains if none matches.
                if (settings[i].IsQualityLevel(CurrentSettings.ReadCurrentEntityQualityLevel()))
                {
                    startIndex = i;
                }
                options.Add(settings[i].LocaID);
            }

            entitiesDropdown.Init(options, startIndex);
        }

        //--------------------------------------------------------------------------------------------------------------
        private void InitResetButtons()
        {
            // Clearing the old listeners first means calling Intitialize again does not stack
            // duplicate reset handlers.
            uiScaleResetButton.onClick.RemoveAllListeners();
            // A reset button only moves its slider to the default; nothing is saved until Apply,
            // and Cancel can still undo it.
            uiScaleResetButton.onClick.AddListener(()=>{SetSlider(uiScaleSlider, GameSettings.defaultUiScaleValue);});
            
            edgeScrollingResetButton.onClick.RemoveAllListeners();
            edgeScrollingResetButton.onClick.AddListener(()=>{SetSlider(edgeScrollingSlider, GameSettings.defaultEdgeScrollingValue);});
            
            mapGrabResetButton.onClick.RemoveAllListeners();
            mapGrabResetButton.onClick.AddListener(()=>{SetSlider(mapGrabSlider, GameSettings.defaultMapGrabValue);});
            
            cameraMoveResetButton.onClick.RemoveAllListeners();
            cameraMoveResetButton.onClick.AddListener(()=>{SetSlider(cameraMoveSlider, GameSettings.defaultCameraMoveValue);});
            
            cameraZoomResetButton.onClick.RemoveAllListeners();
            cameraZoomResetButton.onClick.AddListener(()=>{SetSlider(cameraZoomSlider, GameSettings.defaultCameraZoomValue);});
            
            cameraRotateResetButton.onClick.RemoveAllListeners();
            cameraRotateResetButton.onClick.AddListener(()=>{SetSlider(cameraRotateSlider, GameSettings.defaultCameraRotateValue);});

            masterVolumeResetButton.onClick.RemoveAllListeners();
            masterVolumeResetButton.onClick.AddListener(()=>{SetSlider(masterVolumeSlider, GameSettings.defaultVolumesValue);});
            
            musicVolumeResetButton.onClick.RemoveAllListeners();
            musicVolumeResetButton.onClick.AddListener(()=>{SetSlider(musicVolumeSlider, GameSettings.defaultVolumesValue);});
            
            sfxVolumeResetButton.onClick.RemoveAllListeners();
            sfxVolumeResetButton.onClick.AddListener(()=>{SetSlider(sfxVolumeSlider, GameSettings.defaultVolumesValue);});
            
            uiVolumeResetButton.onClick.RemoveAllListeners();
            uiVolumeResetButton.onClick.AddListener(()=>{SetSlider(uiVolumeSlider, GameSettings.defaultVolumesValue);});
        }
        
        //--------------------------------------------------------------------------------------------------------------
        private void InitPlayerPrefValues()
        {
            // Each chained assignment sets the widget and its prev copy to the same stored value,
            // so an immediate Cancel changes nothing.
            prevUiScaleValue = uiScaleSlider.value = CurrentSettings.ReadCurrentUiScaleValue();
            
            prevEdgeScrollingToggled = edgeScrollingToggle.isOn = CurrentSettings.ReadCurrentEdgeScrollingToggledAsBoolean();
            prevEdgeScrollingValue = edgeScrollingSlider.value = CurrentSettings.ReadCurrentEdgeScrollingValue();
            prevCursorLocked = lockCursorToggle.isOn = CurrentSettings.ReadCurrentCursorLockedAsBoolean();
            prevMapGrabValue = mapGrabSlider.value = CurrentSettings.ReadCurrentMapGrabValue();
            
            prevCameraMoveValue = cameraMoveSlider.value = CurrentSettings.ReadCurrentCameraMoveValue();
            prevCameraZoomValue = cameraZoomSlider.value = CurrentSettings.ReadCurrentCameraZoomValue();
            prevCameraRotateValue = cameraRotateSlider.value = CurrentSettings.ReadCurrentCameraRotateValue();
            prevCameraInvertX = cameraInvertXToggle.isOn = CurrentSettings.ReadCurrentCameraInvertXValue();
            prevCameraInvertY = cameraInvertYToggle.isOn = CurrentSettings.ReadCurrentCameraInvertYValue();
            
            prevAutosaveEnabled = enableAutosaveToggle.isOn = CurrentSettings.ReadCurrentAutosaveEnabledAsBoolean();
            
            prevTargetFpsToggled = targetFpsToggle.isOn = CurrentSettings.ReadCurrentTargetFpsToggledAsBoolean();
            // The FPS fields are plain text inputs, so the stored integer is turned into text, and
            // SaveValues and Apply parse it back.
            prevTargetFps = CurrentSettings.ReadCurrentTargetFpsValue();
            targetFpsInput.text = prevTargetFps.ToString();
            prevBackgroundFpsToggled = backgroundFpsToggle.isOn = CurrentSettings.ReadCurrentBackgroundFpsToggledAsBoolean();
            prevBackgroundFps = CurrentSettings.ReadCurrentBackgroundFpsValue();
            backgroundFpsInput.text = prevBackgroundFps.ToString();
            prevVSyncToggled = vSyncToggle.isOn = CurrentSettings.ReadVSyncToggledAsBoolean();
            prevCloudsToggled = cloudsToggle.isOn = CurrentSettings.ReadCloudsToggledAsBoolean();
            prevCloudShadowsToggled = cloudShadowsToggle.isOn = CurrentSettings.ReadCloudShadowsToggledAsBoolean();
            prevSeasonalEventShadersToggled = seasonalEventShadersToggle.isOn = CurrentSettings.ReadSeasonalEventShadersToggledAsBoolean();
            
            // Each volume is read by its PlayerPrefs key, the same key OnVolumeChanged and
            // SetVolume use to choose the mixer channel.
            prevMasterVolume = CurrentSettings.ReadCurrentVolume(CurrentSettings.playerPrefString_masterVolume);
            masterVolumeSlider.value = prevMasterVolume;
            prevMusicVolume = CurrentSettings.ReadCurrentVolume(CurrentSettings.playerPrefString_musicVolume);
            musicVolumeSlider.value = prevMusicVolume;
            prevSfxVolume = CurrentSettings.ReadCurrentVolume(CurrentSettings.playerPrefString_sfxVolume);
            sfxVolumeSlider.value = prevSfxVolume;
            prevUiVolume = CurrentSettings.ReadCurrentVolume(CurrentSettings.playerPrefString_uiVolume);
            uiVolumeSlider.value = prevUiVolume;
        }
        
        //--------------------------------------------------------------------------------------------------------------
        private void ChangeLanguage(LocaLanguage language)
        {
            // A language that is already active is left alone, so Apply does not call SetLanguage
            // again for an unchanged choice.
            if (!CurrentSettings.currentLanguage.Equals(language))
            {
                CurrentSettings.SetLanguage(language);
            }
        }

        //--------------------------------------------------------------------------------------------------------------
        private void ChangeResolution(Resolution resolution)
        {
            // Compares width, height and refresh rate; a listed entry carries the current refresh
            // rate, so picking the current size makes no change.
            if(!Screen.currentResolution.Equals(resolution))
                GraphicSettings.ChangeResolutionStatic(resolution);
        }
        
        //--------------------------------------------------------------------------------------------------------------
        public void RestoreQualitySettings()
        {
            // Reads the saved quality and applies it through GraphicSettings; Intitialize calls it
            // before and after loading the widgets.
            GraphicSettings.SetCurrentQualityStatic(CurrentSettings.ReadCurrentGraphicQuality());
        }
        
        //--------------------------------------------------------------------------------------------------------------
        public void SetQuality(GraphicQuality quality)
        {
            GraphicSettings.SetCurrentQualityStatic(quality);
        }
        
        //--------------------------------------------------------------------------------------------------------------
        public void SetWindowMode(FullScreenMode fullScreenMode)
        {
            GraphicSettings.SetCurrentWindowModeStatic(fullScreenMode);
        }

        //--------------------------------------------------------------------------------------------------------------
        public void OnVolumeChanged(string name)
        {
            // 1f is kept if the name matches none of the four volume keys.
            float value = 1f;
            
            if (name == CurrentSettings.playerPrefString_masterVolume)
            {
                value = masterVolumeSlider.value;
            }
            else if (name == CurrentSettings.playerPrefString_musicVolume)
            {
                value = musicVolumeSlider.value;
            }
            else if (name == CurrentSettings.playerPrefString_sfxVolume)
            {
                value = sfxVolumeSlider.value;
            }
            else if (name == CurrentSettings.playerPrefString_uiVolume)
            {
                value = uiVolumeSlider.value;
            }
            
            // Changes the mixer so the player hears the slider at once, but does not store it;
            // Apply saves the value with SetVolume, and Cancel restores the earlier one.
            CurrentSettings.SetVolumeWithoutSaving(audioMixer, name, value);
        }
        
        //--------------------------------------------------------------------------------------------------------------
        private void SetVolume(string name, float value)
        {
            // Unlike OnVolumeChanged, this goes through CurrentSettings.SetVolume, which Apply and
            // Cancel both use to store the value.
            CurrentSettings.SetVolume(audioMixer, name, value);
        }
        
        //--------------------------------------------------------------------------------------------------------------
        public void SetAntialiasingMode(int value)
        {
            // Only an upper bound is checked; the value is the dropdown index, used as the
            // antialiasing mode number.
            if(value < aaModes.Length)
                CurrentSettings.SetAntialiasing(value);
        }
        
        //--------------------------------------------------------------------------------------------------------------
        public void SetEntityQualityLevel(int value)
        {
            // An unchanged level skips both storing and refreshing the entities.
            if (value != CurrentSettings.ReadCurrentEntityQualityLevel())
            {
                CurrentSettings.SetEntityQualityLevel(value);
                // Runs after the new level is stored, so existing entities are refreshed to the
                // level just saved.
                EntityManager.UpdateEntityQuality(value);
            }
        }
        
        //--------------------------------------------------------------------------------------------------------------
        private void InitAntialiasingSettings()
        {
            // Reads the stored mode and applies it again so the camera setting matches storage
            // before the dropdown is built.
            CurrentSettings.SetAntialiasing(CurrentSettings.ReadCurrentAntialiasingMode());
        }
        
        //--------------------------------------------------------------------------------------------------------------
        private void SetSlider(Slider slider, float value)
        {
            slider.value = value;
        }
        

        /// <summary>
        /// Copies the current widget values into the prev fields, which is what Cancel later
        /// restores. Language, antialiasing and entity level are not copied here, because Cancel
        /// reads them back from CurrentSettings.
        /// </summary>
        public void SaveValues()
        {
            prevUiScaleValue = uiScaleSlider.value;
            prevEdgeScrollingValue = edgeScrollingSlider.value;
            prevMapGrabValue = mapGrabSlider.value;
            prevCameraMoveValue = cameraMoveSlider.value;
            prevCameraZoomValue = cameraZoomSlider.value;
            prevCameraRotateValue = cameraRotateSlider.value;
            prevCameraInvertX = cameraInvertXToggle.isOn;
            prevCameraInvertY = cameraInvertYToggle.isOn;
            prevEdgeScrollingToggled = edgeScrollingToggle.isOn;
            prevCursorLocked = lockCursorToggle.isOn;
            prevAutosaveEnabled = enableAutosaveToggle.isOn;
            // The tutorial state comes from GlobalHintManager rather than the toggle, and the
            // toggle is then set to match it.
            prevShowTutorials = GlobalHintManager.GetHintTypeState(HintType.Tutorial);
            showTutorialsToggle.isOn = prevShowTutorials;
            hasResetTutorial = false;
            
            //graphic
            prevTargetFpsToggled = targetFpsToggle.isOn;
            // int.Parse throws a FormatException if the input text is not an integer, whereas
            // Apply uses TryParse and keeps the old value.
            prevTargetFps = int.Parse(targetFpsInput.text);
            prevBackgroundFpsToggled = backgroundFpsToggle.isOn;
            prevBackgroundFps = int.Parse(backgroundFpsInput.text);
            prevVSyncToggled = vSyncToggle.isOn;
            prevCloudsToggled = cloudsToggle.isOn;
            prevCloudShadowsToggled = cloudShadowsToggle.isOn;
            prevSeasonalEventShadersToggled = seasonalEventShadersToggle.isOn;
            
            prevMasterVolume = masterVolumeSlider.value;
            prevMusicVolume = musicVolumeSlider.value;
            prevSfxVolume = sfxVolumeSlider.value;
            prevUiVolume = uiVolumeSlider.value;
        }

        /// <summary>
        /// Hide runs Cancel after Apply; by then Apply has updated every prev field, so the restore
        /// leaves the applied values in place.
        /// </summary>
        public void ApplyAndClose()
        {
            Apply();
            Hide();
        }
        
        /// <summary>
        /// Dropdown-backed settings are applied first, each only when its source list is non-empty
        /// and the selected index is inside it. Then every widget value is copied into its prev
        /// field and saved.
        /// </summary>
        public void Apply()
        {
            // The index is used as a position in the languages array, matching the order the
            // options were added in InitDropdowns.
            if(languages != null && languages.Length > 0 && languagesDropdown.value < languages.Length)
                ChangeLanguage((LocaLanguage)languages.GetValue(languagesDropdown.value));
            
            if(resolutions != null && resolutions.Length > 0 && resolutionsDropdown.value < resolutions.Length)
                ChangeResolution(resolutions[resolutionsDropdown.value]);
            
            if(graphicQualitySettings != null && graphicQualitySettings.qualities.Count > 0 && qualityDropdown.value < graphicQualitySettings.qualities.Count)
                SetQuality(graphicQualitySettings.qualities[qualityDropdown.value]);
            
            if(windowModes != null && windowModes.Count > 0 && windowDropdown.value < windowModes.Count)
                SetWindowMode(windowModes[windowDropdown.value]);

            // The antialiasing and entity dropdowns are passed as raw indices; their own methods
            // do the bounds and change checks.
            SetAntialiasingMode(antialiasingDropdown.value);
            SetEntityQualityLevel(entitiesDropdown.value);
            
            
            // Each setting below is copied into its prev field first and then saved, so a later
            // Cancel restores the applied value and not the one from when the tab opened.
            prevUiScaleValue = uiScaleSlider.value;
            CurrentSettings.SetUiScaleValue(prevUiScaleValue);
            
            prevEdgeScrollingToggled = edgeScrollingToggle.isOn;
            CurrentSettings.SetEdgeScrollingToggled(prevEdgeScrollingToggled);
            
            prevEdgeScrollingValue = edgeScrollingSlider.value;
            CurrentSettings.SetEdgeScrollingValue(prevEdgeScrollingValue);
            prevMapGrabValue = mapGrabSlider.value;
            CurrentSettings.SetMapGrabValue(prevMapGrabValue);
            
            prevCameraMoveValue = cameraMoveSlider.value;
            CurrentSettings.SetCameraMoveValue(prevCameraMoveValue);
            prevCameraZoomValue = cameraZoomSlider.value;
            CurrentSettings.SetCameraZoomValue(prevCameraZoomValue);
            prevCameraRotateValue = cameraRotateSlider.value;
            CurrentSettings.SetCameraRotateValue(prevCameraRotateValue);
            prevCameraInvertX = cameraInvertXToggle.isOn;
            CurrentSettings.SetCameraInvertX(prevCameraInvertX);
            prevCameraInvertY = cameraInvertYToggle.isOn;
            CurrentSettings.SetCameraInvertY(prevCameraInvertY);
            
            prevCursorLocked = lockCursorToggle.isOn;
            CurrentSettings.SetCursorLocked(prevCursorLocked);
            
            prevAutosaveEnabled = enableAutosaveToggle.isOn;
            CurrentSettings.SetAutosaveEnabled(prevAutosaveEnabled);
            // Runs after the other gameplay values are saved and before prevShowTutorials would
            // otherwise go stale, since ApplyHints compares the toggle with that field.
            ApplyHints();
            
            
            prevTargetFpsToggled = targetFpsToggle.isOn;
            CurrentSettings.SetTargetFpsToggled(prevTargetFpsToggled);
            // If the text does not parse, the previous FPS value is saved again instead of
            // failing.
            if (int.TryParse(targetFpsInput.text, out int targetFps))
                prevTargetFps = targetFps;
            CurrentSettings.SetTargetFpsValue(prevTargetFps);
            prevBackgroundFpsToggled = backgroundFpsToggle.isOn;
            CurrentSettings.SetBackgroundFpsToggled(prevBackgroundFpsToggled);
            if (int.TryParse(backgroundFpsInput.text, out int backgroundFps))
                prevBackgroundFps = backgroundFps;
            CurrentSettings.SetBackgroundFpsValue(prevBackgroundFps);
            prevVSyncToggled = vSyncToggle.isOn;
            CurrentSettings.SetVSyncToggled(prevVSyncToggled);
            prevCloudsToggled = cloudsToggle.isOn;
            CurrentSettings.SetCloudsToggled(prevCloudsToggled);
            prevCloudShadowsToggled = cloudShadowsToggle.isOn;
            CurrentSettings.SetCloudShadowsToggled(prevCloudShadowsToggled);
            prevSeasonalEventShadersToggled = seasonalEventShadersToggle.isOn;
            CurrentSettings.SetSeasonalEventShadersToggled(prevSeasonalEventShadersToggled);
            
            // Storing the volumes through SetVolume makes the values previewed by OnVolumeChanged
            // permanent.
            prevMasterVolume = masterVolumeSlider.value;
            prevMusicVolume = musicVolumeSlider.value;
            prevSfxVolume = sfxVolumeSlider.value;
            prevUiVolume = uiVolumeSlider.value;
            SetVolume(CurrentSettings.playerPrefString_masterVolume, masterVolumeSlider.value);
            SetVolume(CurrentSettings.playerPrefString_musicVolume, musicVolumeSlider.value);
            SetVolume(CurrentSettings.playerPrefString_sfxVolume, sfxVolumeSlider.value);
            SetVolume(CurrentSettings.playerPrefString_uiVolume, uiVolumeSlider.value);
        }

        /// <summary>
        /// Turns the tutorial toggle and the ResetTutorial request into GlobalHintManager calls,
        /// then records the toggle as the new prev state.
        /// </summary>
        private void ApplyHints()
        {
            // Hints are cleared and the tutorial type switched only when the toggle actually
            // changed since the last copy.
            if (prevShowTutorials != showTutorialsToggle.isOn)
            {
                GlobalHintManager.Clear();
                GlobalHintManager.SetHintTypeState(HintType.Tutorial, showTutorialsToggle.isOn);
            }

            // Hints are reset when tutorials go from off to on, or when ResetTutorial was
            // requested. For example, with prev false and the toggle on, the code clears hints,
            // enables tutorials, then resets. With prev true, the toggle on and hasResetTutorial
            // true, it only resets.
            if ((!prevShowTutorials && showTutorialsToggle.isOn) || hasResetTutorial)
            {
                GlobalHintManager.ResetHints();
            }

            // hasResetTutorial is not cleared here, so another Apply before SaveValues or Cancel
            // runs resets the hints again.
            prevShowTutorials = showTutorialsToggle.isOn;
        }

        /// <summary>
        /// Writes the copied values back into the widgets. Sliders whose copy is -1 are skipped,
        /// and some restores also save again through CurrentSettings.
        /// </summary>
        public void Cancel()
        {
            //controls
            edgeScrollingToggle.isOn = prevEdgeScrollingToggled;
            lockCursorToggle.isOn = prevCursorLocked;
            
            enableAutosaveToggle.isOn = prevAutosaveEnabled;
            hasResetTutorial = false;
            // Restores the toggle only; since ApplyHints is not called, GlobalHintManager is not
            // touched.
            showTutorialsToggle.isOn = prevShowTutorials;

            cameraInvertXToggle.isOn = prevCameraInvertX;
            cameraInvertYToggle.isOn = prevCameraInvertY;
            
            
            //graphic
            targetFpsToggle.isOn = prevTargetFpsToggled;
            targetFpsInput.text = prevTargetFps.ToString();
            backgroundFpsToggle.isOn = prevBackgroundFpsToggled;
            backgroundFpsInput.text = prevBackgroundFps.ToString();
            vSyncToggle.isOn = prevVSyncToggled;
            cloudsToggle.isOn = prevCloudsToggled;
            cloudShadowsToggle.isOn = prevCloudShadowsToggled;
            seasonalEventShadersToggle.isOn = prevSeasonalEventShadersToggled;
            
            
            // The UI scale copy is never set to -1 below, so it is restored and saved again on
            // every Cancel.
            if (prevUiScaleValue != -1)
            {
                // UI scale, edge scrolling speed and map grab are also saved again, not just shown
                // in the slider.
                CurrentSettings.SetUiScaleValue(prevUiScaleValue);
                uiScaleSlider.value = prevUiScaleValue;
            }

            if (prevEdgeScrollingValue != -1)
            {
                CurrentSettings.SetEdgeScrollingValue(prevEdgeScrollingValue);
                edgeScrollingSlider.value = prevEdgeScrollingValue;
            }

            if (prevMapGrabValue != -1)
            {
                CurrentSettings.SetMapGrabValue(prevMapGrabValue);
                mapGrabSlider.value = prevMapGrabValue;
            }
            
            
            // The camera sliders are only reset in the UI; nothing is saved for them here.
            if (prevCameraMoveValue != -1)
            {
                cameraMoveSlider.value = prevCameraMoveValue;
            }
            
            if (prevCameraZoomValue != -1)
            {
                cameraZoomSlider.value = prevCameraZoomValue;
            }
            
            if (prevCameraRotateValue != -1)
            {
                cameraRotateSlider.value = prevCameraRotateValue;
            }
            
            
            
            // SetVolume reverses any change heard through OnVolumeChanged and saves the restored
            // value. For example, with a stored 0.8 and the slider dragged to 0.3, this applies
            // and stores 0.8 again.
            if (prevMasterVolume != -1)
            {
                SetVolume(CurrentSettings.playerPrefString_masterVolume, prevMasterVolume);
                masterVolumeSlider.value = prevMasterVolume;
            }

            if (prevMusicVolume != -1)
            {
                SetVolume(CurrentSettings.playerPrefString_musicVolume, prevMusicVolume);
                musicVolumeSlider.value = prevMusicVolume;
            }

            if (prevSfxVolume != -1)
            {
                SetVolume(CurrentSettings.playerPrefString_sfxVolume, prevSfxVolume);
                sfxVolumeSlider.value = prevSfxVolume;
            }

            if (prevUiVolume != -1)
            {
                SetVolume(CurrentSettings.playerPrefString_uiVolume, prevUiVolume);
                uiVolumeSlider.value = prevUiVolume;
            }

            // These dropdowns are set from storage, with the enum's numeric value used as the
            // dropdown index.
            languagesDropdown.value = (int)CurrentSettings.ReadCurrentLanguage();
            antialiasingDropdown.value = CurrentSettings.ReadCurrentAntialiasingMode();
            entitiesDropdown.value = CurrentSettings.ReadCurrentEntityQualityLevel();
            
            
            // Marks the slider copies as empty. A second Cancel, such as the one CancelAndClose
            // triggers through Hide, then skips these sliders and their saving.
            prevEdgeScrollingValue = prevMapGrabValue = 
                prevCameraMoveValue = prevCameraZoomValue = prevCameraRotateValue =
                    prevMasterVolume = prevMusicVolume = prevSfxVolume = prevUiVolume = -1;
        }

        /// <summary>
        /// Hide calls ActivateContent(false), which runs Cancel again; the second pass finds the
        /// slider copies at -1 and only restores the toggles and dropdowns.
        /// </summary>
        public void CancelAndClose()
        {
            Cancel();
            Hide();
        }

        /// <summary>
        /// Every close path goes through ActivateContent(false), so Cancel always runs when the tab
        /// hides.
        /// </summary>
        public void Hide()
        {
            ActivateContent(false);
        }

        /// <summary>
        /// Takes effect only when Apply calls ApplyHints; Cancel or closing without Apply clears
        /// the request and sets the toggle back.
        /// </summary>
        public void ResetTutorial()
        {
            showTutorialsToggle.isOn = true;
            hasResetTutorial = true;
        }
    }
}

//----------------------------------------------------------------------------------------------------------------------
