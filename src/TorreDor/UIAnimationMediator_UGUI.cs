/*
 * Applies pre-round buffs that act on the board itself. It receives the flying item ids and icons
 * from initBoardFlyItemsSignal and hands them to the view together with the board. The view then
 * calls back through onInitItem with a board entity and a buff id, and through onINitItemNextStep,
 * which is forwarded to the passive skill data. Starting bombs are created on the given entity's
 * cell. Boss buffs add a hit points event to the current boss, delayed on the boss pivot item,
 * which either stuns it or removes a share of its hit points and counts that damage in the
 * objectives.
 */
using System;
using System.Collections.Generic;
using Entitas;
using Alsanor.Strange.Mediators;
using Random = UnityEngine.Random;

namespace TorreDor
{
    public class UIAnimationMediator_UGUI : Mediator<IUIAnimation_UGUI>
    {
        [Inject] public IPassiveSkillDataPerRound passiveSkillData { get; set; }
        [Inject] public IBuffDic buffDic { get; set; }
        [Inject] public InitBoardFlyItemsSignal initBoardFlyItemsSignal { get; set; }
        [Inject] public MovesUpdatedSignal movesUpdated { get; set; }
        [Inject] public ILevelList levelList { get; set; }
        [Inject] public IGameConfig gameConfig { get; set; }
        [Inject] public ITutorialList tutorials { get; set; }

        /// <summary>
        /// Divisor for the percentage parameter in BossDamageAtStart.
        /// </summary>
        private const int BASE = 100;

        public override void OnRegister()
        {
            initBoardFlyItemsSignal.AddListener(OnInitScoreAndObjectives);
            view.onInitItem += OnInitItem;
            view.onINitItemNextStep += OnInitItemNextStep;
            base.OnRegister();
        }

        public override void OnRemove()
        {
            initBoardFlyItemsSignal.RemoveListener(OnInitScoreAndObjectives);
            view.onInitItem -= OnInitItem;
            view.onINitItemNextStep -= OnInitItemNextStep;
            base.OnRemove();
        }

        private void OnInitScoreAndObjectives(List<int> itemIDs, List<string> itemIcons, List<int> serialItemIds,
            List<string> serialItemIcons)
        {
            this.view.InitItems(itemIDs, itemIcons, serialItemIds, serialItemIcons, buffDic, passiveSkillData._board);
        }

        private void GetNormalGems(IEnumerable<Entity> normalEneites, List<int> allValidIndices)
        {
            // Appends to allValidIndices the board index of each entity that is eatable, coloured
            // and targetable by the companion, sits on a cell that allows destroying and colour
            // change, and whose Covers layer entity at that index has item type NormalGem;
            // entities without a board position are skipped.
            var board = passiveSkillData._board;
            foreach (var go in normalEneites)
            {
                var boardPosition = go.GetComponent<BoardPosition>(CId.BoardPosition);
                if (boardPosition == null) continue;
                if (go.HasComponent(CId.Eatable)
                    && go.HasComponent(CId.ItemColor)
                    && !go.HasComponent(CId.UntargetableByCompanion)
                    && !board.IsStopDestroying(boardPosition.index)
                    && !board.IsNoChangeColor(boardPosition.index))
                {
                    ItemType itemType = null;
                    Entity itemOnBoard = board.GetItemAt(LayerId.Covers, boardPosition.index);
                    if (itemOnBoard != null)
                        itemType = itemOnBoard.GetComponent<ItemType>(CId.ItemType); //get item type on top of gem
                    if (itemType != null && itemType.id == ItemTypeId.NormalGem)
                    {
                        allValidIndices.Add(boardPosition.index);
                    }
                }
            }
        }

        private void AddFlyIndices(List<int> allNormalIndexCopy, List<int> normalList, int hitNum)
        {
            var normalPos = 0;
            // Draws random entries from allNormalIndexCopy, emptying it as it goes, until
            // normalList holds hitNum distinct indices or the source runs out. Example: source [4,
            // 7, 9] with hitNum 2 leaves two of them in normalList and one in the source.
            // Random.Range with int bounds excludes the upper bound, so rPos is always a valid
            // index.
            while (allNormalIndexCopy.Count > 0 && normalList.Count < hitNum)
            {
                var rPos = Random.Range(0, allNormalIndexCopy.Count);
                normalPos = allNormalIndexCopy[rPos];
                if (!normalList.Contains(normalPos))
                {
                    normalList.Add(normalPos);
                }

                allNormalIndexCopy.Remove(normalPos);
                if (normalList.Count >= hitNum) return;
            }
        }

