/*
 * Shows one save game as a UI row. The public Initialize stores the save path and the
 * select/delete callbacks and toggles the buttons and autosave marker. It then calls SetInfo,
 * which sets placeholder text and, if the object is active, starts the SetGameInfo coroutine. That
 * coroutine waits a frame, asks SaveLoadManager for the save's basic infos, and fills in the name,
 * localized date, map tint and icon, and a description that depends on the game mode. OnSelect and
 * OnDelete pass the stored path to whatever handlers were registered.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Settings;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;


namespace TerraScape.Save
{
    public class SaveSlot : MonoBehaviour
    {
        [SerializeField] private Image background;
        [SerializeField] private bool tintBackground = true;
        [SerializeField] private Image icon;
        [SerializeField] private TMPro.TextMeshProUGUI nameText;
        [SerializeField] private TMPLocalization descriptionTextLoca;
        [SerializeField] private TMPro.TextMeshProUGUI dateText;

        [SerializeField] private TMPLocalization buttonTextLoca;
        [SerializeField] private GameObject additionalIcon;
        [SerializeField] private GameObject InfoIfInvalid;

        [SerializeField] private Button selectButton;
        [SerializeField] private Button deleteButton;
        /// <summary>
        /// This code only ever deactivates the medals, and only for games that are not sandbox or
        /// multiplayer.
        /// </summary>
        [SerializeField, Tooltip("MUST be in correct order")] private GameObject[] medals;
        [SerializeField] protected GameObject tierContainer;
        [SerializeField] protected GameObject sandboxContainer;
        [SerializeField] protected GameObject multiplayerContainer;
        [SerializeField, FormerlySerializedAs("tier")] private Image tierImage;
        [SerializeField] private Image tierBackground;
        [SerializeField] private bool useLongTimeFormat;

        /// <summary>
        /// Passed unchanged to both callbacks; stays empty until Initialize runs.
        /// </summary>
        private string path = "";
        /// <summary>
        /// Handlers are added with +=, so calling Initialize again on the same slot adds to the
        /// existing handlers instead of replacing them.
        /// </summary>
        private System.Action<string> onSelect;
        private System.Action<string> onDelete;
        public Button SelectButton { get { return selectButton; } }
        public Button DeleteButton { get { return deleteButton; } }

        private void OnDestroy()
        {
            // Drops the handler references when the slot is destroyed, so the slot no longer keeps
            // their targets reachable.
            onSelect = null;
            onDelete = null;
        }

        /// <summary>
        /// Private setup runs before SetInfo, so buttons and labels are configured before any save
        /// data is read. With selectableOnlyWhenValid, the select button stays disabled until the
        /// version check finishes.
        /// </summary>
        public void Initialize(string path, string name, string buttonLoca, System.Action<string> onSelect, System.Action<string> onDelete, bool isAutoSave = false, bool selectableOnlyWhenValid = false)
        {
            Initialize(path, buttonLoca, onSelect, onDelete, isAutoSave);
            SetInfo(path, isAutoSave, selectableOnlyWhenValid);
        }

        /// <summary>
        /// Each button is shown only when its callback is non-null, so a slot given no delete
        /// handler has no delete button.
        /// </summary>
        private void Initialize(string path, string buttonLoca, System.Action<string> onSelect, System.Action<string> onDelete, bool isAutosave = false)
        {
            this.path = path;
            this.onSelect += onSelect;
            this.onDelete += onDelete;

            // Additional Components
            selectButton.gameObject.SetActive(onSelect != null);
            deleteButton.gameObject.SetActive(onDelete != null);
            additionalIcon.SetActive(isAutosave);

            buttonTextLoca.SetLoca(buttonLoca);
        }

        public void SetInfo(string path, bool isAutoSave = false, bool selectableOnlyWhenValid = false)
        {
            // An autosave shows the generic autosave name right away. SetGameInfo may later switch
            // it to the multiplayer variant.
            if (isAutoSave)
            {
                nameText.text = LocaDB.Get(SaveLoadManager.Instance.autosaveNameLoca, Settings.CurrentSettings.currentLanguage);
            }
            else
            {
                nameText.text = "";
            }
            dateText.text = "";
            descriptionTextLoca.SetLoca("");

            // Unity will not start a coroutine on an inactive object, so an inactive slot keeps
            // only the placeholder texts set above.
            if (this.isActiveAndEnabled)
            {
                StartCoroutine(SetGameInfo(path, isAutoSave, selectableOnlyWhenValid));
            }
        }

        public System.Collections.IEnumerator SetGameInfo(string path, bool isAutoSave = false, bool selectableOnlyWhenValid = false)
        {
            // The select button is disabled before the yield, so it cannot be clicked while the
            // save data is still loading.
            if (selectableOnlyWhenValid)
            {
                selectButton.interactable = false;
            }
            // Waits one frame before reading the save, so the cleared placeholder state is shown
            // first.
            yield return 0;
            // The callback gets a nullable result. With no value nothing else changes, and the
            // slot keeps its placeholders (and a disabled select button, if validity was
            // required).
            SaveLoadManager.Instance.GetBasicInfosFrom(path, (basicInfos) =>
            {
                if (basicInfos.HasValue)
                {
                    if (selectableOnlyWhenValid)
                    {
                        // Only a save whose version is valid can be selected; otherwise the
                        // invalid notice is shown.
                        selectButton.interactable = basicInfos.Value.isValidSaveGameVersion;
                        InfoIfInvalid.SetActive(!basicInfos.Value.isValidSaveGameVersion);
                    }

                    // Name
                    if (isAutoSave)
                    {
                        // Both multiplayer modes share the multiplayer autosave name; every other
                        // mode uses the plain one.
                        if (basicInfos.Value.gameMode == GameMode.MultiplayerVS || basicInfos.Value.gameMode == GameMode.MultiplayerCoop)
                        {
                            nameText.text = LocaDB.Get(SaveLoadManager.Instance.autosaveMPNameLoca, Settings.CurrentSettings.currentLanguage);
                        }
                        else
                        {
                            nameText.text = LocaDB.Get(SaveLoadManager.Instance.autosaveNameLoca, Settings.CurrentSettings.currentLanguage);
                        }
                    }
                    else
                    {
                        nameText.text = basicInfos.Value.name;
                    }

                    var currentLanguage = Settings.CurrentSettings.currentLanguage;
                    // The date format string comes from the localization DB for the current
                    // language. The long variant replaces the medium one when useLongTimeFormat is
                    // set.
                    string localizedTimestamp = LocaDB.Get(Timestamp.datetimeMediumLocaId, currentLanguage);

                    if (this.useLongTimeFormat)
                    {
                        localizedTimestamp = LocaDB.Get(Timestamp.datetimeLongLocaId, currentLanguage);
                    }

                    dateText.text = basicInfos.Value.timestamp.dateTime.ToString(localizedTimestamp);
                    // The map is looked up from the save's size and shape. If none matches, the
                    // background, icon, mode containers and description are all left unchanged.
                    Configs.Map mapInfo = Configurations._configs.mapInfos.GetMapBySizeAndShape(basicInfos.Value.mapSize, basicInfos.Value.mapShape);

                    // Map, Tier
                    if (mapInfo != null)
                    {
                        // This is the default description, "map - points", which the regular case
                        // uses. For example, a map label of Island with 1200 points gives "Island
                        // - 1200".
                        string descriptionText = $"{mapInfo.Loca} - {basicInfos.Value.currentPoints}";

                        // Background
                        if (tintBackground)
                        {
                            background.color = mapInfo.Color;
                        }

                        // Map Icon
                        icon.sprite = mapInfo.MapIcon;

                        //Sandbox
                        if (basicInfos.Value.gameMode == GameMode.Sandbox)
                        {
                            // Sandbox replaces the point count with the localized sandbox label.
                            descriptionText = $"{mapInfo.Loca} - {LocaDB.Get(SaveLoadManager.Instance.sanboxPrefixLoca, Settings.CurrentSettings.currentLanguage)}";

                            sandboxContainer.gameObject.SetActive(true);
                            multiplayerContainer.gameObject.SetActive(false);
                        }
                        else if (basicInfos.Value.gameMode == GameMode.MultiplayerVS)
                        {
                            // Versus shows the custom multiplayer goal in brackets instead of the
                            // points, e.g. "VS: Island (5000)".
                            descriptionText = $"{LocaDB.Get(SaveLoadManager.Instance.mpVsLoca, Settings.CurrentSettings.currentLanguage)}: {mapInfo.Loca} ({basicInfos.Value.customMPMapgGoal})";

                            multiplayerContainer.gameObject.SetActive(true);
                            sandboxContainer.gameObject.SetActive(false);
                        }
                        else if (basicInfos.Value.gameMode == GameMode.MultiplayerCoop)
                        {
                            // Coop keeps the points and adds the coop label in front of the map.
                            descriptionText = $"{LocaDB.Get(SaveLoadManager.Instance.mpCoopLoca, Settings.CurrentSettings.currentLanguage)}: {mapInfo.Loca} - {basicInfos.Value.currentPoints}";

                            multiplayerContainer.gameObject.SetActive(true);
                            sandboxContainer.gameObject.SetActive(false);
                        }
                        else
                        {
                            // Regular games hide both mode containers and every medal before the
                            // tier is worked out.
                            sandboxContainer.gameObject.SetActive(false);
                            multiplayerContainer.gameObject.SetActive(false);
                            for (int i = 0; i < medals.Length; i++)
                            {
                                medals[i].SetActive(false);
                            }

                            // Points are turned into a level using the default game-speed
                            // multiplier, and the level is then mapped to the highest tier
                            // reached.
                            int requiredLevel = mapInfo.GetLevelFromPoints_CorrectCalc_CurrentlyUseForTiersOnly(basicInfos.Value.currentPoints, GameData.defaultGameSpeedPointsMultiplier);
                            MapTier currentTier = mapInfo.GetCurrentReachedTierFromLevel(requiredLevel);

                            // When no tier is reached, tierContainer is not changed here and keeps
                            // whatever active state it already had.
                            if (currentTier.tierType != TierType.None)
                            {
                                // Sprite
                                Tier tierData = Configurations._configs.tiers.GetTierByType(currentTier.tierType);

                                if (tierData != null)
                                {
                                    // Both tier visuals are optional, and each one is updated only
                                    // if it is assigned.
                                    if (tierImage != null)
                                    {
                                        tierImage.sprite = tierData.Icon;
                                    }

                                    if (tierBackground != null)
                                    {
                                        tierBackground.color = tierData.BackgroundColor;
                                    }
                                }

                                tierContainer.gameObject.SetActive(true);
                            }
                        }

                        // Description
                        descriptionTextLoca.SetLoca(descriptionText);
                    }
                }
            });
        }

        public void OnSelect()
        {
            // Calls every registered select handler with this slot's path; does nothing if none
            // are registered.
            onSelect?.Invoke(path);
        }

        public void OnDelete()
        {
            // Same pattern as OnSelect, but for the delete handlers.
            onDelete?.Invoke(path);
        }
    }
}
