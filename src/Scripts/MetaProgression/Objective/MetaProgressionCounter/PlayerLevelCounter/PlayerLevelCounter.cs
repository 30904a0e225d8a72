/*
 * Reports the player profile's overall level, first raising Progress to LastValue if Progress has
 * fallen below it.
 */
using TerraScape.Gameplay;

namespace TerraScape.Objectives
{
    public class PlayerLevelCounter : ObjectiveCounter
    {
        protected override int GetCurrentValue()
		{
			if(Progress < LastValue)
			{
				Progress = LastValue;
			}

			return MetaProgression.GetPlayerProfileData().OverallLevel;
		}
    }
}
