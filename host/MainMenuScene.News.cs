using System.Linq;
using TerraScape.Gameplay;
using TerraScape.Leaderboards;
using TerraScape.Loca;
using TerraScape.PlayerProfile;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The main menu's news, version and leaderboard lists.</summary>
    public static partial class MainMenuScene
    {
        /// <summary>The game's Steam page, whose news the news button opens.</summary>
        private const string NewsUrl = "https://store.steampowered.com/news/app/2290000";

        /// <summary>
        /// The news button (the game's news page, in the Steam overlay), the news of the weekly challenge (shown while one
        /// is active at the network date, with its title, time left and top players), the version number; and the
        /// leaderboards' lists of the new-game panels (with a scenario map's goal) and the weekly challenge's popup.
        /// </summary>
        private static void BuildNewsAndLeaderboards(GameObject canvas, GameObject menu)
        {
            GameObject newsObject = new GameObject("NewsButton", typeof(RectTransform));
            newsObject.transform.SetParent(menu.transform, false);
            newsObject.SetActive(false);
            NewsButton news = newsObject.AddComponent<NewsButton>();
            RectTransform content = Rect(newsObject, "content");
            Set(news, "content", content.gameObject);
            Button newsButton = Child<Button>(content.gameObject, "News");
            Child<TextMeshProUGUI>(newsButton.gameObject, "newsLabel").text = "News";
            Set(news, "customNewsButton", newsButton);
            Set(news, "url", NewsUrl);
            Set(news, "dynamicSteamNewsButton", Child<Button>(content.gameObject, "SteamNews"));
            newsObject.SetActive(true);

            GameObject weeklyNews = new GameObject("PeriodicChallengeNewsPanel", typeof(RectTransform));
            weeklyNews.transform.SetParent(menu.transform, false);
            weeklyNews.SetActive(false);
            PeriodicChallengeNewsPanel newsPanel = weeklyNews.AddComponent<PeriodicChallengeNewsPanel>();
            Set(newsPanel, "type", PeriodicChallengeType.Weekly);
            Set(newsPanel, "topPlayersConfigs", TopPlayers(weeklyNews.transform, "newsTopPlayer"));
            weeklyNews.SetActive(true);

            GameObject versionObject = new GameObject("VersionPanel", typeof(RectTransform));
            versionObject.transform.SetParent(menu.transform, false);
            versionObject.SetActive(false);
            VersionPanel version = versionObject.AddComponent<VersionPanel>();
            Set(version, "showVersionNumber", true);
            Set(version, "versionNumber", Child<TMPLocalization>(versionObject, "versionNumber"));
            versionObject.SetActive(true);

            foreach (NewGamePanel panel in canvas.GetComponentsInChildren<NewGamePanel>(true))
            {
                Set(panel, "steamLeaderboardReader", LeaderboardReader(panel, Get<RectTransform>(panel, "content").gameObject, true));
                // a scenario map's goal, shown when it is selected
                RectTransform goal = Rect(Get<RectTransform>(panel, "content").gameObject, "goalDescription");
                Set(panel, "goalDescriptionContainer", goal.gameObject);
                Set(panel, "goalDescriptionLoca", Child<TMPLocalization>(goal.gameObject, "goalDescriptionLoca"));
            }
            PeriodicChallengeStartPanel weekly = canvas.GetComponentInChildren<PeriodicChallengeStartPanel>(true);
            Set(weekly, "topPlayersConfigs", TopPlayers(weekly.transform, "topPlayer"));
            Set(weekly, "steamLeaderboardReader", LeaderboardReader(weekly, weekly.gameObject, false));
            // the popup's texts, its top players and leaderboard in its content, which Back hides
            PartsIntoContent(weekly.GetComponent<Panel>());
        }

        /// <summary>The three top players of a periodic challenge's leaderboard: each one's name with its rank, score and banner.</summary>
        private static PeriodicChallengePanel.TopPlayersConfig[] TopPlayers(Transform parent, string name)
        {
            return Enumerable.Range(1, 3).Select(i =>
            {
                PeriodicChallengePanel.TopPlayersConfig config = new PeriodicChallengePanel.TopPlayersConfig();
                RectTransform entry = Rect(parent.gameObject, name + i);
                Set(config, "banner", Rect(entry.gameObject, "banner").gameObject.AddComponent<PlayerBanner2D>());
                Set(config, "nameField", Child<TextMeshProUGUI>(entry.gameObject, name + "Name"));
                Set(config, "scoreField", Child<TextMeshProUGUI>(entry.gameObject, name + "Score"));
                return config;
            }).ToArray();
        }

        /// <summary>
        /// A leaderboard's list: the player's rank and score, and its entries (rank, name, score; on a map's leaderboard
        /// with the details of the game's stats, a line for each), named after the map selected or set by its panel.
        /// </summary>
        private static SteamLeaderboardReader LeaderboardReader(Component owner, GameObject parent, bool mapLeaderboard)
        {
            SteamLeaderboardReader madeUp = Get<SteamLeaderboardReader>(owner, "steamLeaderboardReader");
            if (madeUp != null && madeUp.transform.parent == owner.transform.root)
            {
                Object.DestroyImmediate(madeUp.gameObject);
            }
            GameObject readerObject = new GameObject("Leaderboard", typeof(RectTransform));
            readerObject.transform.SetParent(parent.transform, false);
            readerObject.SetActive(false);
            // the scene sets all its references (it has no filter)
            SceneFiller.Enabled = false;
            SteamLeaderboardReader reader = readerObject.AddComponent<SteamLeaderboardReader>();
            SceneFiller.Enabled = true;
            Set(reader, "useMapLeaderboardName", mapLeaderboard);
            Set(reader, "rankField", Child<TextMeshProUGUI>(readerObject, "leaderboardPlayerRank"));
            Set(reader, "scoreField", Child<TextMeshProUGUI>(readerObject, "leaderboardPlayerScore"));
            Set(reader, "entriesContainer", Rect(readerObject, "entries"));
            Set(reader, "entryPefab", LeaderboardEntryPrefab("LeaderboardEntry", 0));
            Set(reader, "showExtraDetails", mapLeaderboard);
            Set(reader, "entryWithDetailsPefab", LeaderboardEntryPrefab("LeaderboardEntryWithDetails", Configurations().rewardXPs.GetLeaderboardStats().Length));
            Set(reader, "entries", 10);
            readerObject.SetActive(true);
            return reader;
        }

        /// <summary>A leaderboard entry: its rank, name and score, the button that opens the Steam leaderboard, and a line for each of the given number of stats.</summary>
        private static GameObject LeaderboardEntryPrefab(string name, int stats)
        {
            GameObject prefab = ButtonPrefab(name, typeof(UiLeaderboardEntry));
            UiLeaderboardEntry entry = prefab.GetComponent<UiLeaderboardEntry>();
            foreach (string field in new[] { "rankField", "nameField", "scoreField" })
            {
                Set(entry, field, Child<TextMeshProUGUI>(prefab, "entry" + field.Substring(0, 1).ToUpperInvariant() + field.Substring(1, field.Length - 6)));
            }
            System.Type dataType = typeof(UiLeaderboardEntry).GetNestedType("AdditionalUserData", System.Reflection.BindingFlags.NonPublic);
            System.Array data = System.Array.CreateInstance(dataType, stats);
            for (int i = 0; i < stats; i++)
            {
                object line = System.Activator.CreateInstance(dataType);
                RectTransform container = Rect(prefab, "entryStat" + i);
                Set(line, "container", container.gameObject);
                Set(line, "textField", Child<TMPLocalization>(container.gameObject, "entryStatName"));
                Set(line, "valueField", Child<TextMeshProUGUI>(container.gameObject, "entryStatValue"));
                data.SetValue(line, i);
            }
            Set(entry, "additionalUserData", data);
            return prefab;
        }
    }
}