        public void OnInitItem(Entity entity, int buffID)
        {
            var buff = buffDic.getBuffById(buffID);
            BuffTypeID buffTypeId = (BuffTypeID) buff.buff_type;


            switch (buffTypeId)
            {
                case BuffTypeID.INIT_BOMB:
                    // Resets the current level's tutorial first. The bomb type comes from param_3
                    // and is placed on the cell of the entity the view passed in, flagged as level
                    // data, and prepare move is dispatched only after the item exists.
                    tutorials.GetTutorial(levelList.level.name).Reset();
                    var type = buff.param_3;
                    var itemPosition = entity.GetComponent<BoardPosition>(CId.BoardPosition);
                    passiveSkillData._initItemSignal.Dispatch(entity, type, itemPosition.index,
                        new InitItemOptionsVO {initFromLevelData = true});
                    passiveSkillData._prepareMove.Dispatch();
                    break;
                case BuffTypeID.BOSS_STUNNED_AT_START:
                    BossStunnedAtStart(passiveSkillData._board, passiveSkillData._boss, buff);
                    break;

                case BuffTypeID.BOSS_DAMAGE_AT_START:
                    BossDamageAtStart(passiveSkillData._board, passiveSkillData._boss, passiveSkillData._objective, buff);
                    break;
            }
        }

        public void OnInitItemNextStep(int buffID)
        {
            passiveSkillData.OnInitItemNextStep(buffID);
        }

        private void BossStunnedAtStart(IBoard board, IBoss boss, IBuff buff)
        {
            var bossPivotItemEntity = board.FindFirstItemWithComponent(LayerId.Items, CId.BossPivot);
            // Does nothing unless both a boss pivot item and a current boss exist. The event
            // carries 0 for both hit point values, so it marks a stun rather than damage, and
            // param_2 is stored as STUNNED_NUM.
            if (bossPivotItemEntity != null && boss.currentBoss != null)
            {
                var itemEvent = AddItemEventDamage(boss, boss.currentBoss, bossPivotItemEntity, 0, 0);
                boss.isStunned = true;
                itemEvent.options["STUNNED_NUM"] = buff.param_2;
            }
        }

        private ItemEvents.Event AddItemEventDamage(IBoss boss, Entity item, Entity delayItem, int hitpoints,
            int hitpointsStart)
        {
            // Sets the boss's stun flag as well as marking the event stunned; the event is
            // appended to the boss's ItemEvents and timed against delayItem through AddBaseDelay.
            boss.isStunned = true;
            var events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            var itemEvent = new ItemEvents.Event {id = ItemEventId.HitpointsChanged};
            itemEvent.options["hitpointsStart"] = hitpointsStart;
            itemEvent.options["hitpoints"] = hitpoints;
            itemEvent.options["stunned"] = true;
            itemEvent.AddBaseDelay(delayItem);
            events.events.Add(itemEvent);
            return itemEvent;
        }

        private ItemEvents.Event AddBossDamageEvent(Entity item, Entity delayItem, int hitpoints,
            int hitpointsStart)
        {
            // Same event shape as AddItemEventDamage, but marked not stunned and leaving the
            // boss's stun flag alone.
            var events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            var itemEvent = new ItemEvents.Event {id = ItemEventId.HitpointsChanged};
            itemEvent.options["hitpointsStart"] = hitpointsStart;
            itemEvent.options["hitpoints"] = hitpoints;
            itemEvent.options["stunned"] = false;
            itemEvent.AddBaseDelay(delayItem);
            events.events.Add(itemEvent);
            return itemEvent;
        }

        private void BossDamageAtStart(IBoard board, IBoss bossEntity, IObjectives objectives, IBuff buff)
        {
            var bossPivotItemEntity = board.FindFirstItemWithComponent(LayerId.Items, CId.BossPivot);
            var level = levelList.level;
            // Needs a boss name on the level, its config entry, the pivot item and a current boss;
            // if any of these is missing, no damage is applied.
            if (!string.IsNullOrEmpty(level.bossName))
            {
                var bossData = gameConfig.GetBoss(level.bossName);

                if (bossData != null && bossPivotItemEntity != null && bossEntity.currentBoss != null)
                {
                    // Iterates a copy of the keys, so the winning conditions dictionary can change
                    // during the loop without breaking enumeration; damage applies only when the
                    // level has a Boss winning condition.
                    foreach (var typeID in new List<ItemTypeId>(level.typeWinningConditions.Keys))
                    {
                        if (typeID == ItemTypeId.Boss)
                        {
                            var hitpoints = bossData.hitpoints;
                            // param_1 is a percentage of the boss's hit points: 200 hit points
                            // with param_1 30 gives 200 * 30 / 100 = 60. That damage counts toward
                            // the Boss objective along with one BossHit, and the event animates
                            // the boss from 200 down to 140.
                            var newHit = hitpoints * buff.param_1 / BASE;
                            objectives.AddType(ItemTypeId.Boss, newHit);
                            objectives.AddType(ItemTypeId.BossHit, 1);
                            passiveSkillData._updateGameUi.Dispatch();
                            AddBossDamageEvent(bossEntity.currentBoss, bossPivotItemEntity, hitpoints - newHit, hitpoints);
                        }
                    }
                }
            }
        }
    }
}
