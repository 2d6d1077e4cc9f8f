/*
 * In-game counterpart of the per-round passive skill contract, working on Entitas Entity items,
 * Combo objects and boss item events. Both contracts declare AddCharge(float) returning float.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Entitas;

namespace TorreDor
{
    public interface IPassiveSkillDataPerRound_Game
    {
        /// <summary>
        /// FreezeMove receives the round and its stats, while FreezeMoveByCompanion takes no
        /// arguments.
        /// </summary>
        void FreezeMove(IRound round, IRoundStats roundStats);
        void FreezeMoveByCompanion();

        void ResetAtCombo();
        void UpdateNormalScore(Entity item);
        void UpdateLayerScore(Entity item);
        /// <summary>
        /// affectedIndices is passed as a list of ints together with the entity.
        /// </summary>
        void UpdateItemComponent(Entity item, List<int> affectedIndices);
        void UpdateCombo(Combo combo);
        void UpdateFirstCombo(Combo combo);

        void InitGame();
        void InitPassiveSkills();

        void UpdateBoss(IBoss boss, ItemEvents.Event itemEvent, IObjectives objectives, int damage);


        void UpdateBombFlag();
        void UpdateCompanionFlag();
        void UpdateCompanionFlagSp();
        float AddCharge(float chargeNum);
    }
}
