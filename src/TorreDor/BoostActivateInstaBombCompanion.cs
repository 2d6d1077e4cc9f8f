/*
 * Uses the base placement check and also writes its result into the injected processResult, so the
 * code that injected it can read whether placement happened. A placed item becomes a bomb and is
 * activated.
 */
using UnityEngine;
using Entitas;

namespace TorreDor
{
	public class BoostActivateInstaBombCompanion : BoostPlaceSpecialCompanion
	{
		[Inject] public ReturnValue<bool> processResult {get;set;}
		
		protected override bool CanPlaceSpecial (int index)
		{
			processResult.value = base.CanPlaceSpecial(index);
			return processResult.value;
		}
		
		protected override void InitSpecial (Entity item, int index)
		{
			itemFactory.InitBomb(item, index);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
