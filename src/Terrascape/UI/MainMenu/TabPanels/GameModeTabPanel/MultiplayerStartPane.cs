/*
 * Drives the multiplayer setup pane of the main menu. It copies game data into its widgets and
 * reports user edits back through the callbacks passed to Intitialize. Start hooks language
 * changes to rebuild both dropdowns, hooks lobby-name edits to the host button check and hooks the
 * VS/Coop toggles. OnDestroy removes these hooks. Every UpdateGameData overload ends in the
 * Map-based versions, which set currentMapConfig. The goal dropdown listener and
 * UpdateCustomGoalDropdownValues read that field, so a map must be set before the goal dropdown
 * changes or the language switches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using System.Collections.Generic;

using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Settings;
using TerraScape.Loca;
using TerraScape.Utilities;
using Terrascape.Steamworks;

namespace TerraScape.UI
{
	using Map = TerraScape.Configs.Map;
	/// <summary>
    /// Controlls UI display behaviours on main menu for multiplayer
    /// </summary>
	public class MultiplayerStartPane : MonoBehaviour
	{
		[SerializeField] private TMPLocalization mapLoca;
		[SerializeField] private TMPLocalization mapDescription;
		[SerializeField] private Image mapIcon;

		[SerializeField] private Toggle publicLobbyToggle;
		[SerializeField] public InputFieldExtended customGoalInput;
		[SerializeField] public GameObject customGoalDropdownContainer;
		[SerializeField] public TMP_Dropdown customGoalDropdown;
		[SerializeField] public TMP_Dropdown mpGameSpeedDropdown;
		[SerializeField] public Toggle mpLegendariesEnabledToggle;
		[SerializeField] public InputFieldExtended customSeedInput;
		[SerializeField] public Image mapPreviewImage;
		[SerializeField] public InputFieldExtended customLobbyNameInput;
		[SerializeField] public Toggle mpModeVSToggle;
		[SerializeField] public Toggle mpModeCoopToggle;
		[SerializeField] public GameObject mpModeVSObject;
		[SerializeField] public GameObject mpModeCoopObject;

		[SerializeField] private Button hostOnlineButton;
		[SerializeField] private List<RectTransform> forceRedrawRects = new ();

		[SerializeField] private bool defaultPublicLobby = true;
		[SerializeField] private GameMode defaultGameMode = GameMode.MultiplayerVS;

		/// <summary>
		/// Map whose target scores fill the goal dropdown and back the goal lookup in its listener;
		/// set only by the UpdateGameData overloads.
		/// </summary>
		private Map currentMapConfig;
		/// <summary>
		/// Selected dropdown indices kept apart from the widgets, so a rebuild after a language
		/// change can restore the selection.
		/// </summary>
		private int currentCustomGoalDropdownValue;
		private int currentGameSpeedDropdownValue;
		private GameMode currentGameMode = GameMode.MultiplayerVS;
		public string CustomLobbyName => customLobbyNameInput.text;
		public bool IsPublicLobby => publicLobbyToggle.isOn;
		public GameMode MultiplayerGameMode => currentGameMode;
		/// <summary>
		/// Stored by Intitialize and raised from ChangeMultiplayerMode whenever a mode toggle turns
		/// on.
		/// </summary>
		private Action<GameMode> onGameModeChanged;

		private void Start()
		{
			// Dropdown labels come from LocaDB in the current language, so both lists are rebuilt
			// on every language change.
			Settings.CurrentSettings.languageChangeEvent += UpdateCustomGoalDropdownValues;
			Settings.CurrentSettings.languageChangeEvent += UpdateGameSpeedDropdownValues;

			customLobbyNameInput.onValueChanged.AddListener(ValidateStartButtonActive);
			// Each toggle reports both turning on and turning off; ChangeMultiplayerMode acts only
			// on the one turning on, so a switch applies the new mode once.
			mpModeVSToggle.onValueChanged.AddListener((toggled) => ChangeMultiplayerMode(toggled, GameMode.MultiplayerVS));
			mpModeCoopToggle.onValueChanged.AddListener((toggled) => ChangeMultiplayerMode(toggled, GameMode.MultiplayerCoop));
			// The lobby-name listener is registered before this assignment, so the default name
			// goes through the host button check as well.
			customLobbyNameInput.text = SteamLobby.defaultLobbyName;
		}

		private void OnDestroy()
		{
			Settings.CurrentSettings.languageChangeEvent -= UpdateCustomGoalDropdownValues;
			Settings.CurrentSettings.languageChangeEvent -= UpdateGameSpeedDropdownValues;
			customLobbyNameInput.onValueChanged.RemoveListener(ValidateStartButtonActive);
			mpModeVSToggle.onValueChanged.RemoveAllListeners();
			mpModeCoopToggle.onValueChanged.RemoveAllListeners();
		}

		/// <summary>
		/// Restores lobby visibility, seed, mode and lobby name to the serialized defaults; the
		/// mode toggle that turns on goes through ChangeMultiplayerMode like a user click.
		/// </summary>
		public void Reset()
		{
			publicLobbyToggle.isOn = defaultPublicLobby;
			customSeedInput.text = "";
			currentGameMode = defaultGameMode;
			mpModeVSToggle.isOn = defaultGameMode == GameMode.MultiplayerVS;
			mpModeCoopToggle.isOn = defaultGameMode == GameMode.MultiplayerCoop;
			customLobbyNameInput.text = SteamLobby.defaultLobbyName;
		}
		
		/// <summary>
		/// Registers listeners with AddListener, so each call adds another set; the callbacks then
		/// fire once per registration.
		/// </summary>
		public void Intitialize(Action<InputFieldExtended, Image> onSaveSeed, Action<int> onSaveGoal, Action<int, MultiplayerTargetScoreType> onSaveTargetScoreTypeAndGoal, Action<float, MultiplayerGameSpeedType> onSaveGameSpeed, Action<Map, Image> onMapPresetSelected, Action<GameMode> onGameModeChanged, Action<bool> onLegendariesEnabledChanged)
		{
			customSeedInput.onValueChanged.AddListener((text) =>
			{
				onSaveSeed?.Invoke(customSeedInput, mapPreviewImage);
			});

			customGoalInput.onEndEdit.AddListener((text) =>
			{
				// A failed parse leaves 0; a negative number is clamped to 0 and written back. For
				// example, "-5" becomes 0 and the field shows "0", while "abc" sends 0 and leaves
				// the text as it is.
				int goalValue = 0;
				int.TryParse(text, out goalValue);
				if (goalValue < 0)
				{
					goalValue = 0;
					customGoalInput.text = goalValue.ToString();
				}
				onSaveGoal?.Invoke(goalValue);
			});

			customGoalDropdown.onValueChanged.AddListener((dropdownValue) =>
			{
				// The dropdown index is cast to MultiplayerTargetScoreType, so the option order
				// must match the enum order that UpdateCustomGoalDropdownValues builds.
				int goalValue = currentMapConfig.GetMultiplayerTargetScoreByType((MultiplayerTargetScoreType)dropdownValue);
				onSaveTargetScoreTypeAndGoal?.Invoke(goalValue, (MultiplayerTargetScoreType)dropdownValue);
				currentCustomGoalDropdownValue = dropdownValue;
			});

			mpGameSpeedDropdown.onValueChanged.AddListener((dropdownValue) =>
			{
				 // The index maps to MultiplayerGameSpeedType, and GameSettings turns that into a
				 // points multiplier.
				 float pointsMultiplier = GameSettings.gameSettings.GetMultiplayerGameSpeedByType((MultiplayerGameSpeedType)dropdownValue);
				onSaveGameSpeed?.Invoke(pointsMultiplier, (MultiplayerGameSpeedType)dropdownValue);
				currentGameSpeedDropdownValue = dropdownValue;
			});

			mpLegendariesEnabledToggle.onValueChanged.AddListener((toggled) =>
			{
				onLegendariesEnabledChanged?.Invoke(toggled);
			});

			this.onGameModeChanged = onGameModeChanged;
		}

		public void UpdateGameData (GameData gameData)
		{
			// Resolves the map from size and shape. It then looks up the score type and speed type
			// in reverse from the stored goal and multiplier, so the dropdowns show the saved
			// choice.
			Map mapConfig = Configurations._configs.mapInfos.GetMapBySizeAndShape(gameData.mapData.mapSize,  gameData.mapData.mapShape);
			MultiplayerTargetScoreType targetScoreType = mapConfig.GetTargetScoreTypeByScore(gameData.customMPMapGoal);
			MultiplayerGameSpeedType gameSpeedType = GameSettings.gameSettings.GetGameSpeedScore(gameData.gameSpeedPointsMultiplier);
			UpdateGameData(mapConfig, gameData.mapData.seed, gameData.customMPMapGoal, targetScoreType, gameSpeedType, gameData.gameMode, gameData.legendariesEnabled);
		}

		public void UpdateGameData(MapSize mapSize, MapShape mapShape, LandscapeType landshape, string seed ,int customMultiplayerMapGoal, MultiplayerTargetScoreType targetScoreType, MultiplayerGameSpeedType gameSpeedType, GameMode mpMode, bool legendariesEnabled)
		{
			Map mapConfig = Configurations._configs.mapInfos.GetMapBySizeAndShape(mapSize, mapShape);
			UpdateGameData(mapConfig, seed, customMultiplayerMapGoal, targetScoreType, gameSpeedType, mpMode, legendariesEnabled);
		}

		public void UpdateGameData(Map mapConfig, string seed, int customMultiplayerMapGoal, MultiplayerTargetScoreType targetScoreType, MultiplayerGameSpeedType gameSpeedType, GameMode mpMode, bool legendariesEnabled)
		{
			// Full refresh: map texts, seed, goal, legendaries, mode toggles, mode objects, goal
			// dropdown and speed dropdown, then a layout rebuild.
			currentMapConfig = mapConfig;
			mapLoca.SetLoca(mapConfig.Loca);
			mapDescription.SetLoca(mapConfig.DescriptionLoca);
			mapIcon.sprite = mapConfig.MapIcon;
			customSeedInput.text = seed;
			customGoalInput.text = customMultiplayerMapGoal.ToString();
			mpLegendariesEnabledToggle.isOn = legendariesEnabled;
			mpModeVSToggle.isOn = mpMode == GameMode.MultiplayerVS;
			mpModeCoopToggle.isOn = mpMode == GameMode.MultiplayerCoop;
			if (mpModeVSObject != null)
			{
				mpModeVSObject.SetActive(mpMode == GameMode.MultiplayerVS);
			}
			if (mpModeCoopObject != null)
			{
				mpModeCoopObject.SetActive(mpMode == GameMode.MultiplayerCoop);
			}

			// Stored before the rebuild because UpdateCustomGoalDropdownValues selects the stored
			// index once the options are rebuilt.
			currentCustomGoalDropdownValue = (int)targetScoreType;
			UpdateCustomGoalDropdownValues();

			// The target score dropdown is shown only in VS mode.
			customGoalDropdownContainer.SetActive(mpMode == GameMode.MultiplayerVS);

			currentGameSpeedDropdownValue = (int)gameSpeedType;
			UpdateGameSpeedDropdownValues();
			// Active children have changed, so the listed rects are rebuilt at once to prevent
			// stale sizes.
			Helper.ForceRebuildLayouts(forceRedrawRects);
		}

		/// <summary>
		/// Used when only the map changes. It resets the goal to the first option and keeps the
		/// current speed index.
		/// </summary>
		public void UpdateGameData(Map mapConfig)
		{
			currentMapConfig = mapConfig;
			mapLoca.SetLoca(mapConfig.Loca);
			mapDescription.SetLoca(mapConfig.DescriptionLoca);
			mapIcon.sprite = mapConfig.MapIcon;
			currentCustomGoalDropdownValue = 0;
			UpdateCustomGoalDropdownValues();
			// Raised by hand because the index may already be 0, and then no change event fires;
			// this reports the new map's goal for index 0.
			customGoalDropdown.onValueChanged.Invoke(currentCustomGoalDropdownValue);
			UpdateGameSpeedDropdownValues();
		}

		private void UpdateCustomGoalDropdownValues()
		{
			customGoalDropdown.ClearOptions();
			// One option per target score type of the current map.
			for (int i = 0; i <	currentMapConfig.MultiplayerTargetScoreTypes.Length; i++)
			{
				int goalValue = currentMapConfig.GetMultiplayerTargetScoreByType((MultiplayerTargetScoreType)i);
				string customGoalText = LocaDB.Get(((MultiplayerTargetScoreType)i).ToLocaId(), CurrentSettings.currentLanguage);
				// A positive score is shown as a number, and anything else gets the localized type
				// name. For example, a score of 500 shows "500", and a score of 0 shows the label.
				if (goalValue > 0)
				{
					customGoalText = goalValue.ToString();
				}		
				customGoalDropdown.options.Add(new TMP_Dropdown.OptionData() { text = customGoalText});
			}
			// TMP_Dropdown raises onValueChanged when the assigned index differs from the shown
			// one, which sends the goal through the listener again.
			customGoalDropdown.value = currentCustomGoalDropdownValue;
			customGoalDropdown.RefreshShownValue();
		}

		private void UpdateGameSpeedDropdownValues()
		{
			mpGameSpeedDropdown.ClearOptions();
			// One option per speed type listed in GameSettings; the list index is also the enum
			// value.
			for (int i = 0; i < GameSettings.gameSettings.MultiplayerGameSpeedTypes.Length; i++)
			{
				string customGoalText = LocaDB.Get(((MultiplayerGameSpeedType)i).ToLocaId(), CurrentSettings.currentLanguage);
				mpGameSpeedDropdown.options.Add(new TMP_Dropdown.OptionData() { text = customGoalText});
			}
			mpGameSpeedDropdown.value = currentGameSpeedDropdownValue;
			mpGameSpeedDropdown.RefreshShownValue();
		}

		private void ChangeMultiplayerMode(bool active, GameMode gameMode)
		{
			if (active)
			{
				currentGameMode = gameMode;
				onGameModeChanged?.Invoke(gameMode);
				customGoalDropdownContainer.SetActive(gameMode == GameMode.MultiplayerVS);
				Helper.ForceRebuildLayouts(forceRedrawRects);
			}
		}

		private void ValidateStartButtonActive(string input)
		{
			// Hosting needs the Steam lobby enabled, Steam initialized and a Steam project, plus a
			// non-empty lobby name.
			bool Active = !SteamLobby.DisableSteamLobby && SteamManager.Initialized && SteamManager.IsSteamProject;
			hostOnlineButton.interactable = Active && !string.IsNullOrEmpty(input);
		}

		private void OnCustomLobbyNameEdited(string input)
		{
			SteamLobby.SetCustomLobbyName(input);
		}
	}

}
