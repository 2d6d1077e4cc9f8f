/*
 * Fires a bomb item as three parallel lines: the main line from its cell in the shooting
 * direction, plus one neighboring line on each side. The collected cells are animated with a delay
 * and shot, and an Activated view event describing the lines is queued. The bomb is then marked
 * for destruction. Stone bombs and countdown bombs instead rearm by restoring BombShooting and
 * dropping Damage and Activated, until a countdown runs out.
 */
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
			// Removed first; the rearm branches below add it back, so a rearmed bomb fires again
			// on its next activation.
			item.RemoveComponent(CId.BombShooting);
			int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
			int fromIndex = item.GetComponent<Activated>(CId.Activated).fromIndex;
			// The direction is derived from the cell the activation came from, unless a
			// ShootingDirection component fixes it.
			int direction = GetDirection(index, fromIndex);
			if (item.HasComponent(CId.ShootingDirection))
			{
				direction = item.GetComponent<ShootingDirection>(CId.ShootingDirection).direction;
			}
			Dictionary<int, int> indicesToDirections = new Dictionary<int, int>();
			CollectIndices(index, direction, indicesToDirections, startItemCanBlockForwardCollection: false);
			AddBlockDirectionEffect(index, direction);
			AddBlockDirectionEffect(index, BoardNeighbors.OPPOSITE_OF(direction));
			List<int> indices = new List<int>(indicesToDirections.Keys);
			// Offsets -1 and +1 turn the direction one step either way, giving the lines to the
			// left and right of the main line.
			Dictionary<int, int> leftIndicesToDirections = CollectNeighborLineIndices(direction, -1, indices);
			Dictionary<int, int> rightIndicesToDirections = CollectNeighborLineIndices(direction, 1, indices);
			List<int> leftIndices = new List<int>(leftIndicesToDirections.Keys);
			List<int> rightIndices = new List<int>(rightIndicesToDirections.Keys);
			indices.AddRange(leftIndices);
			indices.AddRange(rightIndices);
			animationHelper.AddDelayedAnimation(index, indices, settings.bulletAnimationDelay);
			Shoot(index, indices, hitOriginalPosition: true);
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event activatedEvent = new ItemEvents.Event
			{
				id = ItemEventId.Activated
			};
			activatedEvent.options["directions"] = new int[1] { direction };
			// Marks the event as a three-line shot. The exclude directions below use offset 0 for
			// the bomb cell, and -1 or +1 for the first cell of each side line when that line
			// exists.
			activatedEvent.options["triple"] = true;
			AddExcludeDirs(activatedEvent, index, direction, 0);
			if (leftIndices.Count > 0)
			{
				AddExcludeDirs(activatedEvent, leftIndices[0], direction, -1);
			}
			if (rightIndices.Count > 0)
			{
				AddExcludeDirs(activatedEvent, rightIndices[0], direction, 1);
			}
			itemEvents.events.Add(activatedEvent);
			item.AddComponent<PlaySound>(CId.PlaySound).audioId = AudioId.Bulletbomb;
			// Destruction is the default; the stone and countdown branches undo it by removing
			// Damage.
			item.EnsureComponent<Damage>(CId.Damage).destroy = true;
			if (itemHelper.IsStoneBomb(item))
			{
				item.RemoveComponent(CId.Damage);
				item.RemoveComponent(CId.Activated);
				item.AddComponent(CId.BombShooting);
				ItemType itemType = item.GetComponent<ItemType>(CId.ItemType);
				objectives.AddType(itemType.id);
			}
			else if (itemHelper.IsCountDownStoneBomb(item))
			{
				RoundCount roundCount = item.GetComponent<RoundCount>(CId.CountDownRoundEndBomb);
				roundCount.roundCount--;
				// A countdown of 1 becomes 0 here, so the else branch zeros the hitpoints and
				// makes the bomb dissolvable.
				AddCountDownEvent(item, roundCount.roundCount);
				if (roundCount.roundCount > 0)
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
				RoundCount roundCount = item.GetComponent<RoundCount>(CId.CountDownBomb);
				roundCount.roundCount--;
				AddCountDownEvent(item, roundCount.roundCount);
				if (roundCount.roundCount > 0)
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

		/// <summary>
		/// Finds where a side line starts by trying the main-line cells in order until one has a
		/// neighbor in the side direction. It then collects a line from there in the main
		/// direction. A negative lineStart means no neighbor was found, and an empty map is
		/// returned.
		/// </summary>
		private Dictionary<int, int> CollectNeighborLineIndices(int direction, int offset, IList<int> indices)
		{
			Dictionary<int, int> indicesToDirections = new Dictionary<int, int>();
			int lineStart = -1;
			for (int i = 0; lineStart < 0 && i < indices.Count; i++)
			{
				// Adding 6 before the modulo keeps the result in 0..5: direction 0 with offset -1
				// gives 5, and direction 5 with offset 1 gives 0.
				int sideDirection = (direction + offset + 6) % 6;
				lineStart = board.GetNeighborIndex(indices[i], sideDirection);
			}
			if (lineStart >= 0)
			{
				AddBlockDirectionEffect(lineStart, direction);
				AddBlockDirectionEffect(lineStart, BoardNeighbors.OPPOSITE_OF(direction));
				CollectIndices(lineStart, direction, indicesToDirections, startItemCanBlockForwardCollection: true);
			}
			return indicesToDirections;
		}
	}
}
