/*
 * Holds two commands. The first hits all layers at each Items-layer cannon that has a board
 * position. The second ignores the chosen cell and gets a random set of items from the board,
 * keyed by board index. It turns each one into a cannon gem that keeps its own colour, or gets a
 * random colour when it has none.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
	public class BoostActivateCannonCompanion : Command
	{
		[Inject] public IBoard board { get; set; }
		[Inject] public HitAllLayersSignal hitAllLayers { get; set; }
		
		public override void Execute ()
		{
			foreach(Entity cannon in board.FindItemsWithComponent(LayerId.Items, CId.CannonShooting))
			{
				BoardPosition pos = cannon.GetComponent<BoardPosition>(CId.BoardPosition);
				if(pos != null)
				{
					hitAllLayers.Dispatch(pos.index, false);
				}
			}
		}
	}
	
	public class BoostActivateCannonCompanion_R : BoostPlaceSpecialCompanion
	{
		[Inject] public IColors colors { get; set; }
		
		/// <summary>
		/// The index is dropped, because InitSpecial picks its own cells.
		/// </summary>
		protected override void AddSpecial (int index)
		{
			InitSpecial(null, 0);
		}
		
		protected override void InitSpecial(Entity item, int index)
		{
			Dictionary<int, Entity> rndMatching = board.FindRandomItemWithComponent(LayerId.Items, 5);
			
			try
			{
				// Each key is the board index of its item, so each gem is initialised at its own
				// cell.
				foreach(int i in rndMatching.Keys)
				{
					Entity other = rndMatching[i];
					ItemColor otherItemColor = other.GetComponent<ItemColor>(CId.ItemColor);
					ColorId newColor = ColorId.Color0;
					if(otherItemColor != null)
					{
						newColor = otherItemColor.id;
					}
					else
					{
						newColor = colors.GetRandColor();
					}
					
					itemFactory.InitCannonGem(other, i, newColor, 7);
				}
				
			}
			catch(System.Exception)
			{
			}
		}
	}
}
