/*
 * A command whose Execute goes through RandomReplaceItem. Its only work is calling InitGame on the
 * injected per-game passive skill data object.
 */
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor {
    public class PassiveSkillModifyItem : Command {
        [Inject] public IPassiveSkillDataPerRound passiveSkillData { get; set; }
        [Inject] public IPassiveSkillDataPerRound_Game passiveSkillData_Game { get; set; }
        [Inject] public IItemFactory itemFactory { get; set; }
        [Inject] public IBoard board { get; set; }
        [Inject] public InitItemSignal initItem { get; set; }

        public override void Execute() {
            RandomReplaceItem();
        }

        void RandomReplaceItem() {
            // Nothing else runs in this step; no board or item-factory calls are made here.
            passiveSkillData_Game.InitGame();
        }
    }
}
