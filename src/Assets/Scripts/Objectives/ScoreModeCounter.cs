/*
 * Counts score progress for game-mode objectives, either live during a game or, outside a game,
 * from the saved highscores. During a game the value is the local player's points or, when the
 * deck parameter is active, a deck or special card count from the game stats. Without a game the
 * counter is created only when checkHighscoresScoreIfGameIsNull is set. In that case Initialize
 * caches GameManager.highscores, which GetCurrentValue needs, and ReachedCounter re-reads the
 * total on every check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using TerraScape.Loca;

namespace TerraScape.Objectives
{
    public class ScoreModeCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField] GameModeCounterParameter gameModeCounterParameter;
        [SerializeField] DeckCounterParameter optionalDeckCounterParameter;
        [SerializeField] bool checkHighscoresScoreIfGameIsNull;
        [SerializeField, Tooltip("On creation will set the progress to the current score.")] bool addExistingScoreOnCreation;

        private HighscoreData highscore;

        public string GetGroup => "Score/";

        /// <summary>
        /// highscore must be assigned before GetCurrentValue runs, because its no-game branch reads
        /// it. When addExistingScoreOnCreation is set, Progress is overwritten again with the
        /// current value, which inside a game is the live score or card count.
        /// </summary>
        public override ObjectiveCounter Initialize()
        {
            if (Game.currentGame == null && checkHighscoresScoreIfGameIsNull)
            {
                highscore = GameManager.highscores;
                Progress = GetCurrentValue();
            }
            if(addExistingScoreOnCreation)
            {
                Progress = GetCurrentValue();
            }
            return base.Initialize();
        }

        public override bool CanCreate()
        {
            if(Game.currentGame == null)
            {
                // Outside a game the counter exists only to track highscores.
                return checkHighscoresScoreIfGameIsNull;
            }
            return gameModeCounterParameter.CanCreate();
        }

        protected override int GetCurrentValue()
        {
            if(Game.currentGame != null)
            {
                if (optionalDeckCounterParameter.Active)
                {
                    if (optionalDeckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Normal)
                    {
                        return GetNormalCardCount();
                    }
                    return GetSpecialCardCount();
                }
                return Game.currentGame.localPlayer.GetCurrentPoints();
            }
            else if(checkHighscoresScoreIfGameIsNull)   //If for some reason the player makes a new highscore before opening this map by accident it will still be tracked.
            {
                // Sums every mode highscore and every tier highscore, then keeps the larger of
                // that sum and the stored progress, so progress never shrinks. E.g. highscores of
                // 120 and 80 plus a tier highscore of 50 give 250; with Progress at 300 the result
                // stays 300.
                int bestScore = 0;
                for (int i = 0; i < highscore.highscoreDatas.Count; i++)
                {
                    bestScore += highscore.highscoreDatas[i].highscore;
                }
                for (int i = 0; i < highscore.tierHighscoreDatas.Count; i++)
                {
                    bestScore += highscore.tierHighscoreDatas[i].highscore;
                }
                return Mathf.Max(bestScore, Progress);
            }
            // Reached only when no game is running and highscore tracking is off.
            return 0;
        }

        public override bool ReachedCounter()
        {
            // Outside a game, progress is refreshed from the highscores before the comparison
            // instead of going through the base check.
            if (Game.currentGame == null && checkHighscoresScoreIfGameIsNull)
            {
                Progress = GetCurrentValue();
                return Progress >= requiredAmount;
            }

            return base.ReachedCounter();
        }

        /// <summary>
        /// Returns the count of the first built-extra entry that matches the configured special
        /// card type, or 0 when none match or the list is missing or empty.
        /// </summary>
        private int GetSpecialCardCount()
        {
            if(Game.currentGame != null)
            {
                var gameStats = Game.currentGame.localPlayer.GetGameStats();
                if (gameStats.builtExtras == null || gameStats.builtExtras.Count == 0)
                {
                    return 0;
                }
                for (int i = 0; i < gameStats.builtExtras.Count; i++)
                {
                    if (gameStats.builtExtras[i].extraType == optionalDeckCounterParameter.GetExtraCardType)
                    {
                        return gameStats.builtExtras[i].count;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Looks up the first drawn-deck entry that matches the configured deck type and returns
        /// its overall points when UseOverallPoints is set, otherwise its count; no match gives 0.
        /// </summary>
        private int GetNormalCardCount()
        {
            if(Game.currentGame != null)
            {
                var gameStats = Game.currentGame.localPlayer.GetGameStats();
                for (int i = 0; i < gameStats.drawnDecks.Count; i++)
                {
                    if (gameStats.drawnDecks[i].deckType == optionalDeckCounterParameter.GetDeckType)
                    {
                        if (optionalDeckCounterParameter.UseOverallPoints)
                        {
                            return gameStats.drawnDecks[i].overallPoints;
                        }
                        return gameStats.drawnDecks[i].count;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds a styled deck or special card tag to the base tags when the deck parameter is
        /// active.
        /// </summary>
        public override List<LocaTag> GetLocaTags()
        {
            var baseLoca = base.GetLocaTags();
            if (optionalDeckCounterParameter.Active)
            {
                if (optionalDeckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Normal)
                {
                    string deckLoca = Configurations._configs.decks.GetDeckByType(optionalDeckCounterParameter.GetDeckType).DeckLoca;
                    baseLoca.Add(LocaTags.CreateLocaTagStyle(deckLoca, LocaTagType.DeckStyle));
                }
                else if (optionalDeckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Special)
                {
                    string extraCard = Configurations._configs.extraCards.GetExtraByType(optionalDeckCounterParameter.GetExtraCardType).CardLoca;
                    baseLoca.Add(LocaTags.CreateLocaTagStyle(extraCard, LocaTagType.SpecialCardStyle));
                }
            }
            return baseLoca;
        }
    }
}
