/*
 * Turns the given item into a skill special and also queues an extra-moves item. The skill's third
 * parameter chooses which special the item factory builds, and its first parameter gives the
 * number of moves to add.
 */
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ActivateSkillAndSpawnAddMoveCompanion : SkillPlaceSpecialCompanion
    {
        [Inject]
        public IEntityCache entityCache { get; set; }

        [Inject]
        public HitAllLayersSignal hitAllLayers { get; set; }

        [Inject]
        public HitNeighborsSignal hitNeighbors { get; set; }

        protected override void InitSpecial(Entity item, int index)
        {
            var skill = skillDic.getSkillByID(companion.skillID);
            int deltaMove = skill.param_1;
            string type = skill.param_3;
            skillType = CompanionTypeId.S_ActivateSkillAndSpawnColorBomb;
            // The codes are case-sensitive: "s" bullet, "b" skill bomb, "Z" bullet bomb, "S"
            // bullet star and "r" rainbow. Any other code only logs a warning, yet the item is
            // still marked activated below.
            switch (type)
            {
                case "s":
                    itemFactory.InitBullet(item, index);
                    break;
                case "b":
                    itemFactory.InitSkillBomb(item, index);
                    break;
                case "Z":
                    itemFactory.InitBulletBomb(item, index);
                    break;
                case "S":
                    itemFactory.InitBulletStar(item, index);
                    break;
                case "r":
                    itemFactory.InitRainbow(item, index);
                    break;
                default:
                    Debug.LogWarning("UnSupported explosion type: " + type);
                    break;
            }
            item.AddComponent<Activated>(CId.Activated);


            // The add-moves item is a fresh entity set up at index 0 of the items layer, then
            // started from the companion's move start position with deltaMove. It is tagged as a
            // companion skill addition and waits for the end of the turn to be replaced, with
            // replace index 101.
            Entity mover = entityCache.CreateEntity();
            itemFactory.InitEmptyItem(mover, 0, LayerId.Items);
            itemFactory.InitAddMoves(mover, GetMoveStartIndex(), deltaMove, false);
            mover.AddComponent(CId.Companion_Skill_Add);
            var replaceComp = mover.AddComponent<WaitForEndTurnToReplace>(CId.WaitForEndTurnToReplace);
            replaceComp.replaceIndex = 101;
        }
    }
}
