/*
 * Adds Activated to each Items-layer entity with CanExploding, but only when it also has a
 * BoardPosition; entities without a position are skipped.
 */
using UnityEngine;
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
	public class BoostActivateAllBobmCompanion : Command
	{
		[Inject] public IBoard board { get; set; }
		[Inject] public HitAllLayersSignal hitAllLayers { get; set; }
		
		public override void Execute ()
		{
			foreach(Entity canExploding in board.FindItemsWithComponent(LayerId.Items, CId.CanExploding))
			{
				BoardPosition pos = canExploding.GetComponent<BoardPosition>(CId.BoardPosition);
				
				if(pos != null)
				{
					canExploding.AddComponent<Activated>(CId.Activated);
				}
			}
		}
	}
}
