/*
 * Meta objective that only sets its type to Unlock before the base initialization runs.
 */
using TerraScape.Audio;
using TerraScape.GameEvents;
using static TerraScape.Configs.Objectives;

namespace TerraScape.Objectives
{
    public class UnlockObjective : MetaObjective
    {
        public override void Initialize()
        {
            this.objectiveType = ObjectiveType.Unlock;
            base.Initialize();
        }
    }
}
