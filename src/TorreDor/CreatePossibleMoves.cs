/*
 * Recolours swappable gems so the board gains the requested number of possible moves without
 * creating an immediate combo. Init collects the recolourable items, their colour palette and a
 * baseline move count. Each attempt tries a single recolour, then a paired recolour of neighbours,
 * and raises the baseline when one succeeds. If the board still has no possible move, a gem is
 * turned into a bullet instead; the final move count is returned through the injected return
 * value.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Alsanor.Utils;
using Entitas;

namespace TorreDor
{
	public class CreatePossibleMoves : Command
	{
		[Inject]
		public int numberOfMoves { get; set; }

		[Inject]
		public ReturnValue<int> possibleMoves { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public IColors colors { get; set; }

		[Inject]
		public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public ILevel level { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public IFindPossibleMovesHelper findPossibleMoves { get; set; }

		[Inject]
		public IFindCombosHelper findCombos { get; set; }
		
		/// <summary>
		/// Shared working state: the recolourable items and colours from Init, scratch lists reused
		/// by every search, the current move baseline, and the count reached by the last successful
		/// recolour.
		/// </summary>
		private List<Entitas.Entity> _colorItems = new List<Entitas.Entity>();
		private IList<ColorId> _colors = new List<ColorId>();
		private IList<PossibleMove> _possibleMoves = new List<PossibleMove>();
		private IList<Combo> _combos = new List<Combo>();
		private List<int> _itemsChanged = new List<int>();
		private int _possibleMovesAmount;
		private int _possibleMovesCreatedAmount;

		public override void Execute()
		{
			Init();
			var anyMoveCreated = false;
			for (int moveIndex = 0; moveIndex < numberOfMoves; moveIndex++)
			{
				// Reversing the candidates before each attempt makes consecutive attempts start
				// their search from opposite ends of the list.
				_colorItems.Reverse();
				var moveCreated = CreateSingleSwapMove();
				if (!moveCreated)
				{
					moveCreated = CreateDoubleSwapMove();
				}
				if (moveCreated)
				{
					anyMoveCreated = true;
					// The successful count becomes the new baseline, so the next attempt must add
					// a further move to succeed.
					_possibleMovesAmount = _possibleMovesCreatedAmount;
				}
			}
			// The bullet fallback runs only when no move exists at all; if it succeeds, the count
			// is reported as 1.
			if (_possibleMovesAmount == 0)
			{
				if (AddBullet())
				{
					anyMoveCreated = true;
					_possibleMovesAmount = 1;
				}
				else
				{
					Log.Info("CREATE MOVE : COLOR ITEMS COUNT = " + _colorItems.Count);
					Log.Warning("FAILED TO CREATE POSSIBLE MOVE [" + level.name + "]");
				}
			}
			possibleMoves.value = _possibleMovesAmount;

			if (anyMoveCreated)
			{
				anyMoveCreated = false;
			}
		}

		private void Init()
		{
			_colorItems.Clear();
			_colors.Clear();
			for (int i=0; i<board.count; i++)
			{
				var item = board.GetItemAt(LayerId.Items, i);
				var color = item.GetComponent<ItemColor>(CId.ItemColor);
				// Climbing and NoChangeColor items are left out, so they are never recoloured or
				// picked for the bullet.
				if (color != null && !item.HasComponent(CId.Climbing) && !item.HasComponent(CId.NoChangeColor))
				{
					_colorItems.Add(item);
					_colors.Ensure(color.id);
				}
			}
			_possibleMoves.Clear();
			// The baseline counts moves across all board indices before any recolour.
			findPossibleMoves.Execute(_possibleMoves, board.allIndices, false, true);
			_possibleMovesAmount = _possibleMoves.Count;
			Log.Assert(_colorItems.Count > 0, "CreatePossibleMove : No swappable color items found");
		}

		/// <summary>
		/// Tries each palette colour on an item. For every neighbour that is also recolourable, it
		/// then tries every palette colour on that neighbour, passing the first item's index as
		/// changed so the combo check covers both cells. On failure the first item's colour is
		/// restored; on success it keeps the new colour and is flagged for a view update.
		/// </summary>
		private bool CreateDoubleSwapMove()
		{
			var moveCreated = false;
			for (int ci1=0; ci1<_colorItems.Count; ci1++)
			{
				var item = _colorItems[ci1];
				var color = item.GetComponent<ItemColor>(CId.ItemColor);
				var pos = item.GetComponent<BoardPosition>(CId.BoardPosition);
				var oldColor = color.id;
				for (int i1=0; i1<_colors.Count; i1++)
				{
					var newColor = _colors[i1];
					color.id = newColor;
					var neighbors = board.GetNeighborIndices(pos.index);
					for (int n=0; n<neighbors.Count; n++)
					{
						var nIndex = neighbors[n];
						var neighbor = board.GetItemAt(LayerId.Items, nIndex);
						if (_colorItems.Contains(neighbor))
						{
							for (int ci2=0; ci2<_colors.Count; ci2++)
							{
								var newColor2 = _colors[ci2];
								_itemsChanged.Clear();
								_itemsChanged.Add(pos.index);
								moveCreated = HandleColorSwap(neighbor, newColor2, _itemsChanged);
								if (moveCreated)
								{
									break;
								}
							}
							if (moveCreated)
							{
								break;
							}
						}
					}
					if (moveCreated)
					{
						break;
					}
				}
				if (moveCreated)
				{
					item.EnsureComponent(CId.UpdateViewColor);
					break;
				}
				color.id = oldColor;
			}
			return moveCreated;
		}

		/// <summary>
		/// Tries every other palette colour on each item in list order and stops at the first
		/// recolour HandleColorSwap accepts.
		/// </summary>
		private bool CreateSingleSwapMove()
		{
			var moveCreated = false;
			for (int ci=0; ci<_colorItems.Count; ci++)
			{
				var item = _colorItems[ci];
				var color = item.GetComponent<ItemColor>(CId.ItemColor);
				for (int i1=0; i1<_colors.Count; i1++)
				{
					var newColor = _colors[i1];
					if (color.id != newColor)
					{
						_itemsChanged.Clear();
						moveCreated = HandleColorSwap(item, newColor, _itemsChanged);
						if (moveCreated)
						{
							break;
						}
					}
				}
				if (moveCreated)
				{
					break;
				}
			}
			return moveCreated;
		}

		/// <summary>
		/// Applies the new colour, gathers the changed cells with their neighbours and searches
		/// only those indices for moves. The recolour is kept only if that count exceeds the
		/// baseline and the changed cells form no combo; baseline 0 with 1 move found and no combo
		/// keeps it and records 1. Otherwise the old colour is restored. The caller's changed list
		/// is extended in place with the item's index.
		/// </summary>
		private bool HandleColorSwap(Entitas.Entity item, ColorId newColor, List<int> itemsChanged)
		{
			var moved = false;
			var color = item.GetComponent<ItemColor>(CId.ItemColor);
			var oldColor = color.id;
			color.id = newColor;
			var pos = item.GetComponent<BoardPosition>(CId.BoardPosition);
			itemsChanged.Add(pos.index);
			var indicesChanged = new List<int>();
			for (int i=0; i<itemsChanged.Count; i++)
			{
				var changedIndex = itemsChanged[i];
				var neighbors = board.GetNeighborIndices(changedIndex);
				indicesChanged.AddRange(neighbors);
				indicesChanged.Add(changedIndex);
			}
			indicesChanged.Sort();
			_possibleMoves.Clear();
			findPossibleMoves.Execute(_possibleMoves, indicesChanged, false, false);
			if (_possibleMoves.Count > _possibleMovesAmount)
			{
				_combos.Clear();
				findCombos.Execute(_combos, itemsChanged, true);
				if (_combos.Count == 0)
				{
					item.EnsureComponent(CId.UpdateViewColor);
					moved = true;
					_possibleMovesCreatedAmount = _possibleMoves.Count;
				}
			}
			if (!moved)
			{
				color.id = oldColor;
			}
			return moved;
		}

		/// <summary>
		/// Removes and scores a gem that has a free recolourable neighbour, without spawning a
		/// replacement or keeping its view. It then turns whatever entity the board holds at that
		/// cell into a bullet, and returns false when no such pair exists.
		/// </summary>
		private bool AddBullet()
		{
			var success = false;
			var gemItem = FindNeighboredItem();
			if (gemItem != null)
			{
				var gemIndex = gemItem.GetComponent<BoardPosition>(CId.BoardPosition).index;
				var opts = new RemoveAndScoreItem.Options{removeView=true, spawnItem=false};
				removeAndScoreItem.Dispatch(gemItem, opts);
				var item = board.GetItemAt(LayerId.Items, gemIndex);
				itemFactory.InitBullet(item, gemIndex);
				board.SetItemAt(LayerId.Items, item, gemIndex);
				success = true;
			}
			return success;
		}

		/// <summary>
		/// Returns the first unblocked item, in list order, that has an unblocked neighbour later
		/// in the list, or null if none does. The search compares pairs, so its cost grows with the
		/// square of the item count.
		/// </summary>
		private Entitas.Entity FindNeighboredItem()
		{
			var count = _colorItems.Count;
			Entitas.Entity item = null;
			for (int i=0; i<count; i++)
			{
				item = _colorItems[i];
				var gemIndex = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
				if (!itemHelper.IsBlocked(gemIndex))
				{
					for (int j=i+1; j<count; j++)
					{
						var gemIndex2 = _colorItems[j].GetComponent<BoardPosition>(CId.BoardPosition).index;
						if (board.AreNeighbors(gemIndex, gemIndex2) && !itemHelper.IsBlocked(gemIndex2))
						{
							return item;
						}
					}
				}
			}
			return null;
		}
	}
}
