/*
 * Moves every SpriteRenderer under this object to the sorting layer named in a SwapActive or
 * SwapPassive event, and returns 0.
 */
using static TorreDor.ItemEvents;
using UnityEngine;

namespace TorreDor
{
	
	//sets the sorting layer for it's childrens renderer views
	public class SetSortingLayerView : ComponentEventReceiverBase
	{
		public override float OnEvent(Event itemEvent)
		{
			if (itemEvent.id == ItemEventId.SwapActive ||
			    itemEvent.id == ItemEventId.SwapPassive)
			{
				LayerId layerId = (LayerId)itemEvent.options["target_layer"];
				SetChildrensSortingLayer(layerId);
			}

			return 0f;
		}

		private void SetChildrensSortingLayer(LayerId targetLayer)
		{
			SpriteRenderer[] childRenderers = GetComponentsInChildren<SpriteRenderer>();
			for (int i = 0; i < childRenderers.Length; i++)
			{
				// The layer is chosen by name, so the text that targetLayer.ToString() yields must
				// match a sorting layer defined in the project.
				childRenderers[i].sortingLayerName = targetLayer.ToString();
			}
		}
	}
}
