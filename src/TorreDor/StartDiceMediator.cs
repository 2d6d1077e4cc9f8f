/*
 * Drives the lucky-bonus dice screen shown before a round. When there is a bonus item, it hands
 * the item to the view, reveals the result after a short delay, and sends "!Continue" once the
 * reveal has had time to play. With no bonus item it continues at once. Hiding the screen removes
 * and deactivates the view half a second later and then dispatches the start-game signal.
 */
using UnityEngine;
using Alsanor.Lambda;

namespace TorreDor
{
	public class StartDiceMediator : ManagedMediator<IStartDiceView>
	{
		[Inject]
		public IPassiveSkillDataPerRound passiveSkillData { get; set; }
		[Inject]
		public StartGameSignal startGame { get; set; }

		int item_id = 0;
		bool isGoldBonus = false;
		bool isFirstTime = false;

		protected override void WireUp ()
		{
			view.onCancel += Cancel;
		}

		protected override void TearDown ()
		{
			view.onCancel -= Cancel;
		}

		void StartLuckBonus ()
		{
            Custem_Level_Item item = passiveSkillData.bonusItem;
			view.SetDiceResult(item);
			
			// The wait is longer than the view's own delay before showing the result panel (21 s
			// or 2.3 s): 22 s for the first-time animation, 3.5 s otherwise.
			Loom.QueueOnMainThread(() => {
				managedViewEvent.Dispatch("!Continue");
			}, isFirstTime? 22f : 3.5f);
        }

		protected override void OnHide ()
		{
			worldMapDragSignal.Dispatch ();
			Loom.QueueOnMainThread(()=> {
				// Removal, deactivation and the start-game dispatch all run 0.5 s after the drag
				// signal, in that order.
				var viewInstance = (WireableView)_managedView.currentView;
				view.Remove ();
				viewInstance.gameObject.SetActive(false);
				startGame.Dispatch ();
			}, 0.5f);
		}

		public override void RefreshView ()
		{
			// No bonus item means there is nothing to reveal, so the screen is skipped
			// immediately.
			if (passiveSkillData.bonusItem == null)
			{
				managedViewEvent.Dispatch("!Continue");
				return;
			}

			item_id = 0;
			isGoldBonus = passiveSkillData.isGoldBonus;
			isFirstTime = passiveSkillData.firstLuckyBonus;
			// StartLuckBonus runs 0.2 s later on the main thread, so the view properties and
			// Refresh below are already applied when it calls SetDiceResult.
			Loom.QueueOnMainThread(StartLuckBonus, 0.2f);
			
			view.isFirstTime = isFirstTime;
			view.bonusItem = passiveSkillData.bonusItem;
			view.audioService = audioService;

			view.Refresh();
		}
		
		void Cancel ()
		{
			audioService.Play(AudioId.NeutralButton, true);
			managedViewEvent.Dispatch("!Cancel");
		}
	}
}
