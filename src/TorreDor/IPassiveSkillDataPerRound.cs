/*
 * Per-round passive skill state: bonus item and flags, lists of skill ids, settable references to
 * the board, round, entity cache, item factory, companion, objectives and boss, and three signals.
 * The init methods take the round, the board with its InitItemSignal, and the companion in
 * separate calls. passiveSkillID can only be read, whereas the serial victory and super revive id
 * lists can be replaced.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IPassiveSkillDataPerRound
    {
        Custem_Level_Item bonusItem { get; set; }
        bool isGoldBonus { get; set; }
        bool firstLuckyBonus { get; set; }
        List<int> passiveSkillID { get; }
        List<int> serialVictorySkillID { get; set; }
        List<int> superReviveSkillID { get; set; }


        /// <summary>
        /// The underscore-prefixed members have public setters on the interface, so callers can
        /// assign these dependencies directly.
        /// </summary>
        IBoard _board { get; set; }
        InitItemSignal _initItemSignal { get; set; }
        PrepareMoveSignal _prepareMove { get; set; }
        UpdateGameUISignal _updateGameUi { get; set; }
        IRound _round { get; set; }
        IEntityCache entityCache { get; set; }
        IItemFactory itemFactory { get; set; }
        ICompanion _companion { get; set; }
        IObjectives _objective { get; set; }
        IBoss _boss { get; set; }

        void InitRound(IRound round);
        void InitBaord(IBoard board, InitItemSignal initItem);
        void AddScore(IScore hurt);
        int GetRTScore(int oldValue);
        void InitCharge(ICompanion companion);
        float AddCharge(float chargeNum);
        /// <summary>
        /// Takes only objectives and damage; the start variant also takes the board and boss
        /// explicitly.
        /// </summary>
        void UpdateBoss(IObjectives objectives, int damage);
        void UpdateBossAtStart(IBoard board, IBoss boss, IObjectives objectives);
        void Clear();
        void OnInitItemNextStep(int buffID);
    }
}
