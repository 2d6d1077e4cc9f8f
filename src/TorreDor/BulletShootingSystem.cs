/*
 * Fires a bullet item along a single line from its cell. Each collected cell's item is tagged with
 * the direction it was reached from, and the line is animated and shot. An Activated event and a
 * bullet sound are queued, all offset by an optional base delay. Afterwards the item is marked for
 * destruction, or rearmed if it is a stone bomb or a countdown bomb with rounds left.
 */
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
			// Read up front for the stone-bomb objective count near the end.
			ItemType itemType = item.GetComponent<ItemType>(CId.ItemType);
			item.RemoveComponent(CId.BulletShooting);
			int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
			int fromIndex = item.GetComponent<Activated>(CId.Activated).fromIndex;
			int direction = GetDirection(index, fromIndex);
			if (item.HasComponent(CId.ShootingDirection))
			{
				direction = item.GetComponent<ShootingDirection>(CId.ShootingDirection).direction;
			}
			Dictionary<int, int> indicesToDirections = new Dictionary<int, int>();
			CollectIndices(index, direction, indicesToDirections, startItemCanBlockForwardCollection: false);
			List<int> indices = new List<int>(indicesToDirections.Keys);
			// Stays 0 unless the entity has an ItemEventsBaseDelay; the same value shifts the
			// animation, the Activated event and the sound.
			float baseDelay = 0f;
			if (item.HasComponent(CId.ItemEventsBaseDelay))
			{
				baseDelay = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
			}
			int count = indices.Count;
			for (int i = 0; i < count; i++)
			{
				// Each hit item on the Items layer receives a Bullet_Activated component carrying
				// the direction stored for its cell by CollectIndices.
				board.GetItemAt(LayerId.Items, indices[i]).EnsureComponent<Bullet_Dissolve>(CId.Bullet_Activated).direction = indicesToDirections[indices[i]];
			}
			AddBlockDirectionEffect(index, direction);
			AddBlockDirectionEffect(index, BoardNeighbors.OPPOSITE_OF(direction));
			animationHelper.AddDelayedAnimation(index, indices, settings.bulletAnimationDelay, baseDelay);
			Shoot(index, indices, hitOriginalPosition: true);
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event activatedEvent = new ItemEvents.Event
			{
				id = ItemEventId.Activated
			};
			activatedEvent.options["directions"] = new int[1] { direction };
			activatedEvent.delay = baseDelay;
			AddExcludeDirs(activatedEvent, index, direction);
			itemEvents.events.Add(activatedEvent);
			PlaySound playSound = item.AddComponent<PlaySound>(CId.PlaySound);
			playSound.audioId = AudioId.Bullet;
			playSound.delay = baseDelay;
			item.EnsureComponent<Damage>(CId.Damage).destroy = true;
			if (itemHelper.IsStoneBomb(item))
			{
				item.RemoveComponent(CId.Damage);
				item.RemoveComponent(CId.Activated);
				item.AddComponent(CId.BulletShooting);
				objectives.AddType(itemType.id);
			}
			else if (itemHelper.IsCountDownStoneBomb(item))
			{
				// Stone countdown bombs use the CountDownRoundEndBomb counter. At 0 they get zero
				// hitpoints and become dissolvable; otherwise they rearm by restoring
				// BulletShooting.
				RoundCount roundCount = item.GetComponent<RoundCount>(CId.CountDownRoundEndBomb);
				roundCount.roundCount--;
				AddCountDownEvent(item, roundCount.roundCount);
				if (roundCount.roundCount > 0)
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
				// Plain countdown bombs rearm the same way, but at 0 they only become dissolvable,
				// without their hitpoints being touched.
				RoundCount roundCount = item.GetComponent<RoundCount>(CId.CountDownBomb);
				roundCount.roundCount--;
				AddCountDownEvent(item, roundCount.roundCount);
				if (roundCount.roundCount > 0)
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
			// The companion flag is updated once, and the marker is removed so later activations
			// do not update it again.
			if (item.HasComponent(CId.Companion_Skill_Add))
			{
				passiveSkillDataPerRound_Game.UpdateCompanionFlag();
				item.RemoveComponent(CId.Companion_Skill_Add);
			}
		}
	}
}
