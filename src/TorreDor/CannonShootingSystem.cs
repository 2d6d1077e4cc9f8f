using System;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class CannonShootingSystem : ShootingSystem
	{
		[Inject]
		public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }
		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }

		protected override int[] GetTypeIds()
		{
			return new int[4]
			{
				CId.BoardPosition,
				CId.CannonShooting,
				CId.Rotating,
				CId.Activated
			};
		}

		protected override void Process(Entity item)
		{
			item.RemoveComponent(CId.Activated);
			int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
			int direction = item.GetComponent<Rotating>(CId.Rotating).direction;
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			board.CollectInDirection(index, direction, dictionary, startItemCanBlock: false);
			List<int> list = new List<int>(dictionary.Keys);
			if (list.Contains(index))
			{
				list.Remove(index);
			}
			float num = 0f;
			if (item.HasComponent(CId.ItemEventsBaseDelay))
			{
				num = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
			}
			animationHelper.AddDelayedAnimation(index, list, settings.bulletAnimationDelay, num);
			Shoot(index, list, hitOriginalPosition: false);
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event @event = itemEvents.GetEventByID(ItemEventId.Activated);
			if (@event == null)
			{
				@event = new ItemEvents.Event
				{
					id = ItemEventId.Activated
				};
				itemEvents.events.Add(@event);
			}
			@event.options["directions"] = new int[1] { direction };
			@event.delay = num;
			bool flag = true;
			if (item.HasComponent(CId.DelayMovesToRemove))
			{
				DelayMovesToRemove component = item.GetComponent<DelayMovesToRemove>(CId.DelayMovesToRemove);
				if (component.deltaMoves > 0)
				{
					component.deltaMoves--;
				}
				if (component.deltaMoves > 0)
				{
					flag = false;
				}
			}
			if (!flag)
			{
				item.EnsureComponent(CId.ToActivateOnceOnHit);
			}
			if (item.HasComponent(CId.CountDownCannon))
			{
				RoundCount component2 = item.GetComponent<RoundCount>(CId.CountDownCannon);
				component2.roundCount--;
				AddCountDownEvent(item, component2.roundCount);
			}
			if (flag && item.HasComponent(CId.DissolveAfterActivation))
			{
				itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				ItemEvents.Event event2 = new ItemEvents.Event
				{
					id = ItemEventId.Dissolve
				};
				event2.AddBaseDelay(item);
				itemEvents.events.Add(event2);
				if (item.HasComponent(CId.SpawnItemByType))
				{
					event2.options["delay"] = 0.5f;
					removeAndScoreItem.Dispatch(item, new RemoveAndScoreItem.Options
					{
						removeView = false,
						spawnItem = true
					});
				}
				else
				{
					removeAndScoreItem.Dispatch(item, new RemoveAndScoreItem.Options
					{
						removeView = false,
						spawnItem = false
					});
				}
			}
			PlaySound playSound = item.AddComponent<PlaySound>(CId.PlaySound);
			playSound.audioId = AudioId.Bullet;
			playSound.delay = num;
			if (flag && item.HasComponent(CId.Companion_Skill_Add))
			{
				passiveSkillDataPerRound_Game.UpdateCompanionFlag();
				item.RemoveComponent(CId.Companion_Skill_Add);
			}
		}
	}
}
