/*
 * On Awake, runs the notification-clearing step and resets the paused flag before any pause
 * callback can arrive.
 */
using UnityEngine;

namespace TorreDor {
	public class NotificationService : MonoBehaviour, INotificationService {
		private bool _paused;

		void Awake() {
			DeleteNotifications ();
			_paused = false;
		}

		void OnApplicationQuit() {
		}

		void OnApplicationPause(bool paused) {
		}

		private void DeleteNotifications() {
		}
	}
}
