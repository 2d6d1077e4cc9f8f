/*
 * Swaps the item at the chosen cell for a skill ice-cream item that moves in from the move-start
 * index. AddSpecial passes the current items-layer entity to InitSpecial. InitSpecial removes the
 * item at the cell and rebuilds the returned entity through the factory. It marks the entity as
 * companion-added and as a spawn item whose spawn set is named by the skill's param_3, then
 * animates its move to the cell.
 */
using UnityEngine;
using Entitas;
using Alsanor.Utils;

namespace TorreDor
{
	public class ReplaceIceAndSpawnBomb : SkillPlaceSpecialCompanion
	{
		protected override void AddSpecial (int index)
		{
			Entity ice = board.GetItemAt (LayerId.Items, index);
			InitSpecial (ice, index);
		}

		/// <summary>
		/// Maps the current fighting avatar's type to a colour; unmatched types fall back to
		/// Color0, the same value as the dragon.
		/// </summary>
		private ColorId GetColorIdByAvatar()
		{
			var type = user.avatarData.GetAvatarType(user.avatarData.currentFightAvatarID);

			if(type == CharacterConstants.CHARACTER_TYPE_ID_PENGUIN)
			{
				return ColorId.Color5;
			}
			if(type == CharacterConstants.CHARACTER_TYPE_ID_BEAR)
			{
				return  ColorId.Color4;
			}
			if (type == CharacterConstants.CHARACTER_TYPE_ID_PIG)
			{
				return ColorId.Color3;
			}
			if (type == CharacterConstants.CHARACTER_TYPE_ID_CAT)
			{
				return  ColorId.Color2;
			}
			if (type == CharacterConstants.CHARACTER_TYPE_ID_DRAGON)
			{
				return  ColorId.Color0;
			}

			return ColorId.Color0;
		}

		protected override void InitSpecial (Entity item_, int index)
		{
			skillType = CompanionTypeId.S_ReplaceIceAndSpawnBomb;
			ISkill skill = skillDic.getSkillByID (companion.skillID);
			int colorID = skill.param_2;
			string bomb = skill.param_3;
			var ice = RemoveItem(index);

			ColorId avatarColor = GetColorIdByAvatar ();

			// The ice cream starts at the move-start index, and AddMoveAnimation below carries it
			// to the target cell.
			itemFactory.InitSkillIceCream (ice, GetMoveStartIndex (),false,2);
			ice.AddComponent (CId.Companion_Skill_Add);
			ice.AddComponent (CId.SpawnItem);
			ice.AddComponent<SpawnSet> (CId.SpawnSet).spawnSetName = bomb;

			AddMoveAnimation (ice, index, GetMoveDelay(0));
		}
	}
}
