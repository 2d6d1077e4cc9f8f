/*
 * Hits the fields around a combo of board indices. FindHittableNeighbors chooses the neighbors,
 * and HitAllLayersSignal runs on each of them. The boss hit then gets those neighbors and the
 * combo size. Finally a wheel hit is sent, colored by the first combo item that has a color; if
 * none has one, no wheel hit is sent.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
	public class HitNeighbors : Command
	{
		[Inject]
		public IList<int> items { get; set; }

		[Inject]
		public bool destroy { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public HitAllLayersSignal hitAllLayers { get; set; }

		[Inject]
		public HitBossSignal hitBoss { get; set; }

		[Inject]
		public HitWheelSignal hitWheel {get;set;}

		[Inject]
		public IItemHelper itemHelper { get; set; }

		override public void Execute()
		{
			IList<int> neighbors = FindHittableNeighbors();

			foreach(int neighborIndex in neighbors)
			{
				hitAllLayers.Dispatch(neighborIndex, destroy);
			}

			hitBoss.Dispatch(neighbors, items.Count, false);

			for(int i = 0; i < items.Count; ++i)
			{
				Entitas.Entity combi = board.GetItemAt(LayerId.Items, items[i]);
				if(combi.HasComponent(CId.ItemColor))
				{
					TorreDor.ItemColor itemColor = combi.GetComponent<TorreDor.ItemColor>(CId.ItemColor);
					HitWheelData data = new HitWheelData();
					data.comboIndices = items;
					data.neighborIndices = neighbors;
					data.hitColor = itemColor.id;
					hitWheel.Dispatch(data);
					return;
				}
			}
		}

		/// <summary>
		/// Returns only neighbors that hold an item with HittableByNeighbor. hittableIndices starts
		/// with the combo itself, so combo fields are never returned, and it marks each visited
		/// neighbor so none is listed twice.
		/// </summary>
		IList<int> FindHittableNeighbors()
		{
			List<int> hittableIndices = new List<int>(items);
			List<int> decorationIndices = new List<int>();

			foreach(int index in items)
			{
				if (IsHittingNeighbors(index))
				{
					IList<int> neighbors = board.GetNeighborIndices(index);

					foreach (int neighbor in neighbors)
					{
						// Stop-destroying fields, and fields that HaveNoBlockEdgeNeighbor rejects
						// against the combo, are marked as seen but not returned. A later combo
						// cell that reaches the same field skips it too.
						if (itemHelper.IsStopDestroying(neighbor) || !board.HaveNoBlockEdgeNeighbor (neighbor, items))
						{
							if (!hittableIndices.Contains(neighbor))
							{
								hittableIndices.Add(neighbor);
							}
						}
						else if(!hittableIndices.Contains(neighbor))
						{
							hittableIndices.Add(neighbor);

							foreach (Entitas.Entity item in board.GetItemsAt(neighbor))
							{
								if (item.HasComponent(CId.HittableByNeighbor))
								{
									decorationIndices.Add(neighbor);
									break;
								}
							}
						}
					}
				}
			}

			return decorationIndices;
		}

		/// <summary>
		/// Decides whether a combo field hits its neighbors, defaulting to true. Scanning from the
		/// last entry to the first, SwapBlocking sets false and NeighborHitting sets true, so the
		/// entry nearest the start of the stack decides. Example: [NeighborHitting item,
		/// SwapBlocking cover] ends true.
		/// </summary>
		private bool IsHittingNeighbors(int index)
		{
			IList<Entitas.Entity> itemStack = board.GetItemsAt(index);

			bool isHittingNeighbors = true;

			for(int itemIndex = itemStack.Count-1; itemIndex >= 0; --itemIndex)
			{
				Entitas.Entity item = itemStack[itemIndex];

				if(item.HasComponent(CId.SwapBlocking))
				{
					isHittingNeighbors = false;
				}

				if(item.HasComponent(CId.NeighborHitting))
				{
					isHittingNeighbors = true;
				}
			}

			return isHittingNeighbors;
		}
	}
}
