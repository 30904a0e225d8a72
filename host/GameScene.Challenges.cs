using System;
using System.Collections;
using System.Linq;
using TerraScape.Configs;
using TerraScape.UI;
using UnityEngine;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    public static partial class GameScene
    {
        /// <summary>The map rating's medals, in the order of the rankings (bronze, silver, gold): a challenge sets their points from its thresholds.</summary>
        private static void CreateChallengeRatings(GameMenu gameMenu)
        {
            MapRatingPanel mapRating = Get<MapRatingPanel>(gameMenu, "mapRatingPanel");
            IList ratings = Get<IList>(mapRating, "mapRatings");
            Type ratingType = ratings.GetType().GetGenericArguments()[0];
            foreach (MapRanking ranking in new[] { MapRanking.Bronze, MapRanking.Silver, MapRanking.Gold })
            {
                object rating = Activator.CreateInstance(ratingType, true);
                Set(rating, "name", ranking.ToString());
                Set(rating, "mapRanking", ranking);
                Set(rating, "bannerLocaId", "ui_medal_" + ranking.ToString().ToLowerInvariant());
                ratings.Add(rating);
            }
        }

        /// <summary>The challenge's name and description in the panel's hidden content, which a challenge game sets and shows.</summary>
        private static void CreateChallengeInfo(GameMenu gameMenu)
        {
            ChallengeInfoPanel panel = Get<ChallengeInfoPanel>(gameMenu, "challengeInfoPanel");
            Get<RectTransform>(panel, "content").gameObject.SetActive(false);
            PartsIntoContent(panel);
        }

        /// <summary>
        /// A challenge's medal goals under the game menu: once the game is initialized, the game-mode content of a challenge
        /// lists an element per medal of the challenge (its name and the points it needs).
        /// </summary>
        private static void CreateMedalGoals(GameMenu gameMenu)
        {
            GameObject goalsObject = new GameObject("MedalGoals", typeof(RectTransform));
            goalsObject.transform.SetParent(gameMenu.transform, false);
            goalsObject.SetActive(false);
            TerraScape.Objectives.MedalGoalsDisplayer goals = goalsObject.AddComponent<TerraScape.Objectives.MedalGoalsDisplayer>();
            RectTransform container = Ui<RectTransform>(goalsObject.transform, "medalContainer");
            container.gameObject.SetActive(false);
            Set(goals, "medalContainer", container.gameObject);
            MedalGoalElement element = UiPrefab<MedalGoalElement>("MedalGoalElement");
            GameObject[] medals = new GameObject[3];
            for (int i = 0; i < medals.Length; i++)
            {
                medals[i] = Ui<RectTransform>(element.transform, (MapRanking)(i + 1) + "Medal").gameObject;
            }
            Set(element, "medalContainers", medals);
            Set(goals, "medalPrefab", element);

            GameModeContentDisplayer modes = goalsObject.AddComponent<GameModeContentDisplayer>();
            Type contentType = typeof(GameModeContentDisplayer).GetNestedType("Content", System.Reflection.BindingFlags.NonPublic);
            object content = Activator.CreateInstance(contentType);
            Set(content, "activeModes", new[] { GameModeContentDisplayer.GameModeWrapper.GameModeWrapped.PuzzleChallenge, GameModeContentDisplayer.GameModeWrapper.GameModeWrapped.PeridicChallenge }
                .Select(mode => new GameModeContentDisplayer.GameModeWrapper { gameMode = mode }).ToArray());
            Set(content, "enabledElements", new GameObject[0]);
            Set(content, "disabledElements", new GameObject[0]);
            UnityEngine.Events.UnityEvent activated = new UnityEngine.Events.UnityEvent();
            activated.AddListener(goals.SetMedals);
            Set(content, "onActivationEvent", activated);
            Array contents = Array.CreateInstance(contentType, 1);
            contents.SetValue(content, 0);
            Set(modes, "contents", contents);
            goalsObject.SetActive(true);
        }
    }
}
