/*
 * Places a companion special that hits every cell of one colour and then creates a colour-special
 * item. InitSpecial reads the skill: param_1 chooses the colour to clear and param_2 chooses which
 * special is built. Matching cells are hit on all layers and sent together to the neighbour-hit
 * signal. A new entity is then set up as an empty item and built as the chosen special from the
 * move-start index. It is tagged as added by a companion skill and given a wait-for-end-of-turn
 * replacement component.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using Entitas;
using Alsanor.Utils;
using TorreDor;

namespace TorreDor
{
	public class ActivateSkillDissolveColorAndSpawnColorBomb : SkillPlaceSpecialCompanion
	{
		/// <summary>
		/// These are the accepted param_2 values; each one selects a single factory call in the
		/// switch below.
		/// </summary>
		const int whiteBullet = 1;
		const int greenBomb = 2;
		const int brownTri = 3;
		const int yellowStar = 4;
		const int blueRain = 5;

		[Inject]
		public IEntityCache entityCache{ get; set; }

		[Inject]
		public HitAllLayersSignal hitAllLayers{get;set;}

		[Inject]
		public HitNeighborsSignal hitNeighbors{get;set;}

		protected override void InitSpecial (Entity item_entity, int item_index)
		{
			ISkill skill = skillDic.getSkillByID (companion.skillID);
			int skillPar = skill.param_2;
			int colorId = skill.param_1;
			skillType = CompanionTypeId.S_ActivateSkillAndSpawnColorBomb;

			// Converts param_1 to a ColorId by parsing its decimal text.
			ColorId dColorId = EnumUtils.ParseEnum<ColorId>(colorId.ToString());

			List<int> neighborIndices = new List<int> ();
			for (int i = 0; i < board.count; i++) {
				Entity item_target = board.GetItemAt (LayerId.Items, i);
				if (!item_target.HasComponent (CId.ItemColor)) {
					continue;
				}
				ItemColor color = item_target.GetComponent<ItemColor> (CId.ItemColor);
				if (dColorId != color.id) {
					continue;
				}
				hitAllLayers.Dispatch (i, false);
				neighborIndices.Add (i);
			}
			hitNeighbors.Dispatch (neighborIndices, false);

			Entity skillBomb = entityCache.CreateEntity();
			itemFactory.InitEmptyItem (skillBomb, 0, LayerId.Items);
			// A param_2 outside 1 to 5 matches no case, so the entity stays the empty item it was
			// set up as.
			switch(skillPar)
			{
			case whiteBullet:
				itemFactory.InitColorBulletWithSprite (skillBomb, GetMoveStartIndex (), ColorId.Color4, "bullet_color_blue_new");
				break;
			case greenBomb:
				itemFactory.InitColorBombWithSprite (skillBomb, GetMoveStartIndex (), ColorId.Color5, "bomb_color_green_new");
				break;
			case brownTri:
				itemFactory.InitColorTribulletWithSprite (skillBomb, GetMoveStartIndex (), ColorId.Color2, "tribullet_color_yellow_new");
				break;
			case yellowStar:
				itemFactory.InitColorStarWithSprite (skillBomb, GetMoveStartIndex (), ColorId.Color3, "star_color_red_new");
				break;
			case blueRain:
				itemFactory.InitColorRainbowWithSprite (skillBomb, GetMoveStartIndex (), ColorId.Color0, "rainbow_color_lightblue_new");
				break;
			}
			skillBomb.AddComponent (CId.Companion_Skill_Add);
			WaitForEndTurnToReplace wait = skillBomb.AddComponent<WaitForEndTurnToReplace> (CId.WaitForEndTurnToReplace);
			wait.replaceIndex = 101;
		}
	}
}
