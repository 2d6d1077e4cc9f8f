/*
 * Boosts the player can hold and use in a level. A skill's skill_type is cast to this enum, as to
 * CompanionTypeId, so every companion skill that also works as a boost has its companion's number.
 * The boosts of their own are numbered from 101 up, matching the skill ids the game looks them up
 * by (TileClear 101, Hailstorm 102); reward types above 100 are cast to this enum. None (0) means
 * no boost is selected. Members are listed in the order InitBoostInfo registers them.
 */
namespace TorreDor
{
    public enum BoostType
    {
        None = 0,
        TileClear = 101,
        Hailstorm = 102,
        ItemSwap = 103,
        S_ActivateBomb = (int)CompanionTypeId.S_ActivateBomb,
        S_ReplaceBomb = (int)CompanionTypeId.S_ReplaceBomb,
        S_ReplaceBomb_R3_S3 = (int)CompanionTypeId.S_ReplaceBomb_R3_S3,
        S_ActovateDoubleBomb = (int)CompanionTypeId.S_ActovateDoubleBomb,
        S_ReplaceDoubleBomb = (int)CompanionTypeId.S_ReplaceDoubleBomb,
        S_ActivateLine = (int)CompanionTypeId.S_ActivateLine,
        S_ReplaceLine = (int)CompanionTypeId.S_ReplaceLine,
        S_ReplaceLine_S3 = (int)CompanionTypeId.S_ReplaceLine_S3,
        S_ActivateCrossLine = (int)CompanionTypeId.S_ActivateCrossLine,
        S_ReplaceCrossLine = (int)CompanionTypeId.S_ReplaceCrossLine,
        S_ReplaceTriLine = (int)CompanionTypeId.S_ReplaceTriLine,
        S_ReplaceRainBomb = (int)CompanionTypeId.S_ReplaceRainBomb,
        S_ReplaceRainBomb_R = (int)CompanionTypeId.S_ReplaceRainBomb_R,
        S_ReplaceCliber = (int)CompanionTypeId.S_ReplaceCliber,
        S_ActivateForceBomb = (int)CompanionTypeId.S_ActivateForceBomb,
        S_ActivateForceRowBullet = (int)CompanionTypeId.S_ActivateForceRowBullet,
        S_ActivateRocket = (int)CompanionTypeId.S_ActivateRocket,
        S_ActivateCannon_R = (int)CompanionTypeId.S_ActivateCannon_R,
        S_ReplaceLine_RS = (int)CompanionTypeId.S_ReplaceLine_RS,
        DissolveDirt = 104,
        DissolveViral = 105,
        ColorChanger = (int)CompanionTypeId.ColorChanger,
        ColorCollect = (int)CompanionTypeId.ColorCollect,
        InstaBomb = (int)CompanionTypeId.InstaBomb,
        BombClassic = (int)CompanionTypeId.BombClassic,
        Magneto = (int)CompanionTypeId.Magneto,
        ColumnBurster = (int)CompanionTypeId.ColumnBurster,
        ColorLimiter = (int)CompanionTypeId.ColorLimiter,
        StarDroid = (int)CompanionTypeId.StarDroid,
        RowBurster = (int)CompanionTypeId.RowBurster,
        Snake = (int)CompanionTypeId.Snake,
        Matcho = (int)CompanionTypeId.Matcho,
        ActivateCannon = 106,
        DissolveCage = 107,
        ActivateBomb = 108,
        ChangeAllColor = 109,
        CompanionCharge = 110,
    }
}
