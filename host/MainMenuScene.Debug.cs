using System;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The main menu's debug options: the Debug Options button opens the panel, whose WFC toggle chooses the map generation of new games.</summary>
    public static partial class MainMenuScene
    {
        private static void CreateDebugOptions(GameObject canvas, GameObject menu)
        {
            GameObject panelObject = new GameObject("DebugOptionsPanel", typeof(RectTransform));
            panelObject.transform.SetParent(canvas.transform);
            panelObject.SetActive(false);
            DebugOptionsPanel panel = panelObject.AddComponent<DebugOptionsPanel>();
            RectTransform content = Rect(panelObject, "content");
            Set(panel, "content", content);
            Toggle wfcToggle = Child<Toggle>(content.gameObject, "wfcToggle");
            Child<TextMeshProUGUI>(wfcToggle.gameObject, "label").text = "WFC";
            wfcToggle.onValueChanged.AddListener((UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), panel, "ToggleWFC"));
            Set(panel, "wfcToggle", wfcToggle);
            Button close = Child<Button>(content.gameObject, "closeButton");
            close.onClick.AddListener(() => panel.DoTweenActivateContent(false));
            GameScene.BackButton(panel, close);
            Set(panel, "selectionType", PanelSelectionType.SearchAndSelectFirst);
            panelObject.SetActive(true);
            Child<Button>(menu, "Debug Options").onClick.AddListener(() => panel.DoTweenActivateContent(true));
        }
    }
}
