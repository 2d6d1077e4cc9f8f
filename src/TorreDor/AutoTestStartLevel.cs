/*
 * A StrangeIoC command for starting a level under test. It gets level lists, custom level data,
 * buff tables and passive skill data through injection. Execute has an empty body. The private
 * helpers show how level state is prepared: objectives are requested through a signal, passive
 * skill data is cleared and given a bonus item, and a level item is built from a buff id.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor
{
    public class AutoTestStartLevel : Command
    {
        /// <summary>
        /// Injected by type as a plain int, so it receives whatever int the binder holds.
        /// </summary>
        [Inject]
        public int currentLevel { get; set; } //当前level
        [Inject]
        public ICustomLevelDic customLevelDic { get; set; }
        [Inject]
        public ILevelList levelList { get; set; }
        [Inject]
        public IPassiveSkillDataPerRound passiveSkillData { get; set; }
        [Inject]
        public IDiceBuffDic diceBuffDic { get; set; }
        [Inject]
        public IBuffDic buffDic { get; set; }
        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }
		
	     [Inject]
         public LevelToObjectivesSignal levelToObjectives { get; set; }
			
		
        public override void Execute()
        {
        }

        /// <summary>
        /// Dispatches the level together with an empty list and an empty return holder, so the
        /// signal's handlers can fill the objective progress list and set the level id.
        /// </summary>
        private void InitObjectiveList()
        {
            var objList = new System.Collections.Generic.List<ObjectiveProgress>();
                
            var levelId = new ReturnValue<string>();
            levelToObjectives.Dispatch(levelList.level, objList, levelId);

        }

        private void initPassiveSkillData()
        {
            //初始化关卡相关技能数据
            passiveSkillData.Clear();

            Custem_Level_Item diceBoostItem = null;

            // Looks up the custom level entry by the current level's index.
            var prepareItem = customLevelDic.GetItemByLevel(levelList.currentLevelIndex).prepareItem;
            if (diceBoostItem != null)
            {
                passiveSkillData.passiveSkillID.Add(diceBoostItem.item_id);
            }

            passiveSkillData.bonusItem = diceBoostItem;
           
        }

        /// <summary>
        /// 根据id初始化道具
        /// </summary>
        /// <param name="item_id"></param>
        /// <returns></returns>
        private Custem_Level_Item GetDiceItem(int item_id)
        {
            // Zero and negative ids stand for no item, so null is returned before any buff lookup.
            if (item_id <= 0)
            {
                return null;
            }

            // Builds a one-count level item from the buff's id and icon. The buff's name and
            // description keys are passed through the localization service to get display text.
            Custem_Level_Item levelItem = new Custem_Level_Item();

            IBuff buff = buffDic.getBuffById(item_id);
            levelItem.item_id = buff.id;
            levelItem.item_desc = ModelInstance.Instance.localizationService.GetText(buff.buff_desc);
            levelItem.num = 1;
            levelItem.item_name = ModelInstance.Instance.localizationService.GetText(buff.buff_name);
            levelItem.item_icon =buff.icon;
            return levelItem;
        }
    }
}
