/*
 * Companion kinds as level.companionType holds them. Hex is the level's own mascot, i.e. a level
 * with no companion skill (the CompanionTypeId default, 0); the tutorial sends it off screen when it
 * closes.
 */
namespace TorreDor
{
    public static class CompanionType
    {
        public const CompanionTypeId Hex = default(CompanionTypeId);
    }
}
