/*
 * Produces integer values for global stats. Two stat types are counted directly from the highscore
 * data as entries ranked Silver or better. Every other type is looked up in the objectives config,
 * and its progress is read from meta progression. GetValue picks one value by type.
 * GetConsoleString lists the two counted stats followed by every configured stat, and
 * PrintStatsToConsole sends that text to the Unity log.
 */
using static TerraScape.Configs.Objectives;
using TerraScape.Gameplay;

namespace TerraScape.Objectives
{
    public static class GlobalStatsTracker
    {
        public static int GetValue(Configs.GlobalStatType type)
        {
            if (type == Configs.GlobalStatType.ChallengeCount)
            {
                return GetChallengeCount();
            }
            else if(type == Configs.GlobalStatType.TerraCount)
            {
                return GetTerraCount();
            }
            else
            {
                // Any other type goes through the objectives config. If no stat matches, the
                // branch falls through and the method returns 0.
                GlobalStat stat = Configs.Configurations._configs.objectives.GetGlobalStatByType(type);

                if (stat != null)
                {
                    return MetaProgression.GetObjectiveData(stat.StatID, true).progress;
                }
            }

            return 0;
        }

        public static void PrintStatsToConsole()
        {
            UnityEngine.Debug.Log(GetConsoleString());
        }

        public static string GetConsoleString()
        {
            string returnValue = string.Empty;

            // Each entry takes the form "Name: value; " followed by a newline and a space, so the
            // log shows one stat per line.
            returnValue += Configs.GlobalStatType.ChallengeCount.ToString() + ": " + GetChallengeCount().ToString() + "; \n ";
            returnValue += Configs.GlobalStatType.TerraCount.ToString() + ": " + GetTerraCount().ToString() + "; \n ";

            var stats = Configs.Configurations._configs.objectives.GetAllGlobalStats();

            for (int i = 0; i < stats.Count; i++)
            {
                returnValue += stats[i].Name + ": " + MetaProgression.GetObjectiveData(stats[i].StatID, true).progress.ToString() + "; \n ";
            }

            return returnValue;
        }

        private static int GetChallengeCount()
        {
            HighscoreData highscores = GameManager.highscores;
            int count = 0;

            for (int i = 0; i < highscores.challengeDatas.Count; i++)
            {
                // A challenge counts when its ranking compares at or above Silver in the
                // MapRanking order. A Silver entry counts, and any ranking ordered below Silver
                // does not.
                if (highscores.challengeDatas[i].ranking >= Configs.MapRanking.Silver)
                {
                    count++;
                }
            }

            return count;
        }

        private static int GetTerraCount()
        {   
            HighscoreData highscores = GameManager.highscores;
            int count = 0;

            // This uses the same Silver-or-better rule as GetChallengeCount, but runs over
            // highscoreDatas instead of challengeDatas.
            for (int i = 0; i < highscores.highscoreDatas.Count; i++)
            {
                if (highscores.highscoreDatas[i].ranking >= Configs.MapRanking.Silver)
                {
                    count++;
                }
            }

            return count;
        }
    }
}
