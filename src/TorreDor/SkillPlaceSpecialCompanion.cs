/*
 * Base for companion skills that place special items on the board. Execute checks CanPlaceSpecial
 * on the activated cell and, only when it passes, runs AddSpecial, ActivatedCompanion and
 * EnterHandleItemsPhase in that order. By default AddSpecial rebuilds the cell's item in place
 * through the virtual InitSpecial and writes it back. Subclasses that fly items in combine
 * GetNormalGems, AddFlyIndices, RemoveItem and AddMoveAnimation from the start cell given by
 * GetMoveStartIndex.
 */
using System;
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class SkillPlaceSpecialCompanion : ActivateCompanion
    {
        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }

        [Inject]
        public MoveItemToSignal moveItemTo { get; set; }

        [Inject]
        public InitItemSignal initItem { get; set; }

        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public ISkillDic skillDic { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }

        public override void Execute()
        {
            if (CanPlaceSpecial(activatedIndex))
            {
                AddSpecial(activatedIndex);
                ActivatedCompanion();
                EnterHandleItemsPhase();
            }
        }

        /// <summary>
        /// For an item with Key, finds every cover Lock whose Lock_Color matches the key's color.
        /// Each match gets non-destroying Damage and loses one Lock_Hitpoints, clamped at 0: 2
        /// becomes 1, and 0 stays 0.
        /// </summary>
        protected void CheckKeyLock(Entity item)
        {
            if (item.HasComponent(CId.Key))
            {
                ItemColor key_color = item.GetComponent<ItemColor>(CId.ItemColor);

                IEnumerable<Entity> locks = board.FindItemsWithComponent(LayerId.Covers, CId.Lock);
                foreach (Entity lockItem in locks)
                {
                    ItemColor lock_color = lockItem.GetComponent<ItemColor>(CId.Lock_Color);
                    if (lock_color.id == key_color.id)
                    {
                         Damage damage = lockItem.EnsureComponent<Damage>(CId.Damage);
                        damage.destroy = false;
                        Hitpoints hp = lockItem.GetComponent<Hitpoints>(CId.Lock_Hitpoints);
                        hp.amount = Math.Max(0, hp.amount - 1);
                    }
                }
            }
        }

        /// <summary>
        /// When the skill's selection is above 0, the cell needs at least one entity that is
        /// colored, not Climbing and not NoChangeColor, and no SwapBlocking entity. For example, a
        /// colored gem under a swap-blocking cover fails. Otherwise, any cell that IsBlockingOrGlue
        /// does not report passes.
        /// </summary>
        protected virtual bool CanPlaceSpecial(int index)
        {
            int skillID = this.companion.skillID;
            var skill = this.skillDic.getSkillByID(skillID);
            if(skill.selection > 0)
            {
                var ables = this.board.GetItemsAt(index);
                bool bSwapBlocking = false;
                bool bItemColor = false;
                foreach(var item in ables)
                {
                    bSwapBlocking |= item.HasComponent(CId.SwapBlocking);
                    bItemColor |= item.HasComponent(CId.ItemColor) && !item.HasComponent(CId.Climbing) && !item.HasComponent(CId.NoChangeColor);
                }
                return !bSwapBlocking && bItemColor;
            }
            if (itemHelper.IsBlockingOrGlue(index) )
            {
                return false;
            }
            return true;
        }

        protected virtual void AddSpecial(int index)
        {
            Entity item = board.GetItemAt(LayerId.Items, index);
            InitSpecial(item, index);
            // Stores the entity that InitSpecial changed back at its own cell.
            board.SetItemAt(LayerId.Items, item, index, false);
        }

        protected virtual void InitSpecial(Entity item, int index)
        {
            itemFactory.InitNormalGem(item, index, ColorId.Color1); 
        }

        /// <summary>
        /// Marks the item PreventScoring and dispatches its removal with the view removed and no
        /// replacement spawned. It then re-reads the cell and returns that entity stripped of all
        /// components, ready to be rebuilt by a factory or by InitItemSignal.
        /// </summary>
        protected Entity RemoveItem(int index)
        {
            Entity item = board.GetItemAt(LayerId.Items, index);
            item.EnsureComponent(CId.PreventScoring);
            removeAndScoreItem.Dispatch(item, new RemoveAndScoreItem.Options() { removeView = true, spawnItem = false });
            item = board.GetItemAt(LayerId.Items, index);
            item.RemoveAllComponents();
            return item;
        }

        protected void AddMoveAnimation(Entity target, int targetIndex, float delay)
        {
            // Holds the finishing phase with a delay of 1, then moves the target to targetIndex
            // over 0.8 with a sine ease-out that starts after delay. Moving is read right after
            // the dispatch, so moveItemTo must have attached it by then.
            Delay delayComp = target.EnsureComponent<Delay>(CId.DelayFinishingPhase);
            delayComp.delay = 1;

            moveItemTo.Dispatch(target, targetIndex, 0.8f, false);
            Moving moving = target.GetComponent<Moving>(CId.Moving);
            moving.delay = delay;
            moving.equation = Equations.SineEaseOut;

            ItemEvents events = target.EnsureComponent<ItemEvents>(CId.ItemEvents);
            // The Throw event uses the movement's start delay.
            ItemEvents.Event e = new ItemEvents.Event() { id = ItemEventId.Throw };
            e.delay = moving.delay;
            events.events.Add(e);
        }

        protected int GetMoveStartIndex()
        {
            // Every flying item starts from the single cell returned by GetIndex(3, 14).
            return board.GetIndex(3, 14);
        }

        protected float GetMoveDelay(int i)
        {
            // Spaces items 0.3 apart: i = 0 gives 0.3, and i = 2 gives 0.9.
            return 0.3f + i * 0.3f;
        }



        /// <summary>
        /// Moves random picks from allNormalIndexCopy into normalList until normalList holds hitNum
        /// indices or the source runs out, consuming the source as it goes. A pick already in
        /// normalList is dropped without counting. Example: with source [5, 8, 12], normalList [8]
        /// and hitNum 2, drawing 8 only removes it, then drawing 12 adds it, which gives [8, 12]
        /// and stops. If normalList already holds hitNum entries, nothing is drawn.
        /// </summary>
        protected void AddFlyIndices(List<int> allNormalIndexCopy, List<int> normalList, int hitNum)
        {
            int rndIndex = 0;

            int rndI;
            int n;

            while (allNormalIndexCopy.Count > 0 && normalList.Count < hitNum)
            {
                int hasValidIndex = allNormalIndexCopy.Count;
                rndI = UnityEngine.Random.Range(0, hasValidIndex);
                rndIndex = allNormalIndexCopy[rndI];
                if (!normalList.Contains(rndIndex))
                {
                    normalList.Add(rndIndex);
                }

                allNormalIndexCopy.Remove(rndIndex);
                n = normalList.Count;
                if (n >= hitNum)
                {
                    break;
                }
            }
        }


        /// <summary>
        /// True only when the cell has a cover entity with ItemType id None and its field entity is
        /// missing or has no ItemType. An item without BoardPosition is never normal.
        /// </summary>
        protected bool IsNormalItem(Entity item)
        {
            BoardPosition boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
            if (boardPosition != null)
            {
                ItemType itemTypeCover = null;
                ItemType itemTypeField = null;
                Entity cover = board.GetItemAt(LayerId.Covers, boardPosition.index);
                if (cover != null)
                {
                    itemTypeCover = cover.GetComponent<ItemType>(CId.ItemType);
                }
                Entity field = board.GetItemAt(LayerId.Fields, boardPosition.index);
                if (field != null)
                {
                    itemTypeField = field.GetComponent<ItemType>(CId.ItemType);
                }
                if (itemTypeCover != null && itemTypeCover.id == ItemTypeId.None && itemTypeField == null)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Appends, without clearing the list, the indices of positioned, Eatable and colored items
        /// that are neither stop-destroying nor no-change-color and whose cell has a cover entity
        /// typed None. A cell with no cover entity is left out.
        /// </summary>
        protected void GetNormalGems(IEnumerable<Entity> normalEneites, List<int> allValidIndices)
        {
            foreach (var item in normalEneites)
            {
                BoardPosition boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
                if (boardPosition != null && item.HasComponent(CId.Eatable) && item.HasComponent(CId.ItemColor) && !itemHelper.IsStopDestroying(boardPosition.index) && !itemHelper.IsNoChangeColor(boardPosition.index))
                {
                    ItemType itemTypeCover = null;
                    Entity cover = board.GetItemAt(LayerId.Covers, boardPosition.index);
                    if (cover != null)
                    {
                        itemTypeCover = cover.GetComponent<ItemType>(CId.ItemType);
                    }
                    if (itemTypeCover != null && itemTypeCover.id == ItemTypeId.None)
                    {
                        allValidIndices.Add(boardPosition.index);
                    }
                }
            }
        }



        /// <summary>
        /// For each index, strips the item, rebuilds it at the start cell from a code picked at
        /// random from bomb_str, and flies it back with staggered delays.
        /// </summary>
        protected void AddFlyAnimation(List<int> flyIndex , string[] bomb_str )
        {
            int gemIndex = 0;

            Entity item;

            for (int i = 0; i < flyIndex.Count; ++i)
            {
                gemIndex = flyIndex[i];
                item = RemoveItem(gemIndex);



                initItem.Dispatch(item, GetRandomBomb(bomb_str), GetMoveStartIndex(), new InitItemOptionsVO() { initFromLevelData = false });
                //无论如何都加Activated组件，爆裂后才可生成方向炸弹
                AddMoveAnimation(item, gemIndex, GetMoveDelay(i));
                item.EnsureComponent<Activated>(CId.Activated);
            }
        }

        protected string GetRandomBomb(string[] bombs)
        {
            // Picks uniformly, since the integer overload's upper bound is exclusive; bombs must
            // not be empty.
            int index = UnityEngine.Random.Range( 0 , bombs.Length );
            return bombs[ index ];
        }
    }
}
