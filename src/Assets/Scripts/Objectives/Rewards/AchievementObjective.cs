using UnityEngine;
using TerraScape.Gameplay;
using UnityEngine.UI;
using TerraScape.GameEvents;

namespace TerraScape.Objectives
{
    /// <summary>
    /// Meta objective that grants a platform achievement through an UnlockAchievementReward on the
    /// same GameObject, which must be present.
    /// </summary>
    public class AchievementObjective : MetaObjective
    {
        [SerializeField, Tooltip("Will check the completion state and try to trigger the achievement (e.g. Steam) even when already done in meta.")] bool validateAchievement;

        public override void Initialize()
        {
            objectiveType = ObjectiveType.Achievement;
            base.Initialize();
        }

        protected override void OnCreateIsCompleted()
        {
            // A cheating local player never triggers the achievement, not even the forced
            // revalidation below.
            if (Game.currentGame != null && Game.currentGame.localPlayer.IsCheating)
            {
                return;
            }
            //Will run this without an active game manually. Then if it was earned already it will try to set it again ignoring the cached results. Can be usefull for 'leftovers' that then are synced.
            if ((validateAchievement && Game.currentGame == null) || MetaProgression.validateAchievementsOnInit)
            {
                GetComponent<UnlockAchievementReward>().TryUnlockAchievement();
            }
        }

        public override bool CanCreateEvent()
        {
            // Outside a game, a counter that already reached validation unlocks the achievement
            // again and returns false, so no event is created for it.
            if(validateAchievement && Game.currentGame == null)
            {
                var counter = GetComponent<ObjectiveCounter>();
                if(counter != null)
                {
                    if(counter.ReachedValidation())
                    {
                        GetComponent<UnlockAchievementReward>().TryUnlockAchievement();
                        return false;
                    }
                }
            }

            return base.CanCreateEvent();
        }
    }
}
