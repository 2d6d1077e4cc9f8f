/*
 * Drives a wheel built from several light collections, one for each colour count. Each event waits
 * its own delay in ExecuteDelayed, and OnEvent returns that delay. SetColorCount and
 * UpdateWheelRemainColors show only the collections whose colorCount matches, reset all of them
 * and hide triggerObject. The matching collection becomes the active view that ActivateColor and
 * Triggered use, so one of those two events must come first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static TorreDor.ItemEvents;

namespace TorreDor.Views
{
	public class WheelView : ComponentEventReceiverBase
	{
		public WheelLightsCollectionView[] lightCollectionViews;
		
		public GameObject triggerObject;

		WheelLightsCollectionView _activeLightCollectionView = null;
		
		public override float OnEvent(Event itemEvent)
		{
			StartCoroutine(ExecuteDelayed(itemEvent));			
			return itemEvent.delay;
		}

		private IEnumerator ExecuteDelayed(Event itemEvent)
		{
			yield return new WaitForSeconds(itemEvent.delay);
			switch (itemEvent.id)
			{
				case ItemEventId.SetColorCount:
					int color_count = (int)itemEvent.options["color_count"];
					for (int i = 0; i < lightCollectionViews.Length; i++)
					{
						var view = this.lightCollectionViews[i];
						if (view.colorCount == color_count)
						{
							lightCollectionViews[i].gameObject.SetActive(true);
							// If several collections match, all of them are shown but the last one
							// becomes active; if none matches, the previous active view is kept.
							_activeLightCollectionView = view;
						}
						else
						{
							lightCollectionViews[i].gameObject.SetActive(false);
						}

						view.Reset();
					}
					triggerObject.SetActive(false);
					break;
				
				case ItemEventId.ActivateColor:
					ColorId color = (ColorId) itemEvent.options["color"];
					_activeLightCollectionView.ActivateColor(color);
					break;
				
				case ItemEventId.Triggered:
					_activeLightCollectionView.Reset();
					break;
				
				case ItemEventId.UpdateWheelRemainColors:
          var wheel_remain_colors = (List<ColorId>) itemEvent.options["wheel_remain_colors"];
					int wheel_color_count = (int)itemEvent.options["color_count"];
					for (int i = 0; i < lightCollectionViews.Length; i++)
					{
						var view = this.lightCollectionViews[i];
						if (view.colorCount == wheel_color_count)
						{
							lightCollectionViews[i].gameObject.SetActive(true);
							_activeLightCollectionView = view;
						}
						else
						{
							lightCollectionViews[i].gameObject.SetActive(false);
						}

						view.Reset();
					}
					triggerObject.SetActive(false);
					// The selection works as in SetColorCount, and then the remaining colours are
					// passed to the new active view.
					_activeLightCollectionView.SetRemainingColors(wheel_remain_colors);
					break;
			}
		}
	}
}
