using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Objectives;
using TerraScape.PlayerProfile;
using UnityEngine;

namespace TerraScape.Host
{
    /// <summary>The objective prefabs of the configuration's quests, map goal, achievement, statistics and the in-game highscore lines.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The prefabs of the settings still without one: the quest chain Builder I (5 buildings placed, 50 experience, then Builder II,
        /// 15 buildings, 100 experience); the quests Keeper (once a keep was upgraded: the keep at level 2 in a game, the title Ruler),
        /// Merger (once the sawmill was merged and Builder I done: 3 merged buildings) and Land Shaper (once a special card was played:
        /// 3 Raise Elevation cards); Medieval (its deck unlocked), Forester (every building of the Forest deck placed in a game) and
        /// First Tier (a map's first tier reached), 50 experience each; Champion (once a map has gold: 2 gold maps), Challenger (once a
        /// challenge has a medal: 3 challenges with medals) and Challenge Master (once a challenge has gold: 3 gold challenges), 200 each;
        /// All-Rounder (Builder I and Keeper completed: 100 experience, a banner pattern, the Raise Elevation card, a special card slot and
        /// the Tree, Forest and Village variants) and Goldsmith (once Builder II is done: a building placed for gold-quality points unlocks the Lumberjack in that game);
        /// the unlocks of player levels 2, 3 and 5 (once the level is reached: the titles and banner elements whose UnlockID names them);
        /// the achievement of the first challenge started; on Medium Full Land its goal told in the objective dialog, the map goal of 5 buildings (5 trees and a Raise Elevation
        /// card), which then opens the map goal of 10 more buildings that scores 25 points, wins the map and says so in the dialog, the map goal of clearing no more than 7 forests (each forest under or, for a keep, beside a building or under a special card), whose eighth loses the map and says so; the requirement of a keep upgrade, which while unmet holds back the map rating's new rating and the points win of challenges and multiplayer games (not the map goals' win or loss), and once met opens the map rating and brings 10 points, and the map goal kept over games of 30 buildings there (100 experience),
        /// whose completion is an achievement; the achievements, written to Steam, of the first
        /// keep upgrade, the first game started, the first game finished, the first map goal won, 100 points scored (over all games),
        /// player level 5, the multiplayer screen opened, all of Full Land's map goals met, a gold medal, medals worth 3 in all,
        /// 20 trees placed (over all games), a building placed for gold-quality points, a demolition by a special card, a feature
        /// destroyed, 300 points scored in games, a game played at Christmas 2026, the goal dialog closed, an object clicked, a building destroyed and 20
        /// points in a challenge; the statistics of played special cards (Raise Elevation) and of the gold medals of the maps
        /// and of the challenges; the map's highscore line of a single player game and the map's name line of a multiplayer game.
        /// </summary>
        private static void CreateContentObjectivePrefabs()
        {
            foreach (GameEventSetting setting in configurations.objectives.GetAllSettings())
            {
                if (setting.Prefab != null)
                {
                    continue;
                }
                GameObject prefab;
                switch (setting.ID)
                {
                    case "quest_builder_1":
                    case "quest_builder_2":
                        bool first = setting.ID == "quest_builder_1";
                        prefab = ObjectivePrefab(setting, typeof(QuestObjective), ObjectiveType.Quest, typeof(PlaceBuildingCounter), typeof(PlayerExperienceReward));
                        QuestObjective quest = prefab.GetComponent<QuestObjective>();
                        Set(quest, first ? "followUpQuestID" : "previousQuestID", first ? "quest_builder_2" : "quest_builder_1");
                        Set(quest, "showInObjectivePanel", true);
                        Set(quest, "orderNumber", first ? 1 : 2);
                        PlaceBuildings(prefab, first ? 5 : 15);
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "experience", first ? 50 : 100);
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "theme", ThemeType.Default);
                        break;
                    case "quest_keeper":
                        prefab = ObjectivePrefab(setting, typeof(QuestObjective), ObjectiveType.Quest, typeof(KeepLevelCounter), typeof(UpgradeKeepCondition), typeof(UnlockPlayerTitleReward), typeof(PlayerExperienceReward));
                        Set(prefab.GetComponent<KeepLevelCounter>(), "terraCounterParamter", new TerraCounterParamter());
                        Set(prefab.GetComponent<KeepLevelCounter>(), "exactKeepLevel", true);
                        Set(prefab.GetComponent<KeepLevelCounter>(), "requiredAmount", 2);
                        Set(prefab.GetComponent<UpgradeKeepCondition>(), "requiredAmount", 1);
                        prefab.GetComponent<UnlockPlayerTitleReward>().TitleID = "ruler";
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "experience", 150);
                        Set(prefab.GetComponent<QuestObjective>(), "showInObjectivePanel", true);
                        break;
                    case "quest_merger":
                        prefab = ObjectivePrefab(setting, typeof(QuestObjective), ObjectiveType.Quest, typeof(MergedBuildingCounter), typeof(MergeBuildingFirstTimeCondition), typeof(CompleteSpecificQuestCondition), typeof(PlayerExperienceReward));
                        MergedBuildingCounter merged = prefab.GetComponent<MergedBuildingCounter>();
                        Set(merged, "mergedBuildingParameter", new MergedBuildingCounterParameter());
                        Set(merged, "optionalTerraCounterParameter", new TerraCounterParamter());
                        Set(merged, "optionalChallengeMapParameter", new ChallengeMapCounterParameter());
                        Set(merged, "countingType", MergedBuildingCounter.CountingType.NewlyPlaced);
                        Set(merged, "requiredAmount", 3);
                        Set(prefab.GetComponent<MergeBuildingFirstTimeCondition>(), "objectiveID", "glossary_merged_building_sawmill");
                        Set(prefab.GetComponent<CompleteSpecificQuestCondition>(), "questID", "quest_builder_1");
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "experience", 100);
                        Set(prefab.GetComponent<QuestObjective>(), "showInObjectivePanel", true);
                        break;
                    case "quest_shaper":
                        prefab = ObjectivePrefab(setting, typeof(QuestObjective), ObjectiveType.Quest, typeof(SpecialCardCounter), typeof(PlayedSpecialCardsCondition), typeof(PlayerExperienceReward));
                        Set(prefab.GetComponent<SpecialCardCounter>(), "extraCardType", ExtraCardType.RaiseElevation);
                        Set(prefab.GetComponent<SpecialCardCounter>(), "requiredAmount", 3);
                        Set(prefab.GetComponent<PlayedSpecialCardsCondition>(), "requiredAmount", 1);
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "experience", 100);
                        Set(prefab.GetComponent<QuestObjective>(), "showInObjectivePanel", true);
                        break;
                    case "quest_medieval":
                    case "quest_forester":
                    case "quest_tier":
                        Type counterType = setting.ID == "quest_medieval" ? typeof(DeckCounter) : setting.ID == "quest_forester" ? typeof(PlaceBuildingTypeCounter) : typeof(ReachTierCounter);
                        prefab = ObjectivePrefab(setting, typeof(QuestObjective), ObjectiveType.Quest, counterType, typeof(PlayerExperienceReward));
                        DeckCounterParameter deck = new DeckCounterParameter { Active = true };
                        Set(deck, "deckType", setting.ID == "quest_medieval" ? DeckType.Medieval : DeckType.Forest);
                        Set(deck, "deckCount", setting.ID == "quest_medieval" ? DeckCounterParameter.DeckCount.Unlocked : DeckCounterParameter.DeckCount.AllFromDeckPlaced);
                        if (setting.ID == "quest_medieval")
                        {
                            Set(prefab.GetComponent<DeckCounter>(), "config", deck);
                        }
                        else if (setting.ID == "quest_forester")
                        {
                            Set(prefab.GetComponent<PlaceBuildingTypeCounter>(), "deckCounterParameter", deck);
                            Set(prefab.GetComponent<PlaceBuildingTypeCounter>(), "optionalTerraMapParameter", new TerraCounterParamter());
                        }
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "experience", 50);
                        Set(prefab.GetComponent<QuestObjective>(), "showInObjectivePanel", true);
                        break;
                    case "quest_champion":
                    case "quest_challenger":
                    case "quest_challenge_master":
                        bool onMaps = setting.ID == "quest_champion";
                        Type[] gates = onMaps ? new[] { typeof(EarnGoldMedalsInScapeMode), typeof(CompleteScapeModeTerrasCondition) } : setting.ID == "quest_challenger" ? new[] { typeof(CompleteChallengeMapsCondition) } : new[] { typeof(EarnGoldMedalChallengeMapsCondition) };
                        prefab = ObjectivePrefab(setting, typeof(QuestObjective), ObjectiveType.Quest, typeof(HighscoreMedalCounter), typeof(PlayerExperienceReward));
                        foreach (Type gate in gates)
                        {
                            Set(prefab.AddComponent(gate), "requiredAmount", 1);
                        }
                        if (onMaps)
                        {
                            Set(prefab.GetComponent<CompleteScapeModeTerrasCondition>(), "mapRanking", MapRanking.Gold);
                        }
                        else if (setting.ID == "quest_challenger")
                        {
                            Set(prefab.GetComponent<CompleteChallengeMapsCondition>(), "mapRanking", MapRanking.Bronze);
                        }
                        HighscoreMedalCounter questMedals = prefab.GetComponent<HighscoreMedalCounter>();
                        Set(questMedals, "mapRanking", setting.ID == "quest_challenger" ? MapRanking.Bronze : MapRanking.Gold);
                        Set(questMedals, "requiredAmount", onMaps ? 2 : 3);
                        Set(questMedals, "optionalTerraCounterParameter", new TerraCounterParamter { Active = onMaps });
                        ChallengeMapCounterParameter anyChallenge = new ChallengeMapCounterParameter { Active = !onMaps };
                        Set(anyChallenge, "mapCounterType", ChallengeMapCounterParameter.MapCounterType.Any);
                        Set(questMedals, "optionalChallengeMapParameter", anyChallenge);
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "experience", 200);
                        break;
                    case "achievement_first_challenge":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(StartGameModeCounter), typeof(ChallengeMapCondition), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<StartGameModeCounter>(), "gameModeCounterParameter", new GameModeCounterParameter());
                        ChallengeMapCounterParameter challenge = new ChallengeMapCounterParameter { Active = true };
                        Set(challenge, "mapCounterType", ChallengeMapCounterParameter.MapCounterType.Any);
                        Set(prefab.GetComponent<ChallengeMapCondition>(), "activeChallenge", challenge);
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_FIRST_CHALLENGE");
                        break;
                    case "mapgoal_fullland_first":
                        prefab = ObjectivePrefab(setting, typeof(MapGoalObjective), ObjectiveType.MapGoal, typeof(PlaceBuildingCounter), typeof(SessionBuildingReward), typeof(SessionSpecialCardReward), typeof(CreateMapGoalCompletion));
                        Set(prefab.GetComponent<PlaceBuildingCounter>(), "optionalTerraMapParameter", FullLand());
                        PlaceBuildings(prefab, 5);
                        Set(prefab.GetComponent<SessionBuildingReward>(), "buildingType", BuildingType.Tree);
                        Set(prefab.GetComponent<SessionBuildingReward>(), "amount", 5);
                        Set(prefab.GetComponent<SessionSpecialCardReward>(), "extraCardType", ExtraCardType.RaiseElevation);
                        Set(prefab.GetComponent<CreateMapGoalCompletion>(), "mapGoalObjective", null);
                        Set(prefab.GetComponent<CreateMapGoalCompletion>(), "mapGoalID", "mapgoal_fullland_buildings");
                        break;
                    case "mapgoal_fullland_buildings":
                        prefab = ObjectivePrefab(setting, typeof(MapGoalObjective), ObjectiveType.MapGoal, typeof(PlaceBuildingCounter), typeof(CompletedMapGoalsCondition), typeof(SessionScoreReward), typeof(SetGameOverStateCompletion), typeof(ShowDialogPanelCompletion));
                        Set(prefab.GetComponent<CompletedMapGoalsCondition>(), "mapGoalObjectives", new[] { configurations.objectives.GetSettingByID("mapgoal_fullland_first").Prefab.GetComponent<MapGoalObjective>() });
                        Set(prefab.GetComponent<ShowDialogPanelCompletion>(), "locaId", "mapgoal_fullland_buildings_won");
                        Set(prefab.GetComponent<SessionScoreReward>(), "amount", 25);
                        Set(prefab.GetComponent<PlaceBuildingCounter>(), "optionalTerraMapParameter", FullLand());
                        PlaceBuildings(prefab, 10);
                        Set(prefab.GetComponent<SetGameOverStateCompletion>(), "gameOverState", GameOverState.ScenarioJustWon);
                        break;
                    case "quest_all_rounder":
                        prefab = ObjectivePrefab(setting, typeof(QuestObjective), ObjectiveType.Quest, typeof(CompletedObjectivesCounter), typeof(PlayerExperienceReward), typeof(UnlockPlayerBannerReward), typeof(UnlockSpecialCardReward), typeof(UnlockSpecialCardSlotReward), typeof(UnlockBuildingVariantReward), typeof(UnlockFeatureVariantReward), typeof(UnlockMergedBuildingVariantReward));
                        CompletedObjectivesCounter completed = prefab.GetComponent<CompletedObjectivesCounter>();
                        Set(completed, "objectiveIDs", new System.Collections.Generic.List<string> { "quest_builder_1", "quest_keeper" });
                        Set(completed, "optionalTerraCounterParameter", new TerraCounterParamter());
                        Set(completed, "optionalChallengeMapCounterParameter", new ChallengeMapCounterParameter());
                        Set(completed, "requiredAmount", 2);
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "experience", 100);
                        prefab.GetComponent<UnlockPlayerBannerReward>().CategoryType = PlayerConfig.PlayerBannerCategoryType.Pattern;
                        prefab.GetComponent<UnlockPlayerBannerReward>().BannerID = "47ed03e5-7b7b-5760-ae53-5b4251af0479";
                        prefab.GetComponent<UnlockSpecialCardReward>().ExtraCardType = ExtraCardType.RaiseElevation;
                        prefab.GetComponent<UnlockBuildingVariantReward>().BuildingType = BuildingType.Tree;
                        prefab.GetComponent<UnlockFeatureVariantReward>().Feature = HexCellFeature.Forest;
                        prefab.GetComponent<UnlockMergedBuildingVariantReward>().MergedBuildingType = MergedBuildingType.Village;
                        Set(prefab.GetComponent<QuestObjective>(), "showInObjectivePanel", true);
                        break;
                    case "quest_goldsmith":
                        prefab = ObjectivePrefab(setting, typeof(QuestObjective), ObjectiveType.Quest, typeof(BuiltBuildingsQualityCounter), typeof(CompleteSpecificQuestCondition), typeof(SessionUnlockBuildingReward), typeof(PlayerExperienceReward));
                        Set(prefab.GetComponent<BuiltBuildingsQualityCounter>(), "terraCounterParameter", new TerraCounterParamter[0]);
                        Set(prefab.GetComponent<BuiltBuildingsQualityCounter>(), "requiredAmount", 1);
                        Set(prefab.GetComponent<CompleteSpecificQuestCondition>(), "questID", "quest_builder_2");
                        Set(prefab.GetComponent<SessionUnlockBuildingReward>(), "buildingType", BuildingType.Lumberjack);
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "experience", 50);
                        Set(prefab.GetComponent<QuestObjective>(), "showInObjectivePanel", true);
                        break;
                    case "achievement_read_goal":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(CloseDialogCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_READ_GOAL");
                        break;
                    case "achievement_destroy_building":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(DestroyBuildingCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<DestroyBuildingCounter>(), "buildingCounterParameter", new BuildingCounterParameter());
                        Set(prefab.GetComponent<DestroyBuildingCounter>(), "optionalTerraCounterParameter", new TerraCounterParamter());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_DESTROY_BUILDING");
                        break;
                    case "achievement_click_object":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(ClickedObjectCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<ClickedObjectCounter>(), "objectCounterParameter", new ObjectCounterParameter());
                        Set(prefab.GetComponent<ClickedObjectCounter>(), "optionalTerraCounterParameter", new TerraCounterParamter());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_CLICK_OBJECT");
                        break;
                    case "achievement_challenge_score":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(ScoreChallengeMapCounter), typeof(UnlockAchievementReward));
                        ChallengeMapCounterParameter scoredChallenge = new ChallengeMapCounterParameter { Active = true };
                        Set(scoredChallenge, "mapCounterType", ChallengeMapCounterParameter.MapCounterType.Any);
                        Set(prefab.GetComponent<ScoreChallengeMapCounter>(), "challengeMapParameter", scoredChallenge);
                        Set(prefab.GetComponent<ScoreChallengeMapCounter>(), "optionalDeckCounterParameter", new DeckCounterParameter());
                        Set(prefab.GetComponent<ScoreChallengeMapCounter>(), "optionalBuildingCounterParameter", new BuildingCounterParameter());
                        Set(prefab.GetComponent<ScoreChallengeMapCounter>(), "requiredAmount", 20);
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_CHALLENGE_SCORE");
                        break;
                    case "mapgoal_fullland_forests":
                        prefab = ObjectivePrefab(setting, typeof(MapGoalObjective), ObjectiveType.MapGoal, typeof(TerraMapCondition), typeof(RemoveFeatureCounter), typeof(SetGameOverStateCompletion), typeof(ShowDialogPanelCompletion));
                        TerraMapCondition.TerraMapChecker forests = new TerraMapCondition.TerraMapChecker();
                        Set(forests, "mode", TerraMapCondition.Mode.SpecificMap);
                        Set(forests, "mapID", "map_medium_fullland");
                        Set(prefab.GetComponent<TerraMapCondition>(), "activeTerra", forests);
                        FeatureCounterParameter forest = new FeatureCounterParameter();
                        Set(forest, "destroyedFeatureType", HexCellFeature.Forest);
                        Set(prefab.GetComponent<RemoveFeatureCounter>(), "featureCounterParameter", forest);
                        Set(prefab.GetComponent<RemoveFeatureCounter>(), "failObjectiveOnCompletion", true);
                        Set(prefab.GetComponent<RemoveFeatureCounter>(), "requiredAmount", 8);
                        Set(prefab.GetComponent<SetGameOverStateCompletion>(), "gameOverState", GameOverState.SPLost);
                        Set(prefab.GetComponent<ShowDialogPanelCompletion>(), "locaId", "mapgoal_fullland_forests_lost");
                        break;
                    case "mapgoal_fullland_intro":
                        prefab = ObjectivePrefab(setting, typeof(DescriptiveMapGoalObjective), ObjectiveType.Descriptive, typeof(TerraMapCondition), typeof(ShowDialogPanelCreation));
                        TerraMapCondition.TerraMapChecker map = new TerraMapCondition.TerraMapChecker();
                        Set(map, "mode", TerraMapCondition.Mode.SpecificMap);
                        Set(map, "mapID", "map_medium_fullland");
                        Set(prefab.GetComponent<TerraMapCondition>(), "activeTerra", map);
                        Set(prefab.GetComponent<DescriptiveMapGoalObjective>(), "descriptionID", "goal_map_medium_fullland");
                        Set(prefab.GetComponent<DescriptiveMapGoalObjective>(), "challengeMapParameter", new ChallengeMapCounterParameter());
                        Set(prefab.GetComponent<DescriptiveMapGoalObjective>(), "terraCounterParamter", FullLand());
                        Set(prefab.GetComponent<ShowDialogPanelCreation>(), "locaId", "goal_map_medium_fullland");
                        break;
                    case "mapreq_fullland_keep":
                        prefab = ObjectivePrefab(setting, typeof(MapGoalRequirementObjective), ObjectiveType.MapRequirement, typeof(KeepLevelCounter), typeof(SessionScoreReward));
                        Set(prefab.GetComponent<MapGoalRequirementObjective>(), "mapGoalRequirementType", MapGoalRequirementType.Win);
                        Set(prefab.GetComponent<SessionScoreReward>(), "amount", 10);
                        Set(prefab.GetComponent<SessionScoreReward>(), "displayType", CompletionDisplayType.Score);
                        Set(prefab.GetComponent<KeepLevelCounter>(), "terraCounterParamter", FullLand());
                        Set(prefab.GetComponent<KeepLevelCounter>(), "exactKeepLevel", true);
                        break;
                    case "unlockgoal_fullland":
                        prefab = ObjectivePrefab(setting, typeof(UnlockMapGoalObjective), ObjectiveType.Unlock, typeof(PlaceBuildingCounter), typeof(PlayerExperienceReward));
                        Set(prefab.GetComponent<PlaceBuildingCounter>(), "optionalTerraMapParameter", FullLand());
                        PlaceBuildings(prefab, 30);
                        Set(prefab.GetComponent<PlayerExperienceReward>(), "experience", 100);
                        break;
                    case "unlock_level_2":
                    case "unlock_level_3":
                    case "unlock_level_5":
                        prefab = ObjectivePrefab(setting, typeof(UnlockObjective), ObjectiveType.Unlock, typeof(PlayerLevelCounter));
                        PlayerConfig player = configurations.playerConfig;
                        Set(prefab.GetComponent<PlayerLevelCounter>(), "requiredAmount", player.levels.Find(l => l.UnlockID == setting.ID).Level);
                        foreach (PlayerConfig.PlayerTitleConfig title in player.titles.FindAll(t => t.UnlockID == setting.ID))
                        {
                            prefab.AddComponent<UnlockPlayerTitleReward>().TitleID = title.ID;
                        }
                        foreach (PlayerConfig.PlayerBannerCategory category in player.bannerCategories)
                        {
                            foreach (PlayerConfig.PlayerBannerConfig banner in category.PlayerBannerConfigs.FindAll(b => b.UnlockID == setting.ID))
                            {
                                UnlockPlayerBannerReward reward = prefab.AddComponent<UnlockPlayerBannerReward>();
                                reward.CategoryType = category.Type;
                                reward.BannerID = banner.ID;
                            }
                        }
                        break;
                    case "achievement_fullland":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(UnlockTerraMapGoalCounter), typeof(UnlockAchievementReward));
                        prefab.GetComponent<UnlockTerraMapGoalCounter>().TerraGoalIds = new System.Collections.Generic.List<string> { "unlockgoal_fullland" };
                        Set(prefab.GetComponent<UnlockTerraMapGoalCounter>(), "terraCounterParameter", FullLand());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_FULLLAND");
                        break;
                    case "achievement_multiplayer_screen":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(OpenMultiplayerScreenCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_MULTIPLAYER_SCREEN");
                        break;
                    case "achievement_all_fullland_goals":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(AllMapGoalsCompletedCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<AllMapGoalsCompletedCounter>(), "terraCounterParamter", FullLand());
                        Set(prefab.GetComponent<AllMapGoalsCompletedCounter>(), "mapGoalObjectives", new[] { configurations.objectives.GetSettingByID("mapgoal_fullland_first").Prefab.GetComponent<MapGoalObjective>(), configurations.objectives.GetSettingByID("mapgoal_fullland_buildings").Prefab.GetComponent<MapGoalObjective>() });
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_ALL_GOALS");
                        break;
                    case "achievement_gold_medal":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(MedalCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<MedalCounter>(), "mapRanking", MapRanking.Gold);
                        Set(prefab.GetComponent<MedalCounter>(), "optionalTerraCounterParameter", new TerraCounterParamter());
                        Set(prefab.GetComponent<MedalCounter>(), "optionalChallengeMapParameter", new ChallengeMapCounterParameter());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_GOLD_MEDAL");
                        break;
                    case "achievement_medals":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(GlobalHighscoreMedalCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<GlobalHighscoreMedalCounter>(), "requiredAmount", 3);
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_MEDALS");
                        break;
                    case "achievement_trees_20":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(BuildingCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<BuildingCounter>(), "buildingType", BuildingType.Tree);
                        Set(prefab.GetComponent<BuildingCounter>(), "requiredAmount", 20);
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_TREES_20");
                        break;
                    case "achievement_gold_building":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(BuildingPointsQualityCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<BuildingPointsQualityCounter>(), "optionalTerraCounterParameter", new TerraCounterParamter());
                        Set(prefab.GetComponent<BuildingPointsQualityCounter>(), "optionalChallengeMapParameter", new ChallengeMapCounterParameter());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_GOLD_BUILDING");
                        break;
                    case "achievement_demolish":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(DemolishCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<DemolishCounter>(), "optionalTerraCounterParameter", new TerraCounterParamter());
                        Set(prefab.GetComponent<DemolishCounter>(), "demolishType", Enum.Parse(typeof(DemolishCounter).GetNestedType("DemolishType", System.Reflection.BindingFlags.NonPublic), "All"));
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_DEMOLISH");
                        break;
                    case "achievement_destroy_feature":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(DestroyFeatureCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<DestroyFeatureCounter>(), "featureCounterParameter", new FeatureCounterParameter());
                        Set(prefab.GetComponent<DestroyFeatureCounter>(), "optionalTerraCounterParameter", new TerraCounterParamter());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_DESTROY_FEATURE");
                        break;
                    case "achievement_score_300":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(ScoreModeCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<ScoreModeCounter>(), "gameModeCounterParameter", new GameModeCounterParameter());
                        Set(prefab.GetComponent<ScoreModeCounter>(), "optionalDeckCounterParameter", new DeckCounterParameter());
                        Set(prefab.GetComponent<ScoreModeCounter>(), "requiredAmount", 300);
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_SCORE_300");
                        break;
                    case "achievement_christmas":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(WithinDateTimeRangeCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<WithinDateTimeRangeCounter>(), "startDate", "2026-12-01 00-00-00");
                        Set(prefab.GetComponent<WithinDateTimeRangeCounter>(), "endDate", "2027-01-06 23-59-59");
                        Set(prefab.GetComponent<WithinDateTimeRangeCounter>(), "optionalTerraCounterParameter", new TerraCounterParamter());
                        Set(prefab.GetComponent<WithinDateTimeRangeCounter>(), "optionalChallengeMapParameter", new ChallengeMapCounterParameter());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_CHRISTMAS_2026");
                        break;
                    case "achievement_upgrade_keep":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(KeepLevelCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<KeepLevelCounter>(), "terraCounterParamter", new TerraCounterParamter());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_UPGRADE_KEEP");
                        break;
                    case "achievement_first_game":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(StartGameModeCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<StartGameModeCounter>(), "gameModeCounterParameter", new GameModeCounterParameter());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_FIRST_GAME");
                        break;
                    case "achievement_finish_game":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(FinishGameModeCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<FinishGameModeCounter>(), "gameModeCounterParameter", new GameModeCounterParameter());
                        Set(prefab.GetComponent<FinishGameModeCounter>(), "gameOverStates", new System.Collections.Generic.List<GameOverState> { GameOverState.SPCannotBuildWon, GameOverState.SPMapFullWon, GameOverState.SPWon, GameOverState.SPLost, GameOverState.ScenarioJustWon });
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_FINISH_GAME");
                        break;
                    case "achievement_win_scenario":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(GameOverStateCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<GameOverStateCounter>(), "gameOverState", GameOverState.ScenarioJustWon);
                        Set(prefab.GetComponent<GameOverStateCounter>(), "terraCounterParamter", new TerraCounterParamter());
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_WIN_SCENARIO");
                        break;
                    case "achievement_score_100":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(ScoreTerraCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<ScoreTerraCounter>(), "terraMapParameter", new TerraCounterParamter());
                        Set(prefab.GetComponent<ScoreTerraCounter>(), "optionalDeckCounterParameter", new DeckCounterParameter());
                        Set(prefab.GetComponent<ScoreTerraCounter>(), "requiredAmount", 100);
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_SCORE_100");
                        break;
                    case "achievement_level_5":
                        prefab = ObjectivePrefab(setting, typeof(AchievementObjective), ObjectiveType.Achievement, typeof(PlayerLevelCounter), typeof(UnlockAchievementReward));
                        Set(prefab.GetComponent<PlayerLevelCounter>(), "requiredAmount", 5);
                        Set(prefab.GetComponent<UnlockAchievementReward>(), "achievementID", "ACH_LEVEL_5");
                        break;
                    case "globalstat_playedspecialcard":
                        prefab = ObjectivePrefab(setting, typeof(GlobalStatObjective), ObjectiveType.GlobalStat, typeof(SpecialCardCounter));
                        Set(prefab.GetComponent<SpecialCardCounter>(), "extraCardType", ExtraCardType.RaiseElevation);
                        Set(prefab.GetComponent<SpecialCardCounter>(), "requiredAmount", int.MaxValue);
                        Set(prefab.GetComponent<GlobalStatObjective>(), "globalStatType", GlobalStatType.PlayedSpecialCard);
                        break;
                    case "globalstat_totalgoldscapemoderanking":
                    case "globalstat_totalgoldchallengemapranking":
                        bool maps = setting.ID == "globalstat_totalgoldscapemoderanking";
                        prefab = ObjectivePrefab(setting, typeof(GlobalStatObjective), ObjectiveType.GlobalStat, typeof(HighscoreMedalCounter));
                        HighscoreMedalCounter medals = prefab.GetComponent<HighscoreMedalCounter>();
                        Set(medals, "mapRanking", MapRanking.Gold);
                        Set(medals, "requiredAmount", int.MaxValue);
                        Set(medals, "optionalTerraCounterParameter", new TerraCounterParamter { Active = maps });
                        Set(medals, "optionalChallengeMapParameter", new ChallengeMapCounterParameter { Active = !maps });
                        Set(prefab.GetComponent<GlobalStatObjective>(), "globalStatType", maps ? GlobalStatType.TotalGoldScapeModeRanking : GlobalStatType.TotalGoldChallengeMapRanking);
                        break;
                    case "highscore_map":
                    case "terraname_multiplayer":
                        bool highscore = setting.ID == "highscore_map";
                        prefab = ObjectivePrefab(setting, highscore ? typeof(HighscoreObjective) : typeof(TerraNameObjective), ObjectiveType.Highscore);
                        Component objective = prefab.GetComponent<DisplayedObjective>();
                        Set(objective, "terraCounterParamter", new TerraCounterParamter { Active = highscore });
                        Set(objective, "challengeMapParameter", new ChallengeMapCounterParameter());
                        Set(objective, "mpTerraCounterParamter", new MpTerraCounterParamter { Active = !highscore });
                        break;
                    default:
                        continue;
                }
                setting.Prefab = prefab;
            }
        }

        /// <summary>An objective of the type with its id, texts (the setting's id with _title and _description), its counter and completions, and the panels' own entry prefabs.</summary>
        private static GameObject ObjectivePrefab(GameEventSetting setting, Type objectiveType, ObjectiveType type, params Type[] parts)
        {
            Type[] components = new Type[parts.Length + 1];
            components[0] = objectiveType;
            parts.CopyTo(components, 1);
            GameObject prefab = EngineLoop.CreatePrefab(setting.GetName, components);
            BaseObjective objective = prefab.GetComponent<BaseObjective>();
            Set(objective, "id", setting.ID);
            Set(objective, "objectiveType", type);
            Set(objective, "titleID", setting.ID + "_title");
            Set(objective, "descriptionID", setting.ID + "_description");
            Set(objective, "customUiPrefab", null);
            Set(objective, "customMainMenuUiPrefab", null);
            return prefab;
        }

        /// <summary>The prefab's counter of placed buildings of any type up to the amount (on any map unless its map parameter is set).</summary>
        private static void PlaceBuildings(GameObject prefab, int amount)
        {
            PlaceBuildingCounter counter = prefab.GetComponent<PlaceBuildingCounter>();
            Set(counter, "buildingCounterParameter", new BuildingCounterParameter());
            if (Get<TerraCounterParamter>(counter, "optionalTerraMapParameter") == null)
            {
                Set(counter, "optionalTerraMapParameter", new TerraCounterParamter());
            }
            Set(counter, "requiredAmount", amount);
        }

        /// <summary>The maps parameter of Medium Full Land alone.</summary>
        private static TerraCounterParamter FullLand()
        {
            TerraCounterParamter fullLand = new TerraCounterParamter { Active = true, mapSize = MapSize.MEDIUM, mapShape = MapShape.FullLand };
            Set(fullLand, "mapCounterType", Option.Specific);
            return fullLand;
        }
    }
}
