/*
 * Pops every active element bottle on the board. Each active bottle credits an ElementBottleActive
 * objective, is deactivated and records an ElementBottlePop event that carries its component. It
 * then replaces up to its amount of randomly chosen plain gems with items built from its type
 * code. These items are thrown from the bottle's cell, each starting a little later than the last.
 * If any item was thrown, the ElementBottlePop phase is entered; otherwise the next move is
 * prepared.
 */
using System;
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
	public class ActivateElementBottlePop : Command
	{
		const float DURATION = 0.8f;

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

		[Inject]
		public ResetItemSignal resetItem { get; set; }

		[Inject]
		public MoveItemToSignal moveItemTo { get; set; }

		[Inject]
		public IEntityCache entityCache { get; set; }

		[Inject]
		public IColors colors { get; set; }

		[Inject]
		public IObjectives objectives { get; set; }

		[Inject]
		public PrepareNextMoveSignal prepareNextMove { get; set; }

		public override void Execute ()
		{
			int dropCount = 0;
			var indices = new List<int> (board.allIndices);

			for (int i = 0; i < indices.Count; i++) {
				var fromIndex = indices [i];
				var bossItem = board.GetItemAt (LayerId.Items, fromIndex);

				if (bossItem.HasComponent (CId.ElementBottle)) {
					ElementBottleComponent ebc = bossItem.GetComponent<ElementBottleComponent> (CId.ElementBottle);
					if (ebc.active) {
						// The objective credit and the cleared flag stay in place even when no
						// target is found below, so this activation is not handled again by later
						// calls.
						objectives.AddType (ItemTypeId.ElementBottleActive, 1);
						ebc.active = false;
						var options = new Dictionary<string, object> ();
						options.Add ("element_bottle", ebc);
						var itemEvents = bossItem.EnsureComponent<ItemEvents> (CId.ItemEvents);
						var event_0 = new ItemEvents.Event () {
							id = ItemEventId.ElementBottlePop,
							options = options
						};
						itemEvents.events.Add (event_0);

						IEnumerable<Entity> allNormalGems = board.FindItemsWithComponent (LayerId.Items, CId.ItemColor);
						var allValidIndices = new List<int> ();
						// The bottle's type code is passed along because it decides whether Exit
						// fields are excluded.
						GetNormalGems (allNormalGems, allValidIndices, ebc.type);
						// A bottle with no candidates is skipped, but its event and objective
						// credit above remain.
						if (allValidIndices.Count == 0) {
							continue;
						}
						var delay = 0.0f;
						// Throws up to ebc.amount items, each to a distinct cell, and stops early
						// once the candidate list is empty.
						for (int k = 0; k < ebc.amount; k++) {
							if (allValidIndices.Count == 0) {
								break;
							}
							int index = UnityEngine.Random.Range (0, allValidIndices.Count);
							int targetIndex = allValidIndices [index];
							allValidIndices.RemoveAt (index);

							dropCount++;
							// The target's colour is read while the gem is still on the board,
							// before it is reset and removed.
							ColorId colorId = board.GetItemAt (LayerId.Items, targetIndex)
								.GetComponent<ItemColor> (CId.ItemColor).id;

							var targetItem = board.GetItemAt (LayerId.Items, targetIndex);
							resetItem.Dispatch (targetItem);
							board.RemoveItem (LayerId.Items, targetIndex);

							Entity item = InitItems (ebc.type, fromIndex, targetIndex, 1, colorId);
							moveItemTo.Dispatch (item, targetIndex, DURATION, false);
							Moving throwing = item.GetComponent<Moving> (CId.Moving);
							// Each throw starts bossItemSpawnDelay after the previous one. For
							// example, an amount of 3 with a 0.1 s spawn delay gives delays of 0,
							// 0.1 and 0.2.
							throwing.delay = delay;
							throwing.equation = Alsanor.Utils.Equations.SineEaseOut;

							var itemEvents_i = item.EnsureComponent<ItemEvents> (CId.ItemEvents);
							var showItemEvent = new ItemEvents.Event (){ id = ItemEventId.Throw };
							showItemEvent.delay = delay;
							itemEvents_i.events.Add (showItemEvent);


							delay += settings.bossItemSpawnDelay;
						}
					}
				}
			}
			// dropCount totals the thrown items across all bottles, so the pop phase is entered
			// only if at least one item moved.
			if (dropCount > 0) {
				phases.Enter (PhaseType.ElementBottlePop);
			} else {
				prepareNextMove.Dispatch ();
			}
		}

		/// <summary>
		/// Appends replaceable gem indices to the caller's list. A gem must be positioned, Eatable,
		/// coloured and not UntargetableByCompanion, and must pass the item helper's
		/// stop-destroying and no-change-colour checks. It also needs a Default-type Covers item.
		/// An Exit field rejects the cell only for the codes "|", "!" and ":", which InitItems sets
		/// up as dropping items.
		/// </summary>
		protected void GetNormalGems (IEnumerable<Entity> normalEneites, List<int> allValidIndices,string type)
		{
			foreach (var item in normalEneites) {
				var boardposition = item.GetComponent<BoardPosition> (CId.BoardPosition);
				if (boardposition != null && item.HasComponent (CId.Eatable)
				    && item.HasComponent (CId.ItemColor) && !item.HasComponent(CId.UntargetableByCompanion) && !itemHelper.IsStopDestroying (boardposition.index)
				    && !itemHelper.IsNoChangeColor (boardposition.index)) {
					//is empty grid
					ItemType itemType = null;
					var dirtItem = board.GetItemAt (LayerId.Covers, boardposition.index);
					if (dirtItem != null) {
						itemType = dirtItem.GetComponent<ItemType> (CId.ItemType);
					}
					if (itemType != null && itemType.id == ItemTypeId.Default) {
						//special case
						if (board.GetItemAt (LayerId.Fields, boardposition.index).HasComponent(CId.Exit) && (type == "|" || type=="!"|| type==":")) {
							continue;
						}
						allValidIndices.Add (boardposition.index);
					}
				}
			}
		}

		/// <summary>
		/// Maps the bottle's type code to a factory setup for a new entity placed at sourceIndex.
		/// The five dirt codes differ only in the last factory argument, 1 to 5. A code not listed
		/// leaves the entity created but not set up by the factory.
		/// </summary>
		private Entity InitItems (string type, int sourceIndex, int targetIndex, int hitpoints, ColorId colorId)
		{
			Entity item = entityCache.CreateEntity ();
			switch (type) {
			case "R":
				itemFactory.InitDoubleRainbow (item, sourceIndex);
				break;
			case "B":
				itemFactory.InitDoubleBomb (item, sourceIndex);
				break;
			case "Z":
				itemFactory.InitBulletBomb (item, sourceIndex);
				break;
			case ":":
				itemFactory.InitDroppingItem (item, sourceIndex, ItemTypeId.Drop3);
				break;
			case "!":
				itemFactory.InitDroppingItem (item, sourceIndex, ItemTypeId.Drop1);
				break;
			case "d":
				itemFactory.InitDirtGem(item, sourceIndex, false, 1);
				break;
			case "e":
				itemFactory.InitDirtGem(item, sourceIndex, false, 2);
				break;
			case "f":
				itemFactory.InitDirtGem(item, sourceIndex, false, 3);
				break;
			case "i":
				itemFactory.InitDirtGem(item, sourceIndex, false, 4);
				break;
			case "j":
				itemFactory.InitDirtGem(item, sourceIndex, false, 5);
				break;
			case "s":
				itemFactory.InitBullet (item, sourceIndex);
				break;
			case "r":
				itemFactory.InitRainbow (item, sourceIndex);
				break;
			case "|":
				itemFactory.InitDroppingItem (item, sourceIndex, ItemTypeId.Drop2);
				break;
			case "S":
				itemFactory.InitBulletStar (item, sourceIndex);
				break;
			case "b":
				itemFactory.InitBomb (item, sourceIndex);
				break;
			case "g":
				itemFactory.InitCannonGem (item, sourceIndex,colors.GetRandomColor(),7);
				break;
			case "n":
				itemFactory.InitNormalGem (item, sourceIndex, ColorId.Color2);
				break;
			case "p":
				itemFactory.InitNormalGem (item, sourceIndex, ColorId.Color5);
				break;
			case "h":
				itemFactory.InitNormalGem (item, sourceIndex, ColorId.Color4);
				break;
			case "t":
				itemFactory.InitNormalGem (item, sourceIndex, ColorId.Color1);
				break;
			case "o":
				itemFactory.InitNormalGem (item, sourceIndex, ColorId.Color0);
				break;
			case "u":
				itemFactory.InitNormalGem (item, sourceIndex, ColorId.Color3);
				break;
			}
			return item;
		}
	}
}
