/*
 * Enums that describe objectives: how a completion is displayed, whether a map goal needs a win or
 * a loss, the kind of objective, and whether a requirement matches any item, one specific item or
 * a specific group.
 */
namespace TerraScape.Objectives
{
    public enum CompletionDisplayType
    {
        /// <summary>
        /// As the first member it is 0, so an unset display type reads as InternalUndefined.
        /// </summary>
        InternalUndefined,

        NotDisplayed,
        UiMetaReward,
        BuildingCard,
        SpecialCard,
        Score,
        UnlockBuilding,

        /// <summary>
        /// The explicit values jump from 6 to 30, so members added before this block do not shift
        /// the Generic values.
        /// </summary>
        GenericText = 30,
        GenericAmountAndIcon = 31,
        GenericVariant = 32,
    }

    public enum MapGoalRequirementType
    {
        Win,
        Lose,
    }

    public enum ObjectiveType
    {
        None,
        MapGoal,
        Quest,
        Achievement,
        Unlock,
        MapRequirement,
        Descriptive,
        Highscore,
        GlobalStat
    }

    public enum Option
    {
        Any = 0,
        Specific = 1,
        SpecificGroup = 2,
    }
} // namespace TerraScape.Objectives
