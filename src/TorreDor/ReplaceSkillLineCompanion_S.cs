/*
 * Places an "s" item at the chosen cell in a dormant state. It gets a three-move
 * DelayMovesShooting, and the components that let it be swapped, eaten, activated, merged, shoot
 * or dissolve are removed. PostSwapLineCompanion counts that delay down after swaps and restores
 * these components when the delay reaches zero.
 */
using Entitas;

namespace TorreDor {
    public class ReplaceSkillLineCompanion_S : SkillPlaceSpecialCompanion {
        protected override void AddSpecial(int index) {
            var item = board.GetItemAt(LayerId.Items, index);
            InitSpecial(item, index);
        }

        protected override void InitSpecial(Entity item_, int index) {
            skillType = CompanionTypeId.S_ReplaceLine_S3;
            Entity _item = RemoveItem(index);
            initItem.Dispatch(_item, "s", GetMoveStartIndex(),
                new InitItemOptionsVO() { initFromLevelData = false });
            var temp = _item.AddComponent<DelayMovesShooting>(CId.DelayMovesShooting);
            // Both the item's delay and the companion's remainingMoves are set to 3.
            temp.deltaMoves = 3;
            companion.remainingMoves = 3;
            // Forces the item onto the Items layer with no color and culling layer 0, and makes
            // sure UpdateLayer is present.
            BoardItemLayer itemLayer = _item.EnsureComponent<BoardItemLayer>(CId.BoardItemLayer);
            itemLayer.id = LayerId.Items;
            itemLayer.color = null;
            itemLayer.cullingLayer = 0;
            _item.EnsureComponent(CId.UpdateLayer);
            _item.RemoveComponent(CId.Swappable);
            _item.RemoveComponent(CId.AlwaysSwappable);
            _item.RemoveComponent(CId.Eatable);
            _item.RemoveComponent(CId.Activatable);
            _item.RemoveComponent(CId.AutoMerging);
            _item.RemoveComponent(CId.BulletShooting);
            _item.RemoveComponent(CId.Dissolvable);
            _item.AddComponent(CId.Companion_Skill_Add);

            _item.RemoveComponent(CId.ActivateOnceOnHit);
            _item.RemoveComponent(CId.ToActivateOnceOnHit);
            _item.RemoveComponent(CId.DissolveAfterActivation);
    
            AddMoveAnimation(_item, index, GetMoveDelay(0));
        }
    }
}
