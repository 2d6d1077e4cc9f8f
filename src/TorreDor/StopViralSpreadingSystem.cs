/*
 * Stops viral spreading whenever any entity holding both Viral and Damage components is processed.
 */
using Entitas;
using Alsanor.Lambda;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
	public class StopViralSpreadingSystem : Hex4System
	{
		[Inject]
		public IViralSpread viralSpread { get; set; }

		protected override int[] GetTypeIds()
		{
			return new int[] {CId.Viral, CId.Damage};
		}

		protected override void Process(Entity item)
		{
			viralSpread.isSpreading = false;
		}
	}
}
