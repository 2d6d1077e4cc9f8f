/*
 * Tracks whether the app is in the foreground or the background from Unity's pause events, and
 * dispatches the matching signal. It does so only while mode is Unity; in Native mode the state is
 * still updated but no signal is sent.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

namespace TorreDor
{
	public class LifeCycleService : MonoBehaviour, ILifeCycleService
	{
		public enum Mode {
			Unity,
			Native,
		};

		public enum State {
			Foreground,
			Background,
		};
		private Mode _mode = Mode.Unity;

		public State state { get; private set; }
		/// <summary>
		/// 生命周期的管理者 设置为 Native 后 Unity 监听回调失效
		/// </summary>
		public Mode mode { get { return this._mode; } set { this._mode = value; }
		}

		/// <summary>
		/// These have no Inject attribute, so they must be assigned from outside. While they are
		/// null, transitions are only logged.
		/// </summary>
		public AwakeFromBackgroundSignal awakeFromBackgroundSignal { get; set;  }
		public GoToBackgroundSignal goToBackgroundSignal { get; set;  }

		public LifeCycleService() : base() {
			this.mode = Mode.Unity;
		}

		/// <summary>
		/// Unity passes false when the app resumes and true when it is paused.
		/// </summary>
		void OnApplicationPause(bool paused) {
			if (!paused) {
				this.state = State.Foreground;
				this.OnAwakeFromBackground();
			} else {
				this.state = State.Background;
				this.OnGotToBackground();
			}
		}

		void OnAwakeFromBackground() {
            Log.Info("LIFE CYCLE : AWAKE FROM BACKGROUND [" + mode + "]");
			// Both conditions must hold: the signal must be set and the Unity mode must own the
			// lifecycle.
			if (this.awakeFromBackgroundSignal != null && this.mode == Mode.Unity) {
				this.awakeFromBackgroundSignal.Dispatch();
			}
		}
		void OnGotToBackground() {
            Log.Info("LIFE CYCLE : GO TO BACKGROUND [" + mode + "]");
			if (this.goToBackgroundSignal != null && this.mode == Mode.Unity) {
				this.goToBackgroundSignal.Dispatch ();
			}
		}
		void OnApplicationQuit() {
			Log.Info ("LIFE CYCLE : QUIT APP " + mode);
		}
	}
}
