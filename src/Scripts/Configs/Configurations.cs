using UnityEngine;

namespace TerraScape.Configs
{
    public class Configurations : ScriptableObject
    {
        public static Configurations _configs;

        public Buildings buildings = new Buildings();
        public Decks decks = new Decks();
        public ExtraCards extraCards = new ExtraCards();
        public MergedBuildings mergedBuildings = new MergedBuildings();
        public MapFeatures mapFeatures = new MapFeatures();
        public MapBiomes mapBiomes = new MapBiomes();
        public Tiers tiers = new Tiers();
        public PlayerConfig playerConfig = new PlayerConfig();
        public BuildingPreviewSettings buildingPreviewSettings = new BuildingPreviewSettings();
        public MapMarkers markers = new MapMarkers();
        public MapInfos mapInfos = new MapInfos();
        public Objectives objectives = new Objectives();
        public RangeRewardAndLegendaryLocas rangeRewardAndLegendaryLocas = new RangeRewardAndLegendaryLocas();
        public MapTransitions mapTransitions = new MapTransitions();
        public LocaReplacementTags locaTags = new LocaReplacementTags();
        public RewardXPs rewardXPs = new RewardXPs();
        public InputIcons inputIcons = new InputIcons();
        public GameCursorIcons gameCursorIcons = new GameCursorIcons();
        public LoadingScreens loadingScreens = new LoadingScreens();
        public MapShapes mapShapes = new MapShapes();
        public Entities entities = new Entities();
        public Hints hints = new Hints();

        public void InitStaticConfigs()
        {
            _configs = this;
        }

        public void InitData()
        {
            buildings.InitData();
            decks.InitData();
            extraCards.InitData();
            mergedBuildings.InitData();
            mapFeatures.InitData();
            mapBiomes.InitData();
            objectives.InitData();
            entities.CreateCache();
        }
    }
}
