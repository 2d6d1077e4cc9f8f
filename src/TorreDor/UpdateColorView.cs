/*
 * Swaps the sprite on spriteRenderer for the entry of sprites chosen by an UpdateColor event's
 * "color" index. An index outside the array leaves the sprite unchanged, and 0 is always returned.
 */
using static TorreDor.ItemEvents;
using UnityEngine;

namespace TorreDor
{
	class UpdateColorView : ComponentEventReceiverBase {
		
		//NOTE: difference to UpdateColorComponentView -> uses Sprites, not colors
		public SpriteRenderer spriteRenderer;
		public Sprite[] sprites;

		public override float OnEvent(Event itemEvent) 
		{
			float duration = 0;
			switch (itemEvent.id)
			{
				case ItemEventId.UpdateColor:
					int index = (int) itemEvent.options["color"];
					if ( index >= 0 && index < sprites.Length )
					{
						spriteRenderer.sprite = sprites [index];
					}
					break;
			}
			return duration;
		}
	}
}
