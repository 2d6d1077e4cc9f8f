using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class BulletShootingSystem : ShootingSystem
	{
		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }
		[Inject]
		public IObjectives objectives { get; set; }

		protected override int[] GetTypeIds()
		{
			return new int[3] { CId.BoardPosition, CId.BulletShooting, CId.Activated };
		}

		protected override void Process(Entity item)
		{
			ItemType component = item.GetComponent<ItemType>(CId.ItemType);
			item.RemoveComponent(CId.BulletShooting);
			int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
			int fromIndex = item.GetComponent<Activated>(CId.Activated).fromIndex;
			int num = GetDirection(index, fromIndex);
			if (item.HasComponent(CId.ShootingDirection))
			{
				num = item.GetComponent<ShootingDirection>(CId.ShootingDirection).direction;
			}
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			CollectIndices(index, num, dictionary, startItemCanBlockForwardCollection: false);
			List<int> list = new List<int>(dictionary.Keys);
			float num2 = 0f;
			if (item.HasComponent(CId.ItemEventsBaseDelay))
			{
				num2 = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
			}
			int count = list.Count;
			for (int i = 0; i < count; i++)
			{
				board.GetItemAt(LayerId.Items, list[i]).EnsureComponent<Bullet_Dissolve>(CId.Bullet_Activated).direction = dictionary[list[i]];
			}
			AddBlockDirectionEffect(index, num);
			AddBlockDirectionEffect(index, BoardNeighbors.OPPOSITE_OF(num));
			animationHelper.AddDelayedAnimation(index, list, settings.bulletAnimationDelay, num2);
			Shoot(index, list, hitOriginalPosition: true);
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event @event = new ItemEvents.Event
			{
				id = ItemEventId.Activated
			};
			@event.options["directions"] = new int[1] { num };
			@event.delay = num2;
			AddExcludeDirs(@event, index, num);
			itemEvents.events.Add(@event);
			PlaySound playSound = item.AddComponent<PlaySound>(CId.PlaySound);
			playSound.audioId = AudioId.Bullet;
			playSound.delay = num2;
			item.EnsureComponent<Damage>(CId.Damage).destroy = true;
			if (itemHelper.IsStoneBomb(item))
			{
				item.RemoveComponent(CId.Damage);
				item.RemoveComponent(CId.Activated);
				item.AddComponent(CId.BulletShooting);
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
					item.AddComponent(CId.BulletShooting);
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
					item.AddComponent(CId.BulletShooting);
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
	}
}
