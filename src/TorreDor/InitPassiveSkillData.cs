/*
 * Dispatches PassiveSkillModifyItemSignal and then UpdateGameUISignal. The UI refresh is requested
 * after the passive skill item changes have been triggered.
 */
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor {
    public class InitPassiveSkillData : Command {
        [Inject] public IPassiveSkillDataPerRound passiveSkillData { get; set; }
        [Inject] public PassiveSkillModifyItemSignal passiveSkillModifyItem { get; set; }
        [Inject] public IRound round { get; set; }
        [Inject] public UpdateGameUISignal updateGameUI { get; set;}
        [Inject] public IUser user { get; set;}
        [Inject] public IAvatarItemDic avataritemDic {get; set;}

        public override void Execute() {
            // This order means the modify signal always fires before the UI update within one
            // Execute.
            passiveSkillModifyItem.Dispatch();
            updateGameUI.Dispatch();
        }


    }
}
