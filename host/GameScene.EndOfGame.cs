using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using TerraScape.Loca;
using TerraScape.Objectives;
using TerraScape.PlayerProfile;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game scene's parts of a game's end and ranking: the rating's statistics, the experience screen, the medal rank, the notices.</summary>
    public static partial class GameScene
    {
        /// <summary>The parts of the game scene that show what the game computed, made once Game is awake (they join its events as they wake).</summary>
        private static void CreateSceneParts(GameMenu gameMenu)
        {
            CreateStatistics(gameMenu);
            CreateExperienceScreen(gameMenu);
            CreateUpcomingRewards(gameMenu);
            CreateMapRanking(gameMenu);
            CreateMedalGoals(gameMenu);
            CreateCardInfoContent(gameMenu);
            CreateNoticeManager(gameMenu);
            CreateKeepBanners();
            CreateRadialOverlays(gameMenu);
            CreateWorldTooltip(gameMenu);
            CreatePositionHints(gameMenu);
            CreateScenarioText(gameMenu);
        }

        /// <summary>A scenario's goal on the map rating, set each time the rating opens (shown only in a scenario map's free game).</summary>
        private static void CreateScenarioText(GameMenu gameMenu)
        {
            MapRatingPanel mapRating = Get<MapRatingPanel>(gameMenu, "mapRatingPanel");
            ScenarioTextDisplayer displayer = Ui<ScenarioTextDisplayer>(Get<RectTransform>(mapRating, "content"));
            RectTransform container = Ui<RectTransform>(displayer.transform, "ScenarioText");
            container.gameObject.SetActive(false);
            Set(displayer, "scenarioTextContainer", container.gameObject);
            Set(displayer, "locaField", Ui<TMPLocalization>(container, "scenarioText"));
            Set(displayer, "additionalContainer", null);
            UnityEngine.Events.UnityEvent opened = Get<UnityEngine.Events.UnityEvent>(mapRating, "onActivateContentEvent");
            if (opened == null)
            {
                opened = new UnityEngine.Events.UnityEvent();
                Set(mapRating, "onActivateContentEvent", opened);
            }
            opened.AddListener(displayer.SetText);
        }

        /// <summary>
        /// The map rating's statistics, hidden until its "Statistics" button toggles them: one list of the game's stats,
        /// an entry each (the stat's name, its value, its tooltip).
        /// </summary>
        private static void CreateStatistics(GameMenu gameMenu)
        {
            MapRatingPanel mapRating = Get<MapRatingPanel>(gameMenu, "mapRatingPanel");
            RectTransform content = Get<RectTransform>(mapRating, "content");
            RectTransform statistics = Ui<RectTransform>(content, "Statistics");
            statistics.gameObject.SetActive(false);
            Set(mapRating, "statisticsPanel", statistics.gameObject);
            // the gamepad selects the first of the rating's buttons of a game's end that is shown, else its Statistics button
            Button toggle = MenuButton(content, "Toggle Statistics", mapRating, nameof(MapRatingPanel.ToggleStatistics));
            Set(mapRating, "selectionType", PanelSelectionType.SelectFirstActiveAndInteractable);
            Set(mapRating, "firstSelectables", Get<List<GameObject>>(mapRating, "allGameOverButtons").Select(button => button.GetComponent<UnityEngine.UI.Selectable>()).Append(toggle).ToArray());

            GameObject entry = EngineLoop.CreatePrefab("StatisticEntry", typeof(RectTransform), typeof(StatisticEntry));
            Set(entry.GetComponent<StatisticEntry>(), "statsLoca", Ui<TMPLocalization>(entry.transform, "statName"));
            Set(entry.GetComponent<StatisticEntry>(), "valueField", Ui<TextMeshProUGUI>(entry.transform, "statValue"));
            Set(entry.GetComponent<StatisticEntry>(), "tooltipTrigger", Ui<TooltipTrigger>(entry.transform, "statTooltip"));
            MapRatingPanel.StatisticsContainer container = new MapRatingPanel.StatisticsContainer
            {
                isMainContent = true,
                container = Ui<RectTransform>(statistics, "StatisticsList"),
                entryPrefab = entry,
                showTooltips = true,
                gameStats = new List<GameStatType> { GameStatType.PlayTime, GameStatType.KeepLevl, GameStatType.BuildingsBuiltTotal, GameStatType.MostPointsBuilding, GameStatType.MostBuiltBuilding,
                    GameStatType.DeckDrawnTotal, GameStatType.MostDrawnDeck, GameStatType.MostPointsDeck, GameStatType.MergedBuildingsTotal, GameStatType.BuildingRating, GameStatType.BuildingAverageRating, GameStatType.Coverage },
                styleTags = new LocaTagStyle[0],
                bronzeRatingLocaID = "pointsquality_bronze",
                silverRatingLocaID = "pointsquality_silver",
                goldRatingLocaID = "pointsquality_gold",
                diamondRatingLocaID = "pointsquality_diamond",
            };
            container.container.gameObject.SetActive(false);
            Set(mapRating, "statisticsContainers", new List<MapRatingPanel.StatisticsContainer> { container });
        }

        /// <summary>
        /// The experience screen on the map rating, listening for the game's end from its waking (its object is active
        /// from the start, what it shows is on the rating's content): the player's name, level
        /// and progress; once the rewards are handled, the points, the experience of the map's tier and of the buildings
        /// built counting up in its reward container.
        /// </summary>
        private static void CreateExperienceScreen(GameMenu gameMenu)
        {
            MapRatingPanel mapRating = Get<MapRatingPanel>(gameMenu, "mapRatingPanel");
            GameObject screenObject = new GameObject("GameOverExperienceScreen", typeof(RectTransform));
            screenObject.transform.SetParent(mapRating.transform, false);
            screenObject.SetActive(false);
            GameOverExperienceScreen screen = screenObject.AddComponent<GameOverExperienceScreen>();
            Set(screen, "optionalMapRatingPanel", mapRating);
            foreach (string container in new[] { "endGameContainer", "fullBackground", "decorationContainer" })
            {
                Set(screen, container, Ui<RectTransform>(screenObject.transform, container).gameObject);
            }
            RectTransform rewards = Ui<RectTransform>(screenObject.transform, "xpRewardContainer");
            Set(screen, "xpRewardContainer", rewards.gameObject);
            foreach (string text in new[] { "overallExpField", "mapRewardExpField", "mergedBuildingsCountField", "mergedBuildingsExpField" })
            {
                Set(screen, text, Ui<TextMeshProUGUI>(rewards, text));
            }
            Set(screen, "mapRewardLocaField", Ui<TMPLocalization>(rewards, "mapRewardLoca"));
            Set(screen, "mergedBuildingsLocaField", Ui<TMPLocalization>(rewards, "mergedBuildingsLoca"));
            Set(screen, "playerBanner2D", Ui<PlayerBanner2D>(screenObject.transform, "playerBanner"));
            screenObject.SetActive(true);
            // what it shows is on the rating's content, shown with it
            RectTransform shown = Ui<RectTransform>(Get<RectTransform>(mapRating, "content"), "GameOverExperience");
            foreach (Transform part in screenObject.transform.Cast<Transform>().ToArray())
            {
                part.SetParent(shown, false);
            }
        }

        /// <summary>
        /// The next player level that unlocks rewards, with those rewards, on the experience screen: set as the game finishes
        /// loading (its object is active from the start, what it shows is on the rating's content); the rewards unlock when the
        /// screen counts the player's level up to it.
        /// </summary>
        private static void CreateUpcomingRewards(GameMenu gameMenu)
        {
            MapRatingPanel mapRating = Get<MapRatingPanel>(gameMenu, "mapRatingPanel");
            GameOverExperienceScreen screen = mapRating.GetComponentInChildren<GameOverExperienceScreen>(true);
            GameObject displayerObject = new GameObject("UpcomingRewardsDisplayer", typeof(RectTransform));
            displayerObject.transform.SetParent(screen.transform, false);
            displayerObject.SetActive(false);
            UpcomingRewardsDisplayer displayer = displayerObject.AddComponent<UpcomingRewardsDisplayer>();
            RectTransform shown = Ui<RectTransform>(Get<RectTransform>(mapRating, "content"), "UpcomingRewards");
            RectTransform level = Ui<RectTransform>(shown, "nextLevel");
            level.gameObject.SetActive(false);
            Set(displayer, "levelContainer", level.gameObject);
            Set(displayer, "levelField", Ui<TextMeshProUGUI>(level, "nextLevelField"));
            Set(displayer, "rewardsContainer", Ui<RectTransform>(shown, "nextLevelRewards").gameObject);
            Set(displayer, "rewardsPrefab", MainMenuScene.ExperienceRewardPrefab().GetComponent<UiMetaReward>());
            displayerObject.SetActive(true);
            UnityEngine.Events.UnityEvent<int> levelUp = new UnityEngine.Events.UnityEvent<int>();
            levelUp.AddListener(displayer.UnlockRewards);
            Set(screen, "onLevelUpWithValue", levelUp);
        }

        /// <summary>
        /// The medal rank during a challenge: the manager follows the points against the challenge's rankings, the
        /// displayer under the game menu shows the name of the medal reached; the challenge's medals in the map rating
        /// each with its marker on the points bar (where a medal's notice shows).
        /// </summary>
        private static void CreateMapRanking(GameMenu gameMenu)
        {
            GameObject manager = new GameObject("MapRankingManager");
            manager.SetActive(false);
            Set(manager.AddComponent<MapRankingManager>(), "activeModes", new[] { GameMode.Challenge });
            manager.SetActive(true);

            GameObject displayerObject = new GameObject("MapRankingDisplayer", typeof(RectTransform));
            displayerObject.transform.SetParent(gameMenu.transform, false);
            displayerObject.SetActive(false);
            MapRankingDisplayer displayer = displayerObject.AddComponent<MapRankingDisplayer>();
            System.Type contentType = typeof(MapRankingDisplayer).GetNestedType("MapRankingContent", System.Reflection.BindingFlags.NonPublic);
            MapRanking[] rankings = { MapRanking.None, MapRanking.Bronze, MapRanking.Silver, MapRanking.Gold };
            System.Array contents = System.Array.CreateInstance(contentType, rankings.Length);
            for (int i = 0; i < rankings.Length; i++)
            {
                // no medal yet: nothing shows
                TMPLocalization medal = Ui<TMPLocalization>(displayerObject.transform, "medalRank");
                Set(medal, "locaId", rankings[i].ToLocaId());
                medal.gameObject.SetActive(false);
                object content = System.Activator.CreateInstance(contentType);
                Set(content, "mapRanking", rankings[i]);
                Set(content, "activeElements", rankings[i] == MapRanking.None ? new GameObject[0] : new[] { medal.gameObject });
                contents.SetValue(content, i);
            }
            Set(displayer, "mapRankingContents", contents);
            displayerObject.SetActive(true);

            MapRatingPanel mapRating = Get<MapRatingPanel>(gameMenu, "mapRatingPanel");
            RectTransform markers = Get<RectTransform>(mapRating, "markerContainer");
            foreach (object rating in Get<IList>(mapRating, "mapRatings"))
            {
                if (Get<ProgressBarMarker>(rating, "marker") == null)
                {
                    ProgressBarMarker marker = Ui<ProgressBarMarker>(markers, "Marker" + Get<object>(rating, "mapRanking"));
                    Set(marker, "tooltipTrigger", Ui<TooltipTrigger>(marker.transform, "markerTooltip"));
                    Set(rating, "marker", marker);
                }
            }
        }

        /// <summary>
        /// The notices over the game menu, each a prefab with its text: the medal and the tier reached, the new deck and
        /// special card slots, a merged building's reward and a recycled card's points.
        /// </summary>
        private static void CreateNoticeManager(GameMenu gameMenu)
        {
            GameObject noticeObject = new GameObject("NoticeManager", typeof(RectTransform));
            noticeObject.transform.SetParent(gameMenu.transform, false);
            noticeObject.SetActive(false);
            NoticeManager notices = noticeObject.AddComponent<NoticeManager>();
            Set(notices, "showMedalNotice", true);
            Set(notices, "medalNoticePrefab", NoticePrefab<MedalNotice>("MedalNotice", "ui_notice_medal"));
            Set(notices, "tierNoticePrefab", NoticePrefab<TierNotice>("TierNotice", null));
            Set(notices, "deckSelectionSlotPrefab", NoticePrefab<DeckSelectionSlotNotice>("DeckSelectionSlotNotice", "ui_notice_deck_slot"));
            Set(notices, "extraSelectionSlotPrefab", NoticePrefab<ExtraSelectionSlotNotice>("ExtraSelectionSlotNotice", "ui_notice_extra_slot"));
            Set(notices, "mergedBuildingRewardNoticeUIPrefab", NoticePrefab<MergedBuildingRewardNotice>("MergedBuildingRewardNotice", "ui_notice_merged_building_reward"));
            Set(notices, "mergedBuildingRewardNoticeInworldPrefab", NoticePrefab<MergedBuildingRewardNotice>("MergedBuildingRewardNoticeInworld", "ui_notice_merged_building_reward"));
            Set(notices, "recycleNoticePrefab", NoticePrefab<RecycleNotice>("RecycleNotice", null));
            Set(notices, "gameMenuCanvas", gameMenu.GetComponent<Canvas>());
            noticeObject.SetActive(true);
        }

        /// <summary>A notice: its text (with the loca that its parameters fill) and its image.</summary>
        private static T NoticePrefab<T>(string name, string locaId) where T : Notice
        {
            T notice = UiPrefab<T>(name);
            TMPLocalization text = Ui<TMPLocalization>(notice.transform, "notice");
            Set(text, "locaId", locaId);
            Set(notice, "locaText", text);
            return notice;
        }

        /// <summary>
        /// The keep's banners: two flags on the keep's prefab that show, a moment after the keep is placed, the banner of
        /// the player who placed it (each of the banner's parts, its texture and colour, on the flag's material).
        /// </summary>
        private static void CreateKeepBanners()
        {
            foreach (Building.WeightedPrefab weightedPrefab in Configurations().buildings.GetBuildingByType(BuildingType.Keep).WeightedPrefabs)
            {
                if (weightedPrefab.prefab.GetComponent<KeepBanners>() != null)
                {
                    continue;
                }
                PlayerBanner3D[] banners = new PlayerBanner3D[2];
                for (int i = 0; i < banners.Length; i++)
                {
                    GameObject flag = new GameObject("Banner" + i, typeof(MeshRenderer));
                    flag.transform.SetParent(weightedPrefab.prefab.transform, false);
                    flag.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "Banner" };
                    banners[i] = flag.AddComponent<PlayerBanner3D>();
                    Set(banners[i], "bannerRenderer", flag.GetComponent<MeshRenderer>());
                    System.Type elementType = typeof(PlayerBanner3D).GetNestedType("BannerElementContainer", System.Reflection.BindingFlags.NonPublic);
                    IList elements = (IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                    foreach (PlayerConfig.PlayerBannerCategoryType type in System.Enum.GetValues(typeof(PlayerConfig.PlayerBannerCategoryType)))
                    {
                        if (type != PlayerConfig.PlayerBannerCategoryType.None)
                        {
                            object element = System.Activator.CreateInstance(elementType);
                            Set(element, "bannerCategoryType", type);
                            Set(element, "propertyTextureName", "_" + type + "Texture");
                            Set(element, "propertyColorName", "_" + type + "Color");
                            elements.Add(element);
                        }
                    }
                    Set(banners[i], "bannerElements", elements);
                }
                Set(weightedPrefab.prefab.AddComponent<KeepBanners>(), "playerBanners", banners);
            }
        }
    }
}
