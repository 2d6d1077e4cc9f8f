/*
 * Replaces the item at the chosen cell with a cannon count-down bomb and flies it back to that
 * cell from the move start. The bomb's color follows the current fight avatar's character type.
 * The bomb also gets a two-move DelayMovesToRemove, a SpawnItem tag and a SpawnItemByType that
 * holds the skill's param_3.
 */
using Entitas;

namespace TorreDor
{
    public class ReplaceCannon_S_SpawnBomb : SkillPlaceSpecialCompanion
    {
        protected override void AddSpecial(int index)
        {
            var item = board.GetItemAt(LayerId.Items, index);
            InitSpecial(item, index);
        }

        /// <summary>
        /// Maps the avatar type to a color: penguin is Color5, bear is Color4, pig is Color3, cat
        /// is Color2 and dragon is Color0. Any other type also falls back to Color0.
        /// </summary>
        private ColorId GetColorIdByAvatar()
        {
            var avatarType = user.avatarData.GetAvatarType(user.avatarData.currentFightAvatarID);
            if (avatarType == CharacterConstants.CHARACTER_TYPE_ID_PENGUIN)
            {
                return ColorId.Color5;
            }
            else if (avatarType == CharacterConstants.CHARACTER_TYPE_ID_BEAR)
            {
                return ColorId.Color4;
            }
            else if (avatarType == CharacterConstants.CHARACTER_TYPE_ID_PIG)
            {
                return ColorId.Color3;
            }
            else if (avatarType == CharacterConstants.CHARACTER_TYPE_ID_CAT)
            {
                return ColorId.Color2;
            }
            else if (avatarType == CharacterConstants.CHARACTER_TYPE_ID_DRAGON)
            {
                return ColorId.Color0;
            }

            return ColorId.Color0;
        }

        protected override void InitSpecial(Entity item_, int index)
        {
            skillType = CompanionTypeId.S_ReplaceCannon_S_SpawnColorBomb;
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            int ratio = skill.param_2;
            string bomb_skill_name = skill.param_3;
            // The entity returned by RemoveItem is re-initialised as the bomb, so no new entity is
            // created here.
            Entity _item = RemoveItem(index);
            //创建炸弹延迟移动到用过道具位置
            var colorID = GetColorIdByAvatar();
            
            itemFactory.InitCannonCountDownBomb(_item, GetMoveStartIndex(), colorID, 7, 2);

            // The bomb's DelayMovesToRemove counter starts at 2 moves.
            var temp = _item.AddComponent<DelayMovesToRemove>(CId.DelayMovesToRemove);
            temp.deltaMoves = 2;

            _item.AddComponent(CId.Companion_Skill_Add);
            _item.AddComponent(CId.SpawnItem);
            SpawnItemByType spawnItemByType = _item.AddComponent<SpawnItemByType>(CId.SpawnItemByType);
            // spawnItemID stores param_3 as one raw string and does not split it.
            spawnItemByType.spawnItemID = bomb_skill_name;
            AddMoveAnimation(_item, index, GetMoveDelay(0));
        }
    }
}
