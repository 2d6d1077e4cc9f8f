using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class BombShootingSystem : ShootingSystem
	{
		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }
		[Inject]
		public IObjectives objectives { get; set; }

		protected override int[] GetTypeIds()
		{
			return new int[3] { CId.BoardPosition, CId.BombShooting, CId.Activated };
		}

		protected override void Process(Entity item)
		{
			item.RemoveComponent(CId.BombShooting);
			int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
			int fromIndex = item.GetComponent<Activated>(CId.Activated).fromIndex;
			int num = GetDirection(index, fromIndex);
			if (item.HasComponent(CId.ShootingDirection))
			{
				num = item.GetComponent<ShootingDirection>(CId.ShootingDirection).direction;
			}
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			CollectIndices(index, num, dictionary, startItemCanBlockForwardCollection: false);
			AddBlockDirectionEffect(index, num);
			AddBlockDirectionEffect(index, BoardNeighbors.OPPOSITE_OF(num));
			List<int> list = new List<int>(dictionary.Keys);
			Dictionary<int, int> dictionary2 = CollectNeighborLineIndices(num, -1, list);
			Dictionary<int, int> dictionary3 = CollectNeighborLineIndices(num, 1, list);
			List<int> list2 = new List<int>(dictionary2.Keys);
			List<int> list3 = new List<int>(dictionary3.Keys);
			list.AddRange(list2);
			list.AddRange(list3);
			animationHelper.AddDelayedAnimation(index, list, settings.bulletAnimationDelay);
			Shoot(index, list, hitOriginalPosition: true);
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event @event = new ItemEvents.Event
			{
				id = ItemEventId.Activated
			};
			@event.options["directions"] = new int[1] { num };
			@event.options["triple"] = true;
			AddExcludeDirs(@event, index, num, 0);
			if (list2.Count > 0)
			{
				AddExcludeDirs(@event, list2[0], num, -1);
			}
			if (list3.Count > 0)
			{
				AddExcludeDirs(@event, list3[0], num, 1);
			}
			itemEvents.events.Add(@event);
			item.AddComponent<PlaySound>(CId.PlaySound).audioId = AudioId.Bulletbomb;
			item.EnsureComponent<Damage>(CId.Damage).destroy = true;
			if (itemHelper.IsStoneBomb(item))
			{
				item.RemoveComponent(CId.Damage);
				item.RemoveComponent(CId.Activated);
				item.AddComponent(CId.BombShooting);
				ItemType component = item.GetComponent<ItemType>(CId.ItemType);
				objectives.AddType(component.id);
			}
			else if (itemHelper.IsCountDownStoneBomb(item))
			{
				RoundCount component2 = item.GetComponent<RoundCount>(CId.CountDownRoundEndBomb);
				component2.roundCount--;
				AddCountDownEvent(item, component2.roundCount);
				if (component2.roundCount > 0)
				{
					item.RemoveComponent(CId.Damage);
					item.RemoveComponent(CId.Activated);
					item.AddComponent(CId.BombShooting);
				}
				else
				{
					item.EnsureComponent<Hitpoints>(CId.Hitpoints).amount = 0;
					item.AddComponent(CId.Dissolvable);
				}
			}
			else if (itemHelper.IsCountDownBomb(item))
			{
				RoundCount component3 = item.GetComponent<RoundCount>(CId.CountDownBomb);
				component3.roundCount--;
				AddCountDownEvent(item, component3.roundCount);
				if (component3.roundCount > 0)
				{
					item.RemoveComponent(CId.Damage);
					item.RemoveComponent(CId.Activated);
					item.AddComponent(CId.BombShooting);
				}
				else
				{
					item.AddComponent(CId.Dissolvable);
				}
			}
			if (item.HasComponent(CId.Companion_Skill_Add))
			{
				passiveSkillDataPerRound_Game.UpdateCompanionFlag();
				item.RemoveComponent(CId.Companion_Skill_Add);
			}
		}

		private Dictionary<int, int> CollectNeighborLineIndices(int direction, int offset, IList<int> indices)
		{
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			int num = -1;
			for (int i = 0; num < 0 && i < indices.Count; i++)
			{
				int direction2 = (direction + offset + 6) % 6;
				num = board.GetNeighborIndex(indices[i], direction2);
			}
			if (num >= 0)
			{
				AddBlockDirectionEffect(num, direction);
				AddBlockDirectionEffect(num, BoardNeighbors.OPPOSITE_OF(direction));
				CollectIndices(num, direction, dictionary, startItemCanBlockForwardCollection: true);
			}
			return dictionary;
		}
	}
}
