/*
 * Fires a rotating cannon along its current facing. Unlike the bomb and bullet shooters, it keeps
 * its CannonShooting component and only drops Activated, so it can fire repeatedly. It shoots the
 * collected line, reuses or creates the Activated event, and plays a bullet sound. A
 * DelayMovesToRemove counter decides whether this shot is the last; only then can the cannon
 * dissolve, be removed and scored, and update the companion flag.
 */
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
			Dictionary<int, int> indicesToDirections = new Dictionary<int, int>();
			board.CollectInDirection(index, direction, indicesToDirections, startItemCanBlock: false);
			List<int> indices = new List<int>(indicesToDirections.Keys);
			// The collected line may include the cannon's own cell; removing it keeps that cell
			// out of the shot, matching hitOriginalPosition false.
			if (indices.Contains(index))
			{
				indices.Remove(index);
			}
			float baseDelay = 0f;
			if (item.HasComponent(CId.ItemEventsBaseDelay))
			{
				baseDelay = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
			}
			animationHelper.AddDelayedAnimation(index, indices, settings.bulletAnimationDelay, baseDelay);
			Shoot(index, indices, hitOriginalPosition: false);
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			// An existing Activated event is reused, so its directions and delay are overwritten
			// rather than a second event being added.
			ItemEvents.Event activatedEvent = itemEvents.GetEventByID(ItemEventId.Activated);
			if (activatedEvent == null)
			{
				activatedEvent = new ItemEvents.Event
				{
					id = ItemEventId.Activated
				};
				itemEvents.events.Add(activatedEvent);
			}
			activatedEvent.options["directions"] = new int[1] { direction };
			activatedEvent.delay = baseDelay;
			bool readyToRemove = true;
			if (item.HasComponent(CId.DelayMovesToRemove))
			{
				DelayMovesToRemove delayMovesToRemove = item.GetComponent<DelayMovesToRemove>(CId.DelayMovesToRemove);
				// Example: deltaMoves 2 becomes 1 and the cannon stays; 1 becomes 0 and it is
				// ready; 0 stays 0 and it is ready.
				if (delayMovesToRemove.deltaMoves > 0)
				{
					delayMovesToRemove.deltaMoves--;
				}
				if (delayMovesToRemove.deltaMoves > 0)
				{
					readyToRemove = false;
				}
			}
			if (!readyToRemove)
			{
				// A cannon that is not ready yet gets ToActivateOnceOnHit.
				item.EnsureComponent(CId.ToActivateOnceOnHit);
			}
			if (item.HasComponent(CId.CountDownCannon))
			{
				RoundCount roundCount = item.GetComponent<RoundCount>(CId.CountDownCannon);
				roundCount.roundCount--;
				AddCountDownEvent(item, roundCount.roundCount);
			}
			if (readyToRemove && item.HasComponent(CId.DissolveAfterActivation))
			{
				itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				ItemEvents.Event dissolveEvent = new ItemEvents.Event
				{
					id = ItemEventId.Dissolve
				};
				dissolveEvent.AddBaseDelay(item);
				itemEvents.events.Add(dissolveEvent);
				// Both dispatches keep the view (removeView false). With SpawnItemByType, the
				// dissolve gets a 0.5 delay option and an item spawn is requested.
				if (item.HasComponent(CId.SpawnItemByType))
				{
					dissolveEvent.options["delay"] = 0.5f;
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
			playSound.delay = baseDelay;
			if (readyToRemove && item.HasComponent(CId.Companion_Skill_Add))
			{
				passiveSkillDataPerRound_Game.UpdateCompanionFlag();
				item.RemoveComponent(CId.Companion_Skill_Add);
			}
		}
	}
}
