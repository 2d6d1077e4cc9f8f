/*
 * Converts a random group of Items-layer cells, requested from the board with a count of 3, into
 * rebuilt items that carry DelayMovesShooting with deltaMoves 3. Each returned cell index is
 * stripped, rebuilt from an item code and robbed of its swap, eat, activation, merge, shooting and
 * dissolve components. It is then redrawn with the red_droid sprite and flown in with staggered
 * delays.
 */
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ReplaceSkillBombCompanion_RS : SkillPlaceSpecialCompanion
    {
        protected override void AddSpecial(int index )
        {
            InitSpecial(null, 0);
            this.skillType = CompanionTypeId.S_ReplaceBomb_R3_S3;
        }

        protected override void InitSpecial(Entity _item, int index)
        {
            Dictionary < int, Entity > items = board.FindRandomItemWithComponent(LayerId.Items, 3);
            int i = 0;
            // Remaining moves are set to 3 only when the board returned at least one item.
            if (items.Count > 0)
                this.companion.remainingMoves = 3;
            foreach (var item in items.Keys)
            {
                Entity it = RemoveItem(item);
                initItem.Dispatch(it, "#", GetMoveStartIndex(), new InitItemOptionsVO() { initFromLevelData = false });
                DelayMovesShooting delayMove = it.AddComponent<DelayMovesShooting>(CId.DelayMovesShooting);
                delayMove.deltaMoves = 3;
                // These removals follow the init dispatch, so they act on the freshly built
                // entity.
                it.RemoveComponent(CId.Swappable);
                it.RemoveComponent(CId.AlwaysSwappable);
                it.RemoveComponent(CId.Eatable);
                it.RemoveComponent(CId.Activatable);
                it.RemoveComponent(CId.AutoMerging);
                it.RemoveComponent(CId.BulletShooting);
                it.RemoveComponent(CId.Dissolvable);
                it.RemoveComponent(CId.ActivateOnceOnHit);
                it.RemoveComponent(CId.ToActivateOnceOnHit);
                it.RemoveComponent(CId.DissolveAfterActivation);
                //droid
                BoardItemLayer comp = it.EnsureComponent<BoardItemLayer>(CId.BoardItemLayer);
                comp.id = LayerId.Items;
                comp.spriteId = "red_droid";
                comp.color = null;
                comp.cullingLayer = 0;
                it.EnsureComponent(CId.UpdateLayer);

                it.AddComponent(CId.Companion_Skill_Add);
                // i staggers the fly-ins: 0.3, 0.6 and 0.9 for the first three items.
                this.AddMoveAnimation(it, item, GetMoveDelay(i));
                i++;
            }
        }
    }
}
