/*
 * Tops up climbers on the board to the count the level asks for in its ensureItems table. Execute
 * counts the climbing items, leaving out those with a FriendlyClimberBomb component. When it is
 * short, it picks random free climber-spawning fields and clears each field's item through
 * DestroyItemStack, which credits that item's hitpoints to the objectives. It then turns that same
 * entity into a climber with InitClimber and queues an Appear event on it. The indices of all new
 * climbers go out together through CheckClimberColorsSignal.
 */
using strange.extensions.command.impl;
using System.Collections.Generic;
using Alsanor.Utils;
using Entitas;

namespace TorreDor
{
	public class HandleSpawnClimber : Command
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public ILevel level { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public CheckClimberColorsSignal checkClimberColors { get; set; }

		[Inject]
		public IObjectives objectives { get; set; }

		[Inject]
		public IActivityConfig activityConfig { get; set; }

		[Inject]
		public IUIState uiState { get; set; }

		override public void Execute()
		{
			// Levels without a Climber entry leave this at zero, so the command returns at once.
			int ensureClimber = 0;

			level.ensureItems.TryGetValue(ItemTypeId.Climber, out ensureClimber);

			if (ensureClimber < 1)
			{
				return;
			}

			List<int> climbers = board.FindItemIndicesWithComponent(LayerId.Items, CId.Climbing);
			int countExistingClimbers = climbers.Count;

			foreach(int index in climbers)
			{
				Entitas.Entity item = board.GetItemAt(LayerId.Items, index);

				// Friendly climber bombs don't count towards the target. Example: a target of 3
				// with two climbing items, one of them a bomb, gives 1 existing climber and 2 to
				// spawn.
				if (item != null && item.GetComponent(CId.FriendlyClimberBomb) != null)
				{
					countExistingClimbers--;
				}
			}

			if (countExistingClimbers >= ensureClimber)
			{
				return;
			}

			IList<int> indices = GetFreeSpawnFieldIndices();

			if (indices.Count == 0)
			{
				return;
			}

			List<int> spawnedClimbers = new List<int>();

			for(int i = 0; i < ensureClimber - countExistingClimbers; ++i)
			{
				// Removing each picked index keeps two climbers off one field. The break below
				// ends the loop early when there are fewer free fields than missing climbers.
				int index = indices.Random<int>();
				indices.Remove(index);
				spawnedClimbers.Add(index);

				Entitas.Entity item = board.GetItemAt(LayerId.Items, index);
				ColorId color = round.GetRandomColor();

				// Destroying has to come before InitClimber, because DestroyItemStack reads the
				// old item's hitpoints, type and color from this same entity.
				DestroyItemStack(index);
				itemFactory.InitClimber(item, index, color);

				ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

				ItemEvents.Event itemEvent = new ItemEvents.Event
				{
					id = ItemEventId.Appear
				};

				events.events.Add(itemEvent);

				if (indices.Count == 0)
				{
					break;
				}
			}

			// Dispatched once with the whole batch, after every climber is in place.
			checkClimberColors.Dispatch(spawnedClimbers);

		}

		/// <summary>
		/// Credits the item on a field as if it were destroyed, without removing the entity. Its
		/// hitpoints are zeroed and go to RegisterObjective and the type objective, and a color
		/// objective of 1 is added if it has a color. Items without Hitpoints are left unscored.
		/// </summary>
		private void DestroyItemStack(int index)
		{
			Entitas.Entity entity = board.GetItemAt(LayerId.Items, index);

			if (entity.HasComponent(CId.Hitpoints))
			{
				Hitpoints hitpoints = entity.GetComponent<Hitpoints>(CId.Hitpoints);

				int hitpointsRemoved = hitpoints.amount;

				hitpoints.amount = 0;

				entity.EnsureComponent<RegisterObjective>(CId.RegisterObjective).amount = hitpointsRemoved;

				RegisterObjective registerObjective = entity.GetComponent<RegisterObjective>(CId.RegisterObjective);

				ItemType itemType = entity.GetComponent<ItemType>(CId.ItemType);

				if (itemType != null) {
					objectives.AddType (itemType.id, registerObjective.amount);

					// While an event shop runs and this item type is its currency, the same
					// amount, floored at zero, is added to the victory view's counter.
					if (activityConfig.eventShopEventID > 0 && activityConfig.eventShopCurrencyType == itemType.id) {
						var itemValue = registerObjective.amount > 0 ? registerObjective.amount : 0;
						uiState.victoryView.eventCurreyCount += itemValue;
					}
				}

				if (entity.HasComponent(CId.ItemColor))
				{
					ItemColor itemColor = entity.GetComponent<ItemColor>(CId.ItemColor);
					objectives.AddColor(itemColor.id, 1);
				}
			}
		}

		/// <summary>
		/// A field is free when its cover has ClimberSpawning and its item is not already climbing,
		/// a boss or a treasure box.
		/// </summary>
		private IList<int> GetFreeSpawnFieldIndices()
		{
			List<int> climberSpawningFields = board.FindItemIndicesWithComponent(LayerId.Covers, CId.ClimberSpawning);

			IList<int> freeFieldIndices = new List<int>();

			foreach (int index in climberSpawningFields)
			{
				Entitas.Entity entity = board.GetItemAt(LayerId.Items, index);
				if (!entity.HasComponent(CId.Climbing) &&
					!entity.HasComponent(CId.HittableBoss) &&
					!entity.HasComponent(CId.HittableTreasureBox))
				{
					freeFieldIndices.Add(index);
				}
			}

			return freeFieldIndices;
		}
	}
}
