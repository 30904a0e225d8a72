/*
 * Builds and runs the challenge editor's settings UI. Initialize applies the current settings.
 * Only when configs are loaded does it build the input rows, initialize ChallengeMapEditor and
 * wire the generate, load and save panels to its own handlers. Each row is a NumInputButton for a
 * building, an extra card or a ranking, and every edit goes straight to ChallengeMapEditor. After
 * generating or loading, the rows are rebuilt once the editor reports it is done: empty after
 * generating, filled from the loaded data after loading. The layout is rebuilt at the end of the
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Map.Editor;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Loca;
using TerraScape.Configs;
using TerraScape.UI;
using TerraScape.Saving;
using TerraScape.Gameplay;
using TerraScape.Map;
using System;
using System.Linq;

namespace TerraScape.Challenges.Editor
{
    public class ChallengeMapEditorUi : MonoBehaviour
    {
        [SerializeField] ChallengeMapEditor challengeMapEditor;
        [SerializeField] HexMapEditor hexMapEditor;

        [Header("UI")]
        [SerializeField] TMPLocalization challengeName;
        [SerializeField] RectTransform buildingsContainer, extrasContainer, objectivesContainer;
        [SerializeField] NumInputButton numInputButtonPrefab;
        [SerializeField] string newDialogHeadingLoca = "ui_new", newDialogTextLoca = "ui_save_before";
        [SerializeField] GenerateChallengePanel generateChallengePanel;
        [SerializeField] LoadChallengePanel loadChallengePanel;
        [SerializeField] SaveChallengePanel saveChallengePanel;
        [SerializeField] DialogPanel dialogPanel;

        /// <summary>
        /// Every row that CreateUi instantiates is recorded here, so the next CreateUi call can
        /// destroy it.
        /// </summary>
        [SerializeField] List<NumInputButton> inputButtons = new();

		/// <summary>
		/// Holds the challenge name without its directory or suffix, for the last challenge loaded
		/// or saved. It is null before any load and after generating. SaveChallenge compares
		/// against it to detect saving under a new name.
		/// </summary>
		private string currentChallengeFileName;

		[Header("Layout")]
        [SerializeField, Tooltip("Will be rebuild in this exact order!")]
        List<RectTransform> forcedRebuildTransforms = new();

		#region Initialize

		public void Initialize()
		{
            // The grid is found by the GameObject name "Hex Grid". If the lookup or initialization
            // throws, the exception is caught and nothing more happens.
            try
            {
                HexGrid hexGrid = GameObject.Find("Hex Grid").GetComponent<HexGrid>();
                Initialize(hexGrid);
            }
            catch (Exception)
            {
            }
        }
        public void Initialize(HexGrid hexGrid)
		{
            hexMapEditor = hexGrid.hexMapEditor;
            Settings.CurrentSettings.ApplyAllCurrentSettings(null);

            // Without loaded configs, no rows are built and no panels are wired, because the row
            // builders read buildings and extras from the configs.
            if (Configs.Configurations._configs != null)
			{
                CreateUi();
                challengeMapEditor.Initialize(hexGrid);

                // Generate and load share the unsaved-changes check on open. Save gets no open
                // callback.
                generateChallengePanel.Initialize(dialogPanel, GenerateNexChallenge, OnOpenGenerateOrLoad);
                loadChallengePanel.Initialize(dialogPanel, LoadChallenge, OnOpenGenerateOrLoad);
                saveChallengePanel.Initialize(dialogPanel, SaveChallenge);

                // The rebuild waits until the end of the frame so the layout includes the rows
                // just instantiated.
                StartCoroutine(RebuildLayoutAtEndOfFrame());
            }
		}

		private void GenerateNexChallenge(ChallengeData data, Action OnGenerated)
		{
            // Clearing the current name means the first save after generating is not flagged as a
            // new file.
            challengeName.SetLoca("new...");
            saveChallengePanel.SetNameInputField("");
            currentChallengeFileName = null;
            // CreateUi runs without data here, so every row starts at 0.
            challengeMapEditor.GenerateNewChallenge(data, () =>
            {
                OnGenerated?.Invoke();
                CreateUi();
            });
		}
		private void LoadChallenge(string fileName, Action<bool> onLoaded = null)
        {
            // This strips the suffix wherever it appears in the file name. With a suffix such as
            // ".challenge", "maps/Island.challenge" becomes "Island".
            var value = FileAccess.PathToFilename(fileName).Replace(ChallengeData.saveAppendix, "");
            challengeName.SetLoca(value);
            saveChallengePanel.SetNameInputField(value);
            currentChallengeFileName = value;
            // Once loading finishes, the caller is told whether it succeeded, and then the rows
            // are rebuilt from the loaded data.
            challengeMapEditor.LoadChallenge(fileName, (bool success, ChallengeData data) => 
            {
                onLoaded.Invoke(success);
                CreateUi(data);
            });
        }
        private void SaveChallenge(string fileName, Action<bool> onSaved = null)
        {
            var value = FileAccess.PathToFilename(fileName).Replace(ChallengeData.saveAppendix, "");
            challengeName.SetLoca(value);
            saveChallengePanel.SetNameInputField(value);

            // This is true only when a name was already current and differs from the new one. With
            // current "Island", saving as "Island2" gives true, saving as "Island" gives false,
            // and no current name gives false.
            bool isNewFile = false;
            if (currentChallengeFileName != null)
			{
                isNewFile = !currentChallengeFileName.Equals(value);
            }
            // The name is updated before the save call, so it changes whatever the save's outcome.
            currentChallengeFileName = value;
            challengeMapEditor.SaveChallenge(fileName, onSaved, isNewFile);
        }

		private void OnOpenGenerateOrLoad()
		{
			// The dialog appears only when there are unsaved changes. Choosing the positive option
			// opens the save panel; any other choice does nothing further.
			if (challengeMapEditor.HasChanges)
			{
                dialogPanel.ShowDialog(DialogType.YesNo, newDialogHeadingLoca, newDialogTextLoca, (option, inputValue) => 
                { 
                    if(option == DialogOption.Positive)
					{
                        saveChallengePanel.ActivateContent(true);
                    } 
                });
            }
		}

		#endregion Initialize

		public void CreateUi(ChallengeData challengeData = null)
        {
            // Old rows are destroyed first, so repeated calls replace the rows instead of adding
            // duplicates.
            foreach (NumInputButton button in inputButtons)
            {
                Destroy(button.gameObject);
            }
            inputButtons.Clear();

            // Each group goes into its own container. The order of these calls is the order of the
            // rows in inputButtons.
            CreateBuildingsUi(challengeData);
            CreateExtrasUi(challengeData);

            CreateChallengesUi(challengeData);
        }

        public void CreateBuildingsUi(ChallengeData challengeData = null)
        {
            // Buildings of type None get no row. Each count comes from the first stack with a
            // matching type, or is 0 when there is no data or no match.
            Building[] buildingList = Configs.Configurations._configs.buildings.GetAllBuildings();
            for (int i = 0; i < buildingList.Length; i++)
            {
                Building building = buildingList[i];

                if (building.BuildingType == BuildingType.None)
                    continue;

                // Create Slot
                int count = 0;
                if(challengeData != null)
                {
                    BuildingStack slot = challengeData.buildings.FirstOrDefault(x => x.buildingType == building.BuildingType);
                    if(slot != null)
					{
                        count = slot.count;
					}
                }
                NumInputButton newSlot = Instantiate(numInputButtonPrefab, buildingsContainer) as NumInputButton;
                newSlot.SetBuilding(building, count.ToString(), OnBuildingCountChanged);
                inputButtons.Add(newSlot);
            }
        }
        public void CreateExtrasUi(ChallengeData challengeData = null)
		{
            // Extras of type None are skipped. The count is taken from the first matching
            // CardStack, with 0 as the default.
            foreach (ExtraCard extra in Configs.Configurations._configs.extraCards.GetAllSelectableExtras())
            {
                if (extra.CardType == ExtraCardType.None)
                    continue;

                if (extra == null)
                    continue;

                // Create Slot
                int count = 0;
                if (challengeData != null)
                {
                    CardStack slot = challengeData.extras.FirstOrDefault(x => x.cardType == extra.CardType);
                    if (slot != null)
                    {
                        count = slot.count;
                    }
                }
                NumInputButton newSlot = Instantiate(numInputButtonPrefab, extrasContainer) as NumInputButton;
                newSlot.SetExtra(extra, count.ToString(), OnExtraCountChanged);
                inputButtons.Add(newSlot);
            }
        }
		public void CreateChallengesUi(ChallengeData challengeData = null)
		{
            // This adds one row per MapRanking value except None, in the ascending order
            // Enum.GetValues returns.
            foreach (MapRanking ranking in Enum.GetValues(typeof(MapRanking)))
			{
                if (ranking == MapRanking.None)
                    continue;

                // Create Slot
                int value = 0;
                if (challengeData != null)
                {
                    value = challengeData.GetChallengeRankingValue(ranking);
                }
                NumInputButton newSlot = Instantiate(numInputButtonPrefab, objectivesContainer) as NumInputButton;
                newSlot.SetMapRanking(ranking, value.ToString(), OnMapPointsChanged);
                inputButtons.Add(newSlot);
            }
        }

		#region Callbacks
		/// <summary>
		/// The row callbacks pass the changed value to the editor with no checks in this class.
		/// </summary>
		public void OnBuildingCountChanged(BuildingType building, int count)
        {
            challengeMapEditor.SetBuilding(building, count);
        }
        public void OnExtraCountChanged(ExtraCardType extra, int count)
        {
            challengeMapEditor.SetExtra(extra, count);
        }

		public void OnMapPointsChanged(MapRanking ranking, int points)
		{
            challengeMapEditor.SetMapPoints(ranking, points);
		}
		public void OnObjectiveAdded()
        {
        }
        public void OnObjectiveChanged()
        {

        }

		#endregion Callbacks


		#region Layout

		/// <summary>
		/// Waiting for WaitForEndOfFrame lets the newly created UI elements exist before the forced
		/// rebuild.
		/// </summary>
		IEnumerator RebuildLayoutAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            RebuildLayout();
        }
        public void RebuildLayout()
        {
            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }

		#endregion LayoutRebuild
	}
}
