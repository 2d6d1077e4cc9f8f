/*
 * Spreads viral items by at most one field per run. The board indices are shuffled, and the first
 * viral item found with an infectable, unblocked neighbor that no block edge separates spreads
 * into it. A new viral entity is initialized at the source and moved to the neighbor, while the
 * neighbor's item is removed unscored after a delay that matches the move. RenderResultingBoard is
 * entered whether or not anything spread.
 */
using strange.extensions.command.impl;
using System.Collections.Generic;
using Alsanor.Utils;
using Entitas;

namespace TorreDor
{
	public class HandleViralSpreading : Command
	{
		[Inject]
		public IViralSpread viralSpread { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public IGamePhases phases { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IAudioService audioService { get; set; }

		[Inject]
		public DelayMoveItemToSignal delayMoveItemTo { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public IEntityCache itemCache { get; set; }

		[Inject]
		public RemoveAndScoreItemSignal removeAndScore { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public IRound round { get; set; }

		override public void Execute()
		{
			// Cleared first, so the flag is reset even when nothing spreads.
			viralSpread.isSpreading = false;

			var indices = new List<int>(board.allIndices);

			indices.Shuffle();

			var hasSpread = false;

			// hasSpread ends both loops after the first spread.
			for (int i = 0, count = indices.Count; i < count && !hasSpread; ++i)
			{
				int index = indices[i];

				Entitas.Entity item = board.GetItemAt(LayerId.Items, index);

				if (item.HasComponent(CId.Viral))
				{
					IList<int> neighbors = board.GetNeighborIndices(index);

					neighbors.Shuffle();

					for (int j = 0, ncount = neighbors.Count; j < ncount && !hasSpread; ++j)
					{
						var neighborIndex = neighbors[j];

						Entitas.Entity neighborItem = board.GetItemAt(LayerId.Items, neighborIndex);

						if (neighborItem.HasComponent(CId.Infectable) && !itemHelper.IsBlocked(neighborIndex) && !board.HaveBlockEdge(index, neighborIndex))
						{
							Entitas.Entity viralItem = itemCache.CreateEntity();
							itemFactory.InitViralItem(viralItem, index);

							// PreventScoring keeps the removal below from scoring the infected
							// item.
							neighborItem.AddComponent(CId.PreventScoring);
							// Twice the snap-in plus 0.7 equals the new item's move delay plus
							// duration, so the old item is destroyed as the copy arrives. Example:
							// a snap-in of 0.25 s gives a 0.5 s move after 0.7 s, with destruction
							// at 1.2 s.
							neighborItem.EnsureComponent<Delay>(CId.DelayDestroy).delay = settings.snapInDuration * 2.0f + 0.7f;
							
							removeAndScore.Dispatch(neighborItem, new RemoveAndScoreItem.Options { removeView = true, spawnItem = false });
							AddItemEvent(neighborItem);
							// The Copy event goes on the source viral item, and the Remove event
							// on the infected one.
							AddCopyItemEvent(item);

							//MovingTime provider
							IMoveTime moveTime = new MoveTime
							{
								duration = settings.snapInDuration * 2.0f,
								delay = 0.7f
							};

							delayMoveItemTo.Dispatch(viralItem, neighborIndex, moveTime, false);
							audioService.Play(AudioId.GrowCheese);

							hasSpread = true;
							// Each spread adds one to the Viral winning condition.
							round.AddToWinningCondition(ItemTypeId.Viral, 1);
						}
					}
				}
			}

			phases.Enter(PhaseType.RenderResultingBoard);
		}

		private void AddItemEvent(Entitas.Entity item)
		{
			ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

			ItemEvents.Event itemEvent = new ItemEvents.Event
			{
				id = ItemEventId.Remove
			};

			events.events.Add(itemEvent);
		}

		private void AddCopyItemEvent(Entitas.Entity item)
		{
			ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

			ItemEvents.Event itemEvent = new ItemEvents.Event
			{
				id = ItemEventId.Copy
			};

			events.events.Add(itemEvent);
		}
	}
}
