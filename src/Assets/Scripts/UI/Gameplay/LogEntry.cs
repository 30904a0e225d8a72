/*
 * Builds one line of the gameplay log from a LogData record. Initialize caches the text field's
 * default colour and style and hides the entry. Set then picks a text template and a list of tags
 * by log type, updates the icon and focus button, and brings the entry to the top. Focus later
 * uses the same stored LogData to move the world camera to its coordinates.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LogType = TerraScape.Gameplay.LogType;

namespace TerraScape.UI
{
    public class LogEntry : MonoBehaviour
    {
        [SerializeField] RectTransform textContainer = null;
        [SerializeField] TextMeshProUGUI textfield = null;
        [SerializeField] GameObject focusButton = null;

        /// <summary>
        /// One inspector row per log type; the first row whose logType matches decides both which
        /// icon is shown and whether the focus button appears.
        /// </summary>
        [System.Serializable]
        struct LogTypeIcon
        {
            public LogType logType;
            public GameObject icon;
            public bool showFocusButton;
        }
        [SerializeField] LogTypeIcon[] logTypeIcons = null;

        [Header("Loca")]
        [SerializeField] TMPLocalization textLocalization = null;
        [SerializeField] bool italicConnectionLogs = true;
        [SerializeField] Color connectionLogsColor;
        Color defaultColor;
        FontStyles defaultFontStyles = FontStyles.Normal;

        /// <summary>
        /// Replaced by a fresh instance in Initialize and by the caller's record in each Set, which
        /// Focus reads later.
        /// </summary>
        public LogData logData { get; private set; } = new LogData();
        RectTransform rectTransform = null;

        /// <summary>
        /// Must run before Set, since Set restores the cached colour and style and the layout
        /// rebuild uses the cached RectTransform. The entry stays hidden until its first Set.
        /// </summary>
        public void Initialize()
        {
            logData = new LogData();
            rectTransform = GetComponent<RectTransform>();
            gameObject.SetActive(false);

            defaultColor = textfield.color;
            defaultFontStyles = textfield.fontStyle;
        }
        // Setting up entry according to LogData.
        public void Set(LogData logData)
        {
            this.logData = logData;
            // Restore the defaults on every Set so the grey italic look of an earlier connection
            // entry does not carry over when the entry is set again.
            textfield.color = defaultColor;
            textfield.fontStyle = defaultFontStyles;

            string locaString = "";
            List<LocaTagStyle> tagStyles = new List<LocaTagStyle>();          
            // When a player name is present, its tag is added first, ahead of any type-specific
            // tags; tags are handed to the localizer in the order they are added.
            if (!string.IsNullOrEmpty(logData.playerName))
            {
                tagStyles.Add(new LocaTagStyle() { locaID = logData.playerName, locaTagType = LocaTagType.LogPlayerName, locaStyles = new List<LocaStyleType>() { LocaStyleType.Bold, LocaStyleType.Highlighted }, color = logData.playerColor });
            }
            switch (logData.logType)
            {
                // Connection and game status entries use a ready-made text from the record instead
                // of a template from the log panel.
                case LogType.ConnectionStatus:
                    textfield.color = connectionLogsColor;
                    textfield.fontStyle = FontStyles.Italic;
                    locaString = logData.customLoca;
                    break;
                case LogType.GameStatus:
                    locaString = logData.customLoca;
                    break;
                case LogType.UnlockedDeck:
                    // The template text comes from the log panel, and the name tag is looked up in
                    // the configs by the record's type.
                    locaString = LogPanel.instance.unlockDeckLoca;
                    tagStyles.Add(new LocaTagStyle() { locaID = Configurations._configs.decks.GetDeckByType(logData.deckType).DeckLoca, locaTagType = LocaTagType.DeckName, locaStyles = new List<LocaStyleType>() { LocaStyleType.Bold } });
                    break;
                case LogType.UnlockedBuilding:
                    locaString = LogPanel.instance.unlockedBuildingLoca;
                    tagStyles.Add(new LocaTagStyle() { locaID = Configurations._configs.buildings.GetBuildingByType(logData.buildingType).BuildingLoca, locaTagType = LocaTagType.BuildingName, locaStyles = new List<LocaStyleType>() { LocaStyleType.Bold } });
                    break;
                case LogType.BuiltBuilding:
                    locaString = LogPanel.instance.builtBuildingLoca;
                    tagStyles.Add(new LocaTagStyle() { locaID = Configurations._configs.buildings.GetBuildingByType(logData.buildingType).BuildingLoca, locaTagType = LocaTagType.BuildingName, locaStyles = new List<LocaStyleType>() { LocaStyleType.Bold } });
                    tagStyles.Add(new LocaTagStyle() { locaID = logData.points.ToString(), locaTagType = LocaTagType.Text } );
                    break;
                case LogType.BuiltMergedBuilding:
                    locaString = LogPanel.instance.builtMergedBuildingLoca;
                    tagStyles.Add(new LocaTagStyle() { locaID = Configurations._configs.mergedBuildings.GetMergedBuildingByType(logData.mergedBuildingType).MergedBuildingLoca, locaTagType = LocaTagType.MergedBuildingName, locaStyles = new List<LocaStyleType>() { LocaStyleType.Bold } });
                    break;
                case LogType.BuiltExtra:
                    locaString = LogPanel.instance.builtExtraLoca;
                    tagStyles.Add(new LocaTagStyle() { locaID = Configurations._configs.extraCards.GetExtraByType(logData.extraType).CardLoca, locaTagType = LocaTagType.ExtraCardForLog, locaStyles = new List<LocaStyleType>() { LocaStyleType.Bold } });
                    tagStyles.Add(new LocaTagStyle() { locaID = logData.points.ToString(), locaTagType = LocaTagType.Text });

                    // At most one removal clause is appended to the template, joined with a space,
                    // checked in this order: building, then merged building, then feature. For
                    // example, a record with both a building and a feature set only gets the
                    // building clause.
                    if (logData.buildingType != BuildingType.None)
                    {
                        locaString = locaString + " " + LogPanel.instance.removedBuilding;
                        tagStyles.Add(new LocaTagStyle() { locaID = Configurations._configs.buildings.GetBuildingByType(logData.buildingType).BuildingLoca, locaTagType = LocaTagType.BuildingName, locaStyles = new List<LocaStyleType>() { LocaStyleType.Bold } });
                    }
                    else if (logData.mergedBuildingType != MergedBuildingType.None)
                    {
                        locaString = locaString + " " + LogPanel.instance.removedMergedBuilding;
                        tagStyles.Add(new LocaTagStyle() { locaID = Configurations._configs.mergedBuildings.GetMergedBuildingByType(logData.mergedBuildingType).MergedBuildingLoca, locaTagType = LocaTagType.MergedBuildingName, locaStyles = new List<LocaStyleType>() { LocaStyleType.Bold } });
                    }
                    else if (logData.featureType != HexCellFeature.None)
                    {
                        locaString = locaString + " " + LogPanel.instance.removedFeature;
                        tagStyles.Add(new LocaTagStyle() { locaID = logData.featureType.ToLocaId(), locaTagType = LocaTagType.Feature, locaStyles = new List<LocaStyleType>() { LocaStyleType.Bold } });
                    }
                    break;
                case LogType.UpgradedKeep:
                    locaString = LogPanel.instance.upgradedBuildingLoca;
                    // Unlike the other name tags, this one has no bold style; the second tag
                    // carries the keep's level as plain text.
                    tagStyles.Add(new LocaTagStyle() { locaID = Configurations._configs.buildings.GetBuildingByType(logData.buildingType).BuildingLoca, locaTagType = LocaTagType.BuildingName });
                    tagStyles.Add(new LocaTagStyle() { locaID = logData.level.ToString(), locaTagType = LocaTagType.Text });    
                    break;
                // Unlisted log types return here without updating the icon, focus button or text
                // and without activating the entry, although logData and the default colours were
                // already applied.
                default:
                    return;
            }

            UpdateLogTypeIcon(logData.logType);
            UpdateFocusIcon(logData.logType);
            textLocalization.SetLoca(locaString, tagStyles.ToArray());
            Activate();
        }

        // Update entry image depending on it logType.
        void UpdateLogTypeIcon(LogType logType)
        {
            // Every icon is hidden first so an icon from the previous type cannot stay visible;
            // afterwards only the first matching row's icon is shown, and none if no row matches.
            for (int i = 0; i < logTypeIcons.Length; i++)
            {
                logTypeIcons[i].icon.SetActive(false);
            }
            for (int i = 0; i < logTypeIcons.Length; i++)
            {
                if (logTypeIcons[i].logType == logType)
                {
                    logTypeIcons[i].icon.SetActive(true);
                    return;
                }
            }
        }

        // Update focus button visibility depending on it logType.
        void UpdateFocusIcon(LogType logType)
        {
            // Hidden by default, so log types without a row never show the focus button.
            focusButton.SetActive(false);

            for (int i = 0; i < logTypeIcons.Length; i++)
            {
                if (logTypeIcons[i].logType == logType)
                {
                    focusButton.SetActive(logTypeIcons[i].showFocusButton);
                    return;
                }
            }
        }

        // Focus at cell in world view.
        public void Focus()
        {
            // Merged buildings are focused through a separate call; every other log type does
            // nothing here.
            switch (logData.logType)
            {
                case LogType.BuiltBuilding:
                case LogType.BuiltExtra:
                case LogType.UpgradedKeep:
                    Game.currentGame.FocusCoordinates(logData.coordinates);
                    break;
                case LogType.BuiltMergedBuilding:
                    Game.currentGame.FocusBuildingOrMergedBuildingAtCoordinates(logData.coordinates);
                    break;
            }
        }

        // Sets entry to gameObject active and sets entry to the top in unity hierarchy (therefore also to the top in UI).
        public void Activate()
        {
            // Moving the entry to the first sibling makes the newest entry appear at the top of
            // the log layout.
            transform.SetAsFirstSibling();
            gameObject.SetActive(true);

            // Unity cannot start a coroutine on an object that is inactive in the hierarchy, for
            // example under a hidden parent. In that case no layout rebuild is scheduled from
            // here.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(RebuildLayoutAtEndOfFrame());
            }
        }
        IEnumerator RebuildLayoutAtEndOfFrame()
        {
            // Waiting until the end of the frame lets the new text apply first. The text container
            // is rebuilt before the entry's own rect, so the outer size uses the updated inner
            // size.
            yield return new WaitForEndOfFrame();
            Helper.ForceRebuildLayout(textContainer);
            Helper.ForceRebuildLayout(rectTransform);
        }
    }
}
