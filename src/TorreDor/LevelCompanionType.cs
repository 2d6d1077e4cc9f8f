/*
 * level.companionType of a level without a companion: the CompanionTypeId default (0), which names
 * no companion.
 */
namespace TorreDor
{
    public static class LevelCompanionType
    {
        public const CompanionTypeId none = default(CompanionTypeId);
    }
}
