/*
 * Kinds of recurring challenge, with explicit values that place SpecialPuzzle apart at 99.
 */
namespace TerraScape.Gameplay
{
    public enum PeriodicChallengeType
    {
        Weekly = 0,
        SpecialPuzzle = 99,
    }
} // namespace TerraScape.Gameplay
