/*
 * Mutable state for the current boss: its BossData and Entity, current action index, whether that
 * action ran, stun and wake flags, and a hit counter while stunned.
 */
using Entitas;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IBoss
    {
        BossData currentBossData { get; set; }
        Entity currentBoss { get; set; }
        int currentActionIndex { get; set; }
        bool executedAction { get; set; }
        bool isStunned { get; set; }
        bool isWake { get; set; }
        int hitNumInStunned { get; set; }
    }

}
