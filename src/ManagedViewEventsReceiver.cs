/*
 * Offers OnShown and OnHidden handlers that do nothing when called.
 */
using UnityEngine;

public class ManagedViewEventsReceiver : MonoBehaviour {

	public void OnShown () {
	
	}

    public void OnHidden() {

    }
}
