using System;
using System.Reflection;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.PlayerProfile;
using TerraScape.SeasonalEvents;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The main menu's player profile, kept by the meta progression's manager, and its seasonal events: the menu item with the player's name and title, and the profile panel with its titles, level rewards and banner editor.</summary>
    public static partial class MainMenuScene
    {
        /// <summary>
        /// The profile item of the menu opens the profile panel; the panel's Titles button opens the list of titles (a click on one picks it),
        /// its Banner button the banner editor with a tab for each banner category (a click on an element or a colour picks it).
        /// </summary>
        private static void CreateProfile(GameObject canvas, GameObject menu)
        {
            GameManager.onInitializationComplete += CreateObjectiveManager;
            GameObject panelObject = new GameObject("PlayerProfilePanel", typeof(RectTransform));
            panelObject.transform.SetParent(canvas.transform);
            panelObject.SetActive(false);
            PlayerProfilePanel panel = panelObject.AddComponent<PlayerProfilePanel>();
            // the profile's content is its own object: its OnDisable closes the titles and the banner editor when it closes
            RectTransform content = (RectTransform)panelObject.transform;
            Set(panel, "content", content);
            Set(panel, "deactivateContentAtStart", true);

            Panel titles = SubPanel(content, "TitlesPanel");
            Set(panel, "titlesPanel", titles);
            Set(panel, "titlesContainer", Get<RectTransform>(titles, "content"));
            Set(panel, "titlePrefab", ButtonPrefab("PlayerTitle", typeof(UiPlayerTitleElement)));
            PersistentCall.Add(Child<Button>(content.gameObject, "Titles"), panel, nameof(PlayerProfilePanel.ToggleTitleContainer));

            // the rewards tab, the profile's first: the player's levels in a scroll view, scrolled to the current level when the profile
            // opens; the gamepad selects the current level's reward first, and Back closes the profile
            PlayerRewardPanel rewards = GameScene.Unfilled<PlayerRewardPanel>(Rect(content.gameObject, "RewardsPanel").gameObject);
            Set(rewards, "content", Rect(rewards.gameObject, "content"));
            ScrollRect levels = Child<ScrollRect>(Get<RectTransform>(rewards, "content").gameObject, "PlayerLevels");
            levels.content = Rect(levels.gameObject, "playerLevelContainer");
            levels.vertical = false;
            GameScene.Unfilled<AutoScrollView>(levels.gameObject).HasMultiSelectables = true;
            Set(panel, "playerLevelScrollRect", levels);
            Set(panel, "autoScrollView", levels.GetComponent<AutoScrollView>());
            Set(panel, "playerLevelContainer", levels.content);
            // a level holds its rewards (the rewards of the objective that its UnlockID names), each a selectable of the level, and
            // until it is reached the lock over it with its number
            GameObject level = EngineLoop.CreatePrefab("PlayerLevel", typeof(RectTransform), typeof(MultiSelectable), typeof(UiPlayerProfileLevel));
            UiPlayerProfileLevel levelParts = level.GetComponent<UiPlayerProfileLevel>();
            RectTransform locked = Rect(level, "lockedContainer");
            Get<TMPro.TextMeshProUGUI>(levelParts, "lockedLevelField").transform.SetParent(locked, false);
            Set(levelParts, "lockedContainer", locked.gameObject);
            GameObject reward = ExperienceRewardPrefab();
            foreach (Transform shown in reward.transform)
            {
                shown.gameObject.AddComponent<UnityEngine.UI.Selectable>();
            }
            Set(levelParts, "rewardPrefab", reward);
            Set(panel, "playerLevelPrefab", level);
            TabButton rewardsTab = GameScene.Unfilled<TabButton>(Child<Button>(content.gameObject, "Rewards").gameObject);
            Set(rewardsTab, "tabPanel", rewards);
            TabBar tabs = Rect(content.gameObject, "Tabs").gameObject.AddComponent<TabBar>();
            Set(tabs, "tabButtons", new System.Collections.Generic.List<TabButton> { rewardsTab });
            Set(panel, "tabbar", tabs);
            Set(panel, "selectionType", PanelSelectionType.TabBarContent);
            Set(panel, "registerAsActive", true);
            Set(panel, "backActionType", BackActionType.SetContentInactive);
            UnityEngine.Events.UnityEvent opened = new UnityEngine.Events.UnityEvent();
            // the levels stand in a row in the scroll view, as its layout places them, so that the d-pad moves from one to the next
            opened.AddListener(() =>
            {
                for (int i = 0; i < levels.content.childCount; i++)
                {
                    levels.content.GetChild(i).localPosition = new Vector3(100f * i, 0f, 0f);
                }
            });
            opened.AddListener(panel.FocusCurrentReward);
            Set(panel, "onContentActivatedEvent", opened);

            Panel banners = SubPanel(content, "BannerPanel");
            RectTransform bannerContent = Get<RectTransform>(banners, "content");
            Set(panel, "bannerPanel", banners);
            Set(panel, "bannerElementsContainer", bannerContent);
            Set(panel, "bannerPrefab", ButtonPrefab("BannerElement", typeof(UiPlayerBannerElement)));
            Set(panel, "bannerColorContainer", Rect(bannerContent.gameObject, "bannerColorContainer"));
            Set(panel, "bannerColorPrefab", ButtonPrefab("BannerColor", typeof(UiBannerColorElement)));
            Set(panel, "bannerSettings", BannerSettings(bannerContent));
            foreach (string banner in new[] { "playerBanner", "playerBannerSmall", "playerBannerPreview" })
            {
                Set(panel, banner, Rect(content.gameObject, banner).gameObject.AddComponent<PlayerBanner2D>());
            }
            Button bannerButton = Child<Button>(content.gameObject, "Banner");
            bannerButton.onClick.AddListener(() => banners.SetContentActive(!banners.isActive));
            panelObject.SetActive(true);

            GameObject item = new GameObject("PlayerProfileMenuItem", typeof(RectTransform), typeof(Button));
            item.transform.SetParent(menu.transform, false);
            item.SetActive(false);
            item.AddComponent<PlayerProfileMenuItem>();
            // the profile opens through its ActivateContent, which shows the experience gained since it last opened and unlocks the levels reached
            item.GetComponent<Button>().onClick.AddListener(() => panel.ActivateContent(!panel.isActive));
            item.SetActive(true);
            CreateSeasonalEvents(canvas);
        }

        /// <summary>
        /// The seasonal events of the main menu: Christmas from the first of December to the sixth of January (UTC) each winter,
        /// when the terrain material shows snow and the menu its Christmas decoration.
        /// </summary>
        private static void CreateSeasonalEvents(GameObject canvas)
        {
            GameObject managerObject = new GameObject("SeasonalEventManager");
            managerObject.SetActive(false);
            SeasonalEventManager manager = managerObject.AddComponent<SeasonalEventManager>();
            SeasonalEventShaderManager shaders = managerObject.AddComponent<SeasonalEventShaderManager>();
            Set(manager, "specialEventShaderManager", shaders);
            Set(manager, "eventMovingObjectManager", managerObject.AddComponent<SeasonalEventMovingObjectManager>());
            SeasonalEventDate[] dates = new SeasonalEventDate[ChristmasYears];
            for (int i = 0; i < dates.Length; i++)
            {
                object date = new SeasonalEventDate();
                Set(date, "startDateTime", (FirstChristmasYear + i) + "-12-01 00-00-00");
                Set(date, "endDateTime", (FirstChristmasYear + i + 1) + "-01-06 23-59-59");
                dates[i] = (SeasonalEventDate)date;
            }
            Set(manager, "seasonalEventDatas", new[] { new SeasonalEventData { seasonalEventType = SeasonalEventType.Christmas, seasonalEventDates = dates } });
            TerrainMaterial = new Material((Shader)null) { name = "Terrain" };
            MaterialAdjustments snow = new MaterialAdjustments
            {
                sharedMaterial = TerrainMaterial,
                shaderVariableName = "_SnowAmount",
                shaderAdjustmentType = ShaderAdjustmentType.Float,
                shaderFloatValue = 1f,
                controlByUserSettings = true
            };
            Set(shaders, "specialEventShaderAdjustments", new[] { new SpecialEventShaderAdjustments { seasonalEventType = SeasonalEventType.Christmas, materialAdjustments = new[] { snow } } });

            GameObject decoration = new GameObject("ChristmasDecoration", typeof(RectTransform));
            decoration.transform.SetParent(canvas.transform, false);
            decoration.SetActive(false);
            GameObject contentObject = new GameObject("ChristmasContent");
            contentObject.SetActive(false);
            SeasonalEventDependentContent content = contentObject.AddComponent<SeasonalEventDependentContent>();
            content.seasonalEventType = SeasonalEventType.Christmas;
            content.enableIfSpecialEvent = new[] { decoration };
            content.disableIfSpecialEvent = new GameObject[0];
            managerObject.SetActive(true);
            contentObject.SetActive(true);
        }

        public const int FirstChristmasYear = 2020;
        public const int ChristmasYears = 30;

        /// <summary>The terrain's shared material, whose snow the Christmas event turns on.</summary>
        public static Material TerrainMaterial { get; private set; }

        /// <summary>The meta progression's manager (its objectives and its saving) starts after the game manager has read the configuration.</summary>
        private static void CreateObjectiveManager(GameManager manager)
        {
            GameManager.onInitializationComplete -= CreateObjectiveManager;
            new GameObject("GlobalObjectiveManager").AddComponent<TerraScape.Objectives.GlobalObjectiveManager>();
        }

        /// <summary>A panel inside the profile that opens over it (the panel moves it next to itself when it starts), with its entries in its content.</summary>
        private static Panel SubPanel(RectTransform parent, string name)
        {
            GameObject panelObject = new GameObject(name, typeof(RectTransform));
            panelObject.transform.SetParent(parent, false);
            panelObject.SetActive(false);
            Panel panel = panelObject.AddComponent<Panel>();
            Set(panel, "content", Rect(panelObject, "content"));
            Set(panel, "deactivateContentAtStart", true);
            panelObject.SetActive(true);
            return panel;
        }

        /// <summary>An entry prefab that is a button itself, so that its label (the loca field) is clicked.</summary>
        private static GameObject ButtonPrefab(string name, Type element)
        {
            GameObject prefab = EngineLoop.CreatePrefab(name, typeof(RectTransform), typeof(Button), element);
            Component component = prefab.GetComponent(element);
            Button made = Get<Button>(component, "button");
            Set(component, "button", prefab.GetComponent<Button>());
            if (made != null && made.gameObject != prefab)
            {
                UnityEngine.Object.DestroyImmediate(made.gameObject);
            }
            return prefab;
        }

        /// <summary>A tab for each banner category (its button opens its container of elements), as the profile's banner editor holds them.</summary>
        private static Array BannerSettings(RectTransform parent)
        {
            Type settingType = typeof(PlayerProfilePanel).GetNestedType("BannerSetting", BindingFlags.NonPublic);
            PlayerConfig.PlayerBannerCategoryType[] types = (PlayerConfig.PlayerBannerCategoryType[])Enum.GetValues(typeof(PlayerConfig.PlayerBannerCategoryType));
            Array settings = Array.CreateInstance(settingType, types.Length - 1);
            for (int i = 1; i < types.Length; i++)
            {
                object setting = Activator.CreateInstance(settingType);
                RectTransform group = Rect(parent.gameObject, types[i].ToString());
                RectTransform container = Rect(group.gameObject, types[i] + "Container");
                ExtendedButton tab = new GameObject(types[i] + "Tab", typeof(RectTransform), typeof(ExtendedButton)).GetComponent<ExtendedButton>();
                tab.transform.SetParent(group, false);
                tab.onClick.AddListener(() => ShowOnly(parent, container));
                Set(setting, "name", types[i].ToString());
                Set(setting, "type", types[i]);
                Set(setting, "collapsibleGroup", group);
                Set(setting, "container", container);
                Set(setting, "button", tab);
                Set(setting, "rebuildElements", new System.Collections.Generic.List<RectTransform>());
                container.gameObject.SetActive(i == 1);
                settings.SetValue(setting, i - 1);
            }
            return settings;
        }

        /// <summary>A banner tab shows its category's elements and hides the others'.</summary>
        private static void ShowOnly(RectTransform parent, RectTransform container)
        {
            foreach (Transform group in parent)
            {
                foreach (Transform child in group)
                {
                    if (child.name.EndsWith("Container") && child.GetComponent<Button>() == null)
                    {
                        child.gameObject.SetActive(child == container);
                    }
                }
            }
        }
    }
}
