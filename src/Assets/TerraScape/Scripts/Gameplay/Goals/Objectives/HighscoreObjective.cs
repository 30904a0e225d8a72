/*
 * Builds the description text and the medal or tier icon for a highscore objective, and decides
 * whether that objective applies to the current game. CanCreate needs a running game and an active
 * parameter. It checks the challenge parameter first, then the single-player and multiplayer terra
 * counters, and the two terra counters also need current map info. CreateDescription sends
 * Challenge mode to GetChallengeInfo, Free mode to GetTerraInfo and multiplayer modes to the plain
 * map name. Each path sets GetIconType as a side effect, so the icon only matches once the
 * description has been built. All text is localized through LocaDB in the current language.
 */
using TerraScape.GameEvents;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class HighscoreObjective : DisplayedObjective, ICanCreateGameEvent
    {
        [SerializeField]
        private ChallengeMapCounterParameter challengeMapParameter;

        [SerializeField]
        private TerraCounterParamter terraCounterParamter;

        [SerializeField]
        private MpTerraCounterParamter mpTerraCounterParamter;
        
        public override void Initialize()
        {
            // Type has to be set before CreateUiElement runs, because the UI element is picked by
            // CreateElementByType(Type).
            Type = ObjectiveType.Highscore;
            CreateUiElement();
        }

        protected override void CreateUiElement()
        {
            uiObjective = CreateElementByType(Type);
            uiObjective.Initialize(this);

        }

        public bool CanCreate()
        {
            if(Gameplay.Game.currentGame == null)
                return false;

            // Only the first active parameter in this order is asked. If several are active, the
            // later ones are ignored, and with none active the objective is not created.
            if (challengeMapParameter.Active)
            {
                return challengeMapParameter.CanCreate();
            }

            else if (terraCounterParamter.Active)
            {
                return terraCounterParamter.CanCreate() && CanCreateHighscore();
            }
            else if (mpTerraCounterParamter.Active)
            {
                return mpTerraCounterParamter.CanCreate() && CanCreateHighscore();
            }

            return false;
        }

        /// <summary>
        /// Passes only when the current game has map info, which GetTerraInfo and GetOnlyTerraName
        /// later dereference to get the localized map name.
        /// </summary>
        private bool CanCreateHighscore()
        {
            var tierData = Gameplay.GameManager.highscores.GetTierHighscoreDataForMap(Gameplay.GameData.loadedData.mapData.mapSize, Gameplay.GameData.loadedData.mapData.mapShape);
            var rankingData = Gameplay.GameManager.highscores.GetHighscoreDataForMap(Gameplay.GameData.loadedData.mapData.mapSize, Gameplay.GameData.loadedData.mapData.mapShape);

            if(Gameplay.Game.currentGame.currentMapInfo == null)
                return false;

            return true;
        }

        /// <summary>
        /// Tier data for the loaded map's size and shape comes before ranking data. When neither
        /// exists, the result falls back to the name alone with a Normal icon. Example: tier data
        /// with highscore 0 gives pre-text plus map name plus a trailing space, because a score
        /// that is not positive becomes an empty string.
        /// </summary>
        private string GetTerraInfo()
        {
            var tierData = Gameplay.GameManager.highscores.GetTierHighscoreDataForMap(Gameplay.GameData.loadedData.mapData.mapSize, Gameplay.GameData.loadedData.mapData.mapShape);
            if (tierData != null)
            {
                GetIconType = Configs.Objectives.ObjectiveIconType.Tier;

                var mapName = LocaDB.Get(Gameplay.Game.currentGame.currentMapInfo.Loca, Settings.CurrentSettings.currentLanguage);
                var highscore = tierData.highscore > 0 ? $"{tierData.highscore}" : "";

                var tierType = tierData != null ? tierData.tier : Configs.TierType.None;
                var tier = Configs.Configurations._configs.tiers.GetTierByType(tierType);
                // The tier sprite and background colour reach the UI element only when the
                // configuration has a tier for this type. The cast assumes uiObjective is a
                // UiHighscoreObjective.
                if (tier != null)
                {
                    ((UiHighscoreObjective)uiObjective).tierSprite = tier.Icon;
                    ((UiHighscoreObjective)uiObjective).tierBackgroundColor = tier.BackgroundColor;
                }

                return GetPreText() + mapName + " " + highscore;
            }

            var rankingData = Gameplay.GameManager.highscores.GetHighscoreDataForMap(Gameplay.GameData.loadedData.mapData.mapSize, Gameplay.GameData.loadedData.mapData.mapShape);
            if (rankingData != null)
            {
                // In this branch the icon follows the stored medal ranking, not a tier.
                var iconType = GetObjectiveIconType(rankingData.ranking);
                var mapName = LocaDB.Get(Gameplay.Game.currentGame.currentMapInfo.Loca, Settings.CurrentSettings.currentLanguage);
                var highscore = rankingData.highscore > 0 ? $"{rankingData.highscore}" : "";

                GetIconType = iconType;

                return GetPreText() + mapName + " " + highscore;
            }

            return GetOnlyTerraName();

        }

        private string GetMultiplayerTerra()
        {
            return GetOnlyTerraName();
        }

        private string GetOnlyTerraName()
        {
            var mapName = LocaDB.Get(Gameplay.Game.currentGame.currentMapInfo.Loca, Settings.CurrentSettings.currentLanguage);
            GetIconType = Configs.Objectives.ObjectiveIconType.Normal;
            return GetPreText() + mapName;
        }

        /// <summary>
        /// Periodic challenges take their title from the weekly or special-puzzle data and their
        /// score from meta-progression, with no pre-text. Other challenges use the challenge's
        /// localized name and stored highscore, with the pre-text in front.
        /// </summary>
        private string GetChallengeInfo()
        {
            string challengeName = string.Empty;
            string highscore = string.Empty;

            if (Gameplay.GameData.loadedData.IsPeriodicChallenge)
            {
                Gameplay.PeriodicChallenges periodicChallengeData = Gameplay.GameManager.GetPeriodicChallengesData();

                if (Gameplay.GameData.loadedData.PeriodicChallenge is Gameplay.WeeklyChallenge)
                {
                    challengeName = LocaDB.Get(periodicChallengeData.GetWeeklyTitleText(Gameplay.GameData.loadedData.PeriodicChallenge.Number), Settings.CurrentSettings.currentLanguage);
                }

                // A special puzzle uses its custom name, localized, when one is set. Otherwise it
                // uses the title text by number as returned, without a LocaDB lookup. If the
                // challenge is neither weekly nor special puzzle, challengeName stays empty and
                // the result starts with a space.
                if (Gameplay.GameData.loadedData.PeriodicChallenge is Gameplay.SpecialPuzzleChallenge specialPuzzleChallenge)
                {
                    if (string.IsNullOrEmpty(specialPuzzleChallenge.CustomChallengeName))
                        challengeName = periodicChallengeData.GetSpecialPuzzleTitleText(Gameplay.GameData.loadedData.PeriodicChallenge.Number);
                    else
                        challengeName = LocaDB.Get(specialPuzzleChallenge.CustomChallengeName, Settings.CurrentSettings.currentLanguage);
                }

                var highscoreValue = Gameplay.MetaProgression.GetData.PeriodicChallengeData.GetScore(Gameplay.GameData.loadedData.PeriodicChallenge.ID);
                highscore = highscoreValue > 0 ? $"{highscoreValue}" : string.Empty;
                // The icon comes from the challenge's own GetMapRanking for this score, so even a
                // score of 0 is ranked there instead of defaulting to Normal.
                GetIconType = GetObjectiveIconType(Gameplay.GameData.loadedData.PeriodicChallenge.GetMapRanking(highscoreValue));
                
                return challengeName + " " + highscore;
            }
            else
            {
                var challengeData = Gameplay.GameData.loadedData.challengeData;
                var challenge = Gameplay.GameManager.GetChallengeById(challengeData.challengeId);
                var highscoreData = Gameplay.GameManager.highscores.GetHighscoreDataChallenge(challengeData.challengeId);

                // Without stored highscore data, the ranking stays None (Normal icon) and the
                // score stays 0, so no number is appended.
                var medalRanking = Configs.MapRanking.None;
                int score = 0;
                if (highscoreData != null)
                {
                    score = highscoreData.highscore;
                    medalRanking = highscoreData.ranking;
                }

                var iconType = GetObjectiveIconType(medalRanking);
                GetIconType = iconType;

                return GetPreText() + LocaDB.Get(challenge.Loca, Settings.CurrentSettings.currentLanguage)
                + " " + (score > 0 ? $"{score}" : "");
            }
        }

        /// <summary>
        /// Adds a space after the localized description so it is separated from the map or
        /// challenge name. An empty descriptionID adds nothing.
        /// </summary>
        private string GetPreText()
        {
            if(!string.IsNullOrEmpty(descriptionID))
            {
                return LocaDB.Get(descriptionID, Settings.CurrentSettings.currentLanguage) + " ";
            }
            return string.Empty;
        }

        /// <summary>
        /// The title stays empty; all visible text comes from CreateDescription.
        /// </summary>
        public override string CreateTitle()
        {
            return string.Empty;
        }
        
        public override string CreateDescription()
        {
            if(Gameplay.GameData.loadedData.GetCurrentGameMode() == Gameplay.GameMode.Challenge)
            {
                return GetChallengeInfo();
            }
            else if(Gameplay.GameData.loadedData.GetCurrentGameMode() == Gameplay.GameMode.Free)
            {
                return GetTerraInfo();
            }
            else if(Gameplay.GameData.loadedData.IsCurrentGameModeMultiplayer())
            {
                return GetMultiplayerTerra();
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps each medal ranking one-to-one onto an icon type. None and any unlisted value fall
        /// back to Normal.
        /// </summary>
        private Configs.Objectives.ObjectiveIconType GetObjectiveIconType(Configs.MapRanking mapRanking)
        {
            switch(mapRanking)
            {
                case Configs.MapRanking.None:
                    return Configs.Objectives.ObjectiveIconType.Normal;
                case Configs.MapRanking.Bronze:
                    return Configs.Objectives.ObjectiveIconType.Bronze;
                case Configs.MapRanking.Silver:
                    return Configs.Objectives.ObjectiveIconType.Silver;
                case Configs.MapRanking.Gold:
                    return Configs.Objectives.ObjectiveIconType.Gold;
                default:
                    return Configs.Objectives.ObjectiveIconType.Normal;
            }
        }
    }
}
