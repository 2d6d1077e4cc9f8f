/*
 * Runs one step of the end-of-round bonus. While used moves plus placed items stay below maxMoves,
 * it swaps a random normal gem for a random bomb-type item and enters the render phase, counting
 * the step in lastHurrah.movesPlaced. After that it activates every activatable item through
 * LastHurrahHelper and enters item handling, with scoring set as the next phase.
 */
using System;
using strange.extensions.command.impl;
using TorreDor;
using Alsanor.Utils;
using Entitas;

namespace TorreDor {
	public class LastHurrahHandleItemPlacing : Command {
		[Inject]
		public ILastHurrah lastHurrah { get; set;}
		[Inject]
		public IItemHelper itemHelper { get; set;}
		[Inject]
		public IRound round { get; set;}
		[Inject]
		public RemoveAndScoreItemSignal removeAndScoreItem { get; set;}
		[Inject]
		public DissolveItemSignal dissolveItem { get; set;}
		[Inject]
		public IBoard board { get; set;}
		[Inject]
		public IItemFactory itemFactory{ get; set;}
		[Inject]
		public MoveItemToSignal moveItemTo { get; set;}
		[Inject]
		public UpdateGameUISignal updateGameUI { get; set;}
		[Inject]
		public IGamePhases phases { get; set;}
		[Inject]
		public ISettings settings { get; set;}

		/// <summary>
		/// Bomb fills two of the four entries, so a uniform pick would choose it half the time.
		/// </summary>
		ItemTypeId[] _placableItems = new [] { ItemTypeId.Bomb, ItemTypeId.Bomb, ItemTypeId.DoubleBomb, ItemTypeId.BulletStar };

		public override void Execute() {
			if (round.moves + lastHurrah.movesPlaced < round.maxMoves) {
				var normalGems = itemHelper.GetItems(ItemTypeId.Normal);
				if (normalGems.Count > 0) {
					var shouldAnimatedDissolveAndBounce = true;

					// Once the shrinking duration drops under 0.1, the animated dissolve and
					// bounce are dropped and a fixed 0.25 is used instead.
					var spawnDuration = CalculateSpawnDuration();
					if (spawnDuration < 0.1f) {
						spawnDuration = 0.25f;
						shouldAnimatedDissolveAndBounce = false;
					}

					var gem = normalGems.Random();
					var index = gem.GetComponent<BoardPosition>(CId.BoardPosition).index;
					RemoveNormalGem(gem, shouldAnimatedDissolveAndBounce, spawnDuration);
					SpawnItem(shouldAnimatedDissolveAndBounce, spawnDuration, index);
					phases.Enter(PhaseType.LastHurrahRenderItemPlacing);
				}

				// Counted even when no normal gem was left, so each call uses up one remaining
				// move.
				lastHurrah.movesPlaced += 1;
				updateGameUI.Dispatch();
			} else {
				LastHurrahHelper.ActivateItems(board, settings);
				lastHurrah.nextPhase = PhaseType.LastHurrahScoring;
				phases.Enter(PhaseType.LastHurrahHandleItems);
			}
		}

		/// <summary>
		/// Returns d - max(0, d - 0.1) * f / 4, where d is the configured duration and f is
		/// movesPlaced^1.3, or 1 for zero placements. With d = 1, placements 0 and 1 give 0.775, 2
		/// gives about 0.45, and 3 gives about 0.06, which Execute replaces with 0.25.
		/// </summary>
		float CalculateSpawnDuration() {
			var randomPartDuration = settings.lastHurrahSpawnAnimationDuration - 0.1f;

			randomPartDuration = Math.Max(0, randomPartDuration);

			return settings.lastHurrahSpawnAnimationDuration - randomPartDuration * (	(lastHurrah.movesPlaced > 0)
																							? (float)Math.Pow(lastHurrah.movesPlaced, 1.3f)
																							: 1
			                                                             			) / 4f;
		}

		/// <summary>
		/// When animated, the gem's item events are delayed by the spawn duration and get a
		/// LastHurrah event; otherwise its view is removed at once. spawnItem is false because
		/// SpawnItem places the replacement itself.
		/// </summary>
		void RemoveNormalGem(Entitas.Entity gem, bool shouldAnimatedDissolveAndBounce, float spawnDuration) {
			if (shouldAnimatedDissolveAndBounce) {
				var itemEventsBaseDelay = gem.EnsureComponent<Delay>(CId.ItemEventsBaseDelay);
				itemEventsBaseDelay.delay = spawnDuration;

				var itemEvents = gem.EnsureComponent<ItemEvents>(CId.ItemEvents);
				itemEvents.events.Add(new ItemEvents.Event{ id = ItemEventId.LastHurrah });
			}
			removeAndScoreItem.Dispatch(gem, new RemoveAndScoreItem.Options{ removeView = !shouldAnimatedDissolveAndBounce, spawnItem = false });
			dissolveItem.Dispatch(gem);
		}

		void SpawnItem(bool shouldAnimatedDissolveAndBounce, float spawnDuration, int index) {
			// Reuses the entity the board holds at the gem's index and strips its components so
			// the Init call builds the new item from nothing, starting at board.GetIndex(0, -2)
			// and then moving to index.
			var item = board.GetItemAt(LayerId.Items, index);
			item.RemoveAllComponents();
			var fallIndex = board.GetIndex(0, -2);
			InitRandomItem(item, fallIndex);

			moveItemTo.Dispatch(item, index, spawnDuration, shouldAnimatedDissolveAndBounce);
		}

		void InitRandomItem(Entitas.Entity item, int index) {
			switch(_placableItems.Random()) {
				case ItemTypeId.BulletStar:
				itemFactory.InitBulletStar(item, index);
				break;
				case ItemTypeId.DoubleBomb:
				itemFactory.InitDoubleBomb(item, index);
				break;
				default:
				itemFactory.InitBomb(item, index);
				break;
			}
			var playSound = item.AddComponent<PlaySound>(CId.PlaySound);
			playSound.audioId = AudioId.LastHurrahSpawn;
			// Only the first placement plays the LastHurrah sound instead of the spawn sound,
			// because movesPlaced is incremented after this runs.
			if (lastHurrah.movesPlaced == 0) {
				playSound.audioId = AudioId.LastHurrah;
			}
		}
	}
}
