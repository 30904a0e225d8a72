using System.Linq;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The main menu's challenge path: the 3D map of the campaign's challenges, the details popup and its start button.</summary>
    public static partial class MainMenuScene
    {
        /// <summary>
        /// The challenge path panel and the challenges map with its prefabs, set on the main menu before it wakes; the
        /// "Challenges" button opens it. Each challenge on the map is named after its id ("Challenge_challenge_1").
        /// </summary>
        private static void BuildChallenges(GameObject canvas, MainMenu mainMenu, GameObject menu)
        {
            GameObject mapObject = new GameObject("ChallengesMap");
            mapObject.SetActive(false);
            ChallengesMap map = mapObject.AddComponent<ChallengesMap>();
            GameObject mapContent = new GameObject("content");
            mapContent.transform.SetParent(mapObject.transform);
            ToggleGroup toggleGroup = new GameObject("Challenges").AddComponent<ToggleGroup>();
            toggleGroup.transform.SetParent(mapContent.transform);
            GameObject challengePrefab = EngineLoop.CreatePrefab("Challenge3D", typeof(Toggle), typeof(Challenge3D), typeof(TerraScape.Audio.AudioTrigger));
            Challenge3D challenge3D = challengePrefab.GetComponent<Challenge3D>();
            Set(challenge3D, "toggle", challengePrefab.GetComponent<Toggle>());
            Set(challengePrefab.GetComponent<TerraScape.Audio.AudioTrigger>(), "toggleOnClip", GameScene.Sound("ChallengeToggleOn", GameScene.SoundLength));
            Set(challenge3D, "rankingMedals", new[] { "MedalNone", "MedalBronze", "MedalSilver", "MedalGold" }.Select(n => MedalObject(challengePrefab, n)).ToArray());
            Set(map, "content", mapContent);
            Set(map, "challengesToggleGroup", toggleGroup);
            Set(map, "challengePrefab", challenge3D);
            Set(map, "linePrefab", EngineLoop.CreatePrefab("ChallengeLine", typeof(LineRenderer)).GetComponent<LineRenderer>());
            mapObject.SetActive(true);

            GameObject panelObject = new GameObject("ChallengePathPanel", typeof(RectTransform));
            panelObject.transform.SetParent(canvas.transform);
            panelObject.SetActive(false);
            ChallengePathPanel panel = panelObject.AddComponent<ChallengePathPanel>();
            RectTransform content = Child<Image>(panelObject, "content").rectTransform;
            Set(panel, "content", content);
            GameObject detailsObject = new GameObject("StartChallengePanel", typeof(RectTransform));
            detailsObject.transform.SetParent(content.transform);
            StartChallengePanel details = detailsObject.AddComponent<StartChallengePanel>();
            RectTransform detailsContent = Child<Image>(detailsObject, "content").rectTransform;
            Set(details, "content", detailsContent);
            Set(panel, "mapDetailsPanel", details);
            Set(panel, "mapLoca", Child<TMPLocalization>(detailsContent.gameObject, "mapLoca"));
            Set(panel, "mapDescription", Child<TMPLocalization>(detailsContent.gameObject, "mapDescription"));
            Set(panel, "highscoreLoca", Child<TMPLocalization>(detailsContent.gameObject, "highscoreLoca"));
            Set(panel, "mapRankingTransforms", Enumerable.Range(1, 3).Select(i => Child<Image>(detailsContent.gameObject, "Ranking" + i).transform).ToArray());
            Child<Button>(detailsContent.gameObject, "Start Challenge").onClick.AddListener(panel.SelectStart);
            Button close = Child<Button>(content.gameObject, "closeButton");
            close.onClick.AddListener(panel.SelectCancel);
            Set(panel, "closeButton", close);
            GameScene.BackButton(panel, close);
            Set(panel, "selectionType", PanelSelectionType.SearchAndSelectFirst);
            Set(panel, "toggleGroup", toggleGroup);
            panelObject.SetActive(true);
            Set(mainMenu, "challengePathPanel", panel);
            Child<Button>(menu, "Challenges").onClick.AddListener(() =>
            {
                foreach (Challenge3D challenge in toggleGroup.GetComponentsInChildren<Challenge3D>(true))
                {
                    challenge.name = "Challenge_" + challenge.Data.ChallengeData.challengeId;
                }
                panel.SetContentActive(true);
            });
            BuildPeriodicChallenges(canvas, menu);
        }

        /// <summary>
        /// The weekly challenge's popup, closed until the menu's "Weekly Challenge" button opens it. Its panel wakes with the
        /// menu and stays hidden, with its "Start Weekly Challenge" button, until its own code has checked the connection and
        /// the network time (the setting TERRASCAPE_CONNECTIVITY_HOST) and shows the challenge active at that UTC date; offline
        /// it stays hidden.
        /// </summary>
        private static void BuildPeriodicChallenges(GameObject canvas, GameObject menu)
        {
            GameObject popup = new GameObject("WeeklyChallengePopup", typeof(RectTransform));
            popup.transform.SetParent(canvas.transform);
            GameObject panelObject = new GameObject("WeeklyChallengePanel", typeof(RectTransform));
            panelObject.transform.SetParent(popup.transform);
            panelObject.SetActive(false);
            PeriodicChallengeStartPanel panel = panelObject.AddComponent<PeriodicChallengeStartPanel>();
            Set(panel, "type", PeriodicChallengeType.Weekly);
            // the popup's panel, on top while it shows, the gamepad on its Start button, closed by Back
            Panel popupPanel = panelObject.AddComponent<Panel>();
            RectTransform content = Child<Image>(panelObject, "content").rectTransform;
            Set(popupPanel, "content", content);
            Button start = Child<Button>(content.gameObject, "Start Weekly Challenge");
            start.onClick.AddListener(panel.StartMap);
            FirstSelected(popupPanel, start.gameObject);
            GameScene.BackEvent(popupPanel, () => popupPanel.ActivateContent(false));
            Set(popupPanel, "unregisterAsActiveOnDisable", true);
            panelObject.SetActive(true);
            panelObject.SetActive(false);
            popup.SetActive(false);
            // the popup opens with its panel, which checks again and hides itself offline
            Child<Button>(menu, "Weekly Challenge").onClick.AddListener(() =>
            {
                popup.SetActive(true);
                panelObject.SetActive(true);
                popupPanel.SetContentActive(true);
            });
        }

        private static GameObject MedalObject(GameObject parent, string name)
        {
            GameObject medal = new GameObject(name);
            medal.transform.SetParent(parent.transform);
            return medal;
        }
    }
}
