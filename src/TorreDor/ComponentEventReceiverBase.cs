/*
 * Base receiver for item events on a component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
	public class ComponentEventReceiverBase : MonoBehaviour
	{
		/// <summary>
		/// Default: ignores the event and reports zero duration.
		/// </summary>
		public virtual float OnEvent(ItemEvents.Event itemEvent)
		{
			return 0f;
		}
	}

}
