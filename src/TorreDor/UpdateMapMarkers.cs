/*
 * Marker type, new state, event name and a fallback marker to toggle.
 */
namespace TorreDor
{
	internal class UpdateMapMarkers : Hex4Component
	{
		public string markerType;
		public bool newMarkerState;
		public string eventName;

		public string fallbackToggleMarkerName;
	}

}
