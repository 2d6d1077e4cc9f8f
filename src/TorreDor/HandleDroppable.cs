/*
 * Removes each droppable item standing on a cell that also holds an Exit item, scoring it and
 * registering it for objectives, then puts a fresh empty item into its slot. Removed items are
 * appended to the injected exitingItems list, which is not cleared first.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Alsanor.Utils;
using Entitas;

namespace TorreDor {
	public class HandleDroppable : Command {
		[Inject]
		public IList<Entitas.Entity> exitingItems { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }

		[Inject]
		public IAudioService audioService { get; set; }

		[Inject]
		public MoveItemToSignal moveItemTo { get; set; }

		[Inject]
		public IEntityCache entityCache { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public DissolveItemSignal dissolveItem { get; set; }

		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_game { get; set; }

		[Inject]
        public IUIState uiState { get; set; }

		public override void Execute() {
			for (int i = 0; i < board.allIndices.Count; i++) {
				Entitas.Entity item = board.GetItemAt(LayerId.Items, i);
				if (item.HasComponent(CId.Droppable) && IsOnExit(i)) {
					item.EnsureComponent<RegisterObjective>(CId.RegisterObjective).amount = 1;
					if (!item.HasComponent(CId.PreventScoring)) {
						item.EnsureComponent<ToBeScored>(CId.ToBeScored);
					}

					if (item.HasComponent(CId.TreasrureBoxID)){
						int id = item.GetComponent<TreasureBox>(CId.TreasrureBoxID).boxID;
						int amount = 0;
						// TryGetValue leaves amount at 0 for an unseen box, so the first one
						// stored is 1.
						uiState.victoryView.treasureBoxIDs.TryGetValue(id, out amount);
						uiState.victoryView.treasureBoxIDs[id] = amount + 1;
						// Removing the component stops the same box from being counted twice.
						item.RemoveComponent(CId.TreasrureBoxID);
					}

					// The item is scored without removing its view or spawning a replacement; the
					// empty item created below fills the slot instead.
					removeAndScoreItem.Dispatch(item, new RemoveAndScoreItem.Options{removeView = false, spawnItem = false});
					dissolveItem.Dispatch(item);

					exitingItems.Add(item);

                    // Every droppable that exits must carry a PlaySoundAtDroppableExit component,
                    // since it is read without a check.
                    PlaySound playSound = item.GetComponent<PlaySound>(CId.PlaySoundAtDroppableExit);
                    audioService.Play(playSound.audioId, true);
					
					Entitas.Entity empty = entityCache.CreateEntity();
					itemFactory.InitEmptyItem(empty, i, LayerId.Items);

					passiveSkillDataPerRound_game.UpdateItemComponent(item, null);
				}
			}
		}

		private bool IsOnExit(int index) {
			bool isOnExit = false;
			IList<Entitas.Entity> items = board.GetItemsAt(index);
			foreach (Entitas.Entity item in items) {
				if (item.HasComponent(CId.Exit)) {
					isOnExit = true;
					break;
				}
			}
			return isOnExit;
		}
	}
}
