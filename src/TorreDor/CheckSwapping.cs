/*
 * Validates a player swap between the current move's origin and target. A swap is kept when it
 * forms combos, or when one side is always-swappable and no blocked edge lies between them. Kept
 * swaps count as a move, update round and skill state, and hand the combos to processing. Rejected
 * swaps count as illegal and are either snapped back (blocked edge) or reverted. Block-edge
 * detection runs first because it decides whether always-swappable items are marked Activated
 * before combos are searched.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
	public class CheckSwapping : Command
	{
		[Inject]
		public ICurrentMove move { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public ITutorial tutorial { get; set; }

		[Inject]
		public TutorialGemSwapSignal tutorialGemSwap { get; set; }

		[Inject]
		public FindCombosSignal findCombos { get; set; }

		[Inject]
		public RevertSwappingSignal revertSwapping { get; set; }

		[Inject]
		public ProcessCombosSignal processCombos { get; set; }

		[Inject]
		public HandleDroppingSignal handleDropping { get; set; }

		[Inject]
		public UpdateGameUISignal updateGameUI { get; set; }

		[Inject]
		public ResetHintSignal resetHint { get; set; }

		[Inject]
		public IRoundStats roundStats { get; set; }

		[Inject]
		public PostSwapCompanionSignal postSwapCompanion { get; set; }

		[Inject]
		public BoostPostSwapCompanionSignal boostPostSwapCompanion { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public ShowHintMessageSignal showHintMessage { get; set; }

		[Inject]
		public ILocalizationService localizationService { get; set; }

		[Inject]
		public IBoss boss { get; set; }

		[Inject]
		public ReloadAfterSwap reloadOnTurnEndSystem { get; set; }

		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }

		[Inject]
		public SetCompanionCharacterAnimationSignal setCompanionCharacterAnimation { get; set; }

		[Inject]
		public ICompanion companion { get; set; }

		[Inject]
		public PlayOutMovesSignal playMovesAnimation { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public IGamePhases phases { get; set; }

		public override void Execute()
		{
			var hasBlockEdge = HaveBlockEdge(move.origin, move.target);
			var isAlwaysSwappingOrigin 	= HandleIsAlwaysSwappable(move.origin, move.target, hasBlockEdge);
			var isAlwaysSwappingTarget 	= HandleIsAlwaysSwappable(move.target, move.origin, hasBlockEdge);
			var combos = FindCombos(move.origin, move.target);
			var alwaysMatch = (isAlwaysSwappingOrigin || isAlwaysSwappingTarget) && !hasBlockEdge;
			// Activated is added only when an always-swappable side has no blocked edge, and that
			// case always takes this accepted branch, so rejected swaps never carry it.
			if (combos.Count > 0 || alwaysMatch)
			{
				round.illegalMoves = 0;
				round.lastActionType = LastActionType.Swap;
				InitMove();
				// Per-combo skill state is cleared before each found combo is fed in, so
				// first-combo tracking starts over for every accepted swap.
				passiveSkillDataPerRound_Game.ResetAtCombo();
				for (int i = 0; i < combos.Count; i++)
				{
					passiveSkillDataPerRound_Game.UpdateFirstCombo(combos[i]);
				}

				round.isUserDrag = true;
				// Shooting directions are reset before the combos are dispatched, so combo
				// processing sees the reset state.
				CheckShootingDirection(move.origin, move.target, combos);
				processCombos.Dispatch(combos);
				if (tutorial.isActive)
				{
					tutorialGemSwap.Dispatch();
				}
			}
			else
			{
				IncreaseIllegalMoves();
				// A blocked edge sends the game into the snap-back render phase instead of the
				// normal revert signal.
				if (hasBlockEdge)
				{
					phases.Enter(PhaseType.RenderSnappingBack);
				}
				else
				{	
					revertSwapping.Dispatch();
				}
			}
		}

		/// <summary>
		/// Returns true when the board reports a block-edge neighbour and the level's block-edge
		/// value has the bit for that direction. Direction 2 tests bit 1, direction 3 tests bit 2
		/// and direction 4 tests bit 4; other directions never block. For example, a value of 5
		/// blocks directions 2 and 4 but not 3.
		/// </summary>
		private bool HaveBlockEdge(int index, int neighber)
		{
			var hasBlockEdge = false;
			int direction;
			var blockedIndex = board.FindBlockEdgeNeighbor(index, neighber, out direction);
			if (blockedIndex != -1)
			{
				var gridIndexX = board.GetGridX(blockedIndex);
				var gridIndexY = board.GetGridY(blockedIndex) + board.scrollOffset;
				// int.Parse throws if the stored block-edge value is not an integer string.
				var hex = int.Parse(levelList.level.GetFromBlockEdge(gridIndexX, gridIndexY));
				switch (direction) 
				{
					case 2: 	if ((hex & 1) > 0) { hasBlockEdge = true; }	break;
					case 3: 	if ((hex & 2) > 0) { hasBlockEdge = true; }	break;
					case 4: 	if ((hex & 4) > 0) { hasBlockEdge = true; } break;
				}
			}
			return hasBlockEdge;
		}

		/// <summary>
		/// For each swapped item that ends up in no combo: if it has a shooting direction and its
		/// partner cannot explode, a rotation reset is queued and its direction is set to 0.
		/// </summary>
		private void CheckShootingDirection(int origin, int target, IList<Combo> combos)
		{
			var hasOrigin = false;
			var hasTarget = false;
			foreach (var combo in combos)
			{
				if (combo.items.Contains(origin))
				{
					hasOrigin = true;
				}
				if (combo.items.Contains(target))
				{
					hasTarget = true;
				}
			}
			if (!hasOrigin)
			{
				var originItem = board.GetItemAt(LayerId.Items, origin);
				var targetItem = board.GetItemAt(LayerId.Items, target);
				if (originItem.HasComponent(CId.ShootingDirection) && !targetItem.HasComponent(CId.CanExploding))
				{
					AddItemEventDirection(originItem, 0);
				}
			}
			if (!hasTarget)
			{
				var targetItem = board.GetItemAt(LayerId.Items, target);
				var originItem = board.GetItemAt(LayerId.Items, origin);
				if (targetItem.HasComponent(CId.ShootingDirection) && !originItem.HasComponent(CId.CanExploding))
				{
					AddItemEventDirection(targetItem, 0);
				}
			}
		}

		private void AddItemEventDirection(Entitas.Entity item, int direction)
		{
			// The reset-rotation event is appended to the item's event list. The direction change
			// applies only when a ShootingDirection exists, which both callers have already
			// checked.
			var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			var eventData = new ItemEvents.Event
			{
				id = ItemEventId.ResetRotation
			};
			itemEvents.events.Add(eventData);
			if (item.HasComponent(CId.ShootingDirection))
			{
				var shootingDirection = item.GetComponent<ShootingDirection>(CId.ShootingDirection);
				shootingDirection.direction = direction;
			}
		}

		/// <summary>
		/// Counts consecutive illegal swaps; a legal swap resets the count to 0. Once the count
		/// reaches the settings threshold, the hint shows on that swap and on every later illegal
		/// one, e.g. with a threshold of 3 on the 3rd, 4th and so on. The hint text is filled with
		/// the minimum combo length.
		/// </summary>
		private void IncreaseIllegalMoves()
		{
			round.illegalMoves++;
			if (round.illegalMoves >= settings.illegalMovesBeforeShowingHint)
			{
				var hint = localizationService.GetText("hint_match_correct_amount", new object[] { settings.comboMinLength });
				showHintMessage.Dispatch(hint, HintMessageType.Hint);
			}
		}

		/// <summary>
		/// Records an accepted swap. Outside quest mode the move counts go up, and when a move
		/// limit is set, the warning animation plays while 1 to 5 moves are left (limit 20 with 16
		/// moves made gives 4). It then resets boss and hint state, refreshes the UI, starts
		/// dropping with an empty list, flags the round, and runs the companion and end-of-turn
		/// reload steps.
		/// </summary>
		private void InitMove()
		{
			if (round.gameMode != GameMode.quest)
			{
				round.moves++;
				roundStats.moves++;

				passiveSkillDataPerRound_Game.FreezeMove(round, roundStats);
				var remainingMoves = round.maxMoves - round.moves;
				if (round.maxMoves > 0)
				{
					if (remainingMoves  <= 5 && remainingMoves > 0)
					{
						setCompanionCharacterAnimation.Dispatch("aseru", true);
						playMovesAnimation.Dispatch(remainingMoves);
					}
				}
			}
			ResetBossAnimation();
			resetHint.Dispatch();
			updateGameUI.Dispatch();
			var itemsDropped = new List<Entitas.Entity>();
			handleDropping.Dispatch(itemsDropped);
			// CheckCreatePossibleMoves requires this flag before it allows new possible moves to
			// be created.
			round.createPossibleMove = true;

			postSwapCompanion.Dispatch();
			boostPostSwapCompanion.Dispatch();

			reloadOnTurnEndSystem.Execute();
		}

		private void ResetBossAnimation()
		{
			if (boss.currentBoss != null)
			{
				var itemEvents = boss.currentBoss.EnsureComponent<ItemEvents>(CId.ItemEvents);
				itemEvents.events.Add(new ItemEvents.Event
					{
						id = ItemEventId.Idle
					});	

			}
		}

		/// <summary>
		/// Returns whether the item at index is always-swappable. When it is and no edge blocks the
		/// swap, the item is marked Activated with the partner's index and colour; the colour is
		/// None when the partner is uncoloured.
		/// </summary>
		private bool HandleIsAlwaysSwappable(int index, int fromIndex, bool hasBlockEdge)
		{
			var item = board.GetItemAt(LayerId.Items, index);
			var handleIsAlwaysSwappable = item.HasComponent(CId.AlwaysSwappable);
			if (handleIsAlwaysSwappable && !hasBlockEdge)
			{
				var activated = item.AddComponent<Activated>(CId.Activated);
				activated.fromIndex = fromIndex;
				activated.color = GetColor(fromIndex);
			}
			return handleIsAlwaysSwappable;
		}

		private ColorId GetColor(int index)
		{
			var item = board.GetItemAt(LayerId.Items, index);
			var color = ColorId.None;
			if (item.HasComponent(CId.ItemColor))
			{
				color = item.GetComponent<ItemColor>(CId.ItemColor).id;
			}
			return color;
		}

		/// <summary>
		/// The list is passed to the signal to be filled, with only the two swapped cells given as
		/// changed items.
		/// </summary>
		private IList<Combo> FindCombos(int originIndex, int targetIndex)
		{
			var combos = new List<Combo>();
			var changedItems = new List<int>();
			changedItems.Add(originIndex);
			changedItems.Add(targetIndex);
			findCombos.Dispatch(combos, changedItems, false);
			return combos;
		}
	}
}
