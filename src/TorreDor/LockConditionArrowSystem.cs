/*
 * System that, for each entity in its LockConditionArrowView and RemoveItemView collection, passes
 * the entity's arrow view to lockOpenedDelegate.
 */
using Entitas;
using UnityEngine;

namespace TorreDor {
	public delegate void LockOpenedDelegate(LockConditionArrowView view);
	public class LockConditionArrowSystem : Hex4System {

		public LockOpenedDelegate lockOpenedDelegate { get; set; }

		protected override int[] GetTypeIds() {
			return new int[] { CId.LockConditionArrowView, CId.RemoveItemView };
		}

		protected override void Process (Entity item) {
			var lockConditionArrowView = EntityExtensions.GetComponent<LockConditionArrowView>(item, CId.LockConditionArrowView);

			// Entities that lack the component, or whose view is not a LockConditionArrowView, are
			// skipped.
			if(lockConditionArrowView == null) {
				return;
			}

			var view = lockConditionArrowView.view as LockConditionArrowView;

			if(view != null) {
				lockOpenedDelegate(view);
			}
		}
	}
}
