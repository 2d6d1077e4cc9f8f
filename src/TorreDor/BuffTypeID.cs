/*
 * Identifies each buff kind by a fixed code. The kinds include extra moves or score, starting
 * bombs, boss damage and stuns, skill charge, conditional bombs, move freezes, free boosts and
 * companion score.
 */
namespace TorreDor
{
    public enum BuffTypeID
    {
        /// <summary>
        /// Values are explicit and sparse: 10, 11, 20 and 30 stand alone, then 40 to 71 run without
        /// gaps, so a new member needs an unused number rather than the next position.
        /// </summary>
        None = 0,
        ADD_MOVE = 10,
        ADD_SCORE = 11,
        INIT_BOMB = 20,
        ADD_BOSS_HURT = 30,
        ADD_SKILL_CHARGE = 40,
        INIT_SKILL_CHARGE = 41,
        COLOR_ADD_SCORE = 42,
        BOMB_ADD_SCORE = 43,
        BLOCK_ADD_SCORE = 44,
        COLOR_CHARGE = 45,
        BOMB_CHARGE = 46,
        BLOCK_CHARGE = 47,
        COMBO_BOMB = 48,
        REMOVE4_BOMB = 49,
        COLOR_BOMB = 50,
        BLOCK_BOMB = 51,
        MINI_INIT_BOMB = 52,
        COLOR_RANDOM_BOMB = 53,
        BOSS_DEFEAT_ADD_SCORE = 54,
        BOSS_STUNNED_DAMAGE = 55,
        BOSS_HIT_CHARGE = 56,
        BOSS_STUNNED_CHARGE = 57,
        BOSS_BOMB_STUNNED_MORE = 58,
        BOSS_REMOVE4_STUNNED_MORE = 59,
        FREEZE_MOVE_BY_COMBO = 60,
        FREEZE_MOVE_AT_START = 61,
        FREEZE_MOVE_BY_COMPANION_SKILL = 62,
        FREEZE_MOVE_BY_COLOR = 63,
        FREEZE_MOVE_BY_BLOCK = 64,
        FREE_BOOST = 65,
        BOSS_STUNNED_AT_START = 66,
        BOSS_DAMAGE_AT_START = 67,
        BLOCK_RANDOM_BOMB = 68,
        INIT_SKILL_CHARGE_AND_SPEED_UP = 69,
        COMPANION_ADD_SCORE = 70,
        ADD_ALL_NORMAL_SCORE = 71,
    }
}
