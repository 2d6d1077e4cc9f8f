/*
 * The start-of-round fly-in of the buffs that act on the board itself (the HUD buffs fly in
 * UIAnimationView). InitItems gets the round's buff items and, after delayFlyTime, flies them in
 * one after another, flyIntervalTime apart, each taking flyTime. A starting bomb (INIT_BOMB) lands
 * on a normal gem of the board, a different one for each bomb, and onInitItem reports that gem's
 * item and the buff; when no gem is left, onINitItemNextStep reports the buff so the bomb comes
 * later. A boss buff (BOSS_STUNNED_AT_START, BOSS_DAMAGE_AT_START) lands on the boss and
 * onInitItem reports the boss's pivot item (null on a level without a boss, where the buff does
 * nothing). Other buffs are left to UIAnimationView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using Entitas;
using UnityEngine;

namespace TorreDor
{
    public class UIAnimationView_UGUI : MediatableView, IUIAnimation_UGUI
    {
        public float delayFlyTime = 1f;
        public float flyIntervalTime = 0.2f;
        public float flyTime = 0.5f;

        public event Action<Entity, int> onInitItem;
        public event Action<int> onINitItemNextStep;

        public void InitItems(List<int> itemIDs, List<string> itemIcons, List<int> serialIds, List<string> serialIcons, IBuffDic buffDic, IBoard board)
        {
            var buffIds = new List<int>();
            foreach (List<int> ids in new List<int>[] { itemIDs, serialIds })
            {
                if (ids == null)
                {
                    continue;
                }
                foreach (int buffId in ids)
                {
                    if (IsBoardBuff(buffDic.getBuffById(buffId)))
                    {
                        buffIds.Add(buffId);
                    }
                }
            }
            if (buffIds.Count > 0)
            {
                StartCoroutine(FlyItems(buffIds, buffDic, board));
            }
        }

        private static bool IsBoardBuff(IBuff buff)
        {
            if (buff == null)
            {
                return false;
            }
            var type = (BuffTypeID)buff.buff_type;
            return type == BuffTypeID.INIT_BOMB || type == BuffTypeID.BOSS_STUNNED_AT_START || type == BuffTypeID.BOSS_DAMAGE_AT_START;
        }

        private IEnumerator FlyItems(List<int> buffIds, IBuffDic buffDic, IBoard board)
        {
            yield return new WaitForSeconds(delayFlyTime);
            var freeGems = new List<int>(board.allNormalGemIndices);
            foreach (int buffId in buffIds)
            {
                bool isBomb = (BuffTypeID)buffDic.getBuffById(buffId).buff_type == BuffTypeID.INIT_BOMB;
                Entity target = isBomb ? TakeGem(board, freeGems) : board.FindFirstItemWithComponent(LayerId.Items, CId.BossPivot);

                yield return new WaitForSeconds(flyIntervalTime + flyTime);

                if (isBomb && target == null)
                {
                    if (onINitItemNextStep != null)
                    {
                        onINitItemNextStep(buffId);
                    }
                }
                else if (onInitItem != null)
                {
                    onInitItem(target, buffId);
                }
            }
        }

        private static Entity TakeGem(IBoard board, List<int> freeGems)
        {
            while (freeGems.Count > 0)
            {
                int pick = UnityEngine.Random.Range(0, freeGems.Count);
                int index = freeGems[pick];
                freeGems.RemoveAt(pick);
                Entity item = board.GetItemAt(LayerId.Items, index);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
