using System;
using System.Collections;
using TerraScape.Configs;
using TerraScape.UI;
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
    }
}
