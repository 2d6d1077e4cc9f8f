/*
 * Registers phases by type and switches between them. Enter stops the current phase if one is
 * registered, logs the transition, sets the new type and then enters that phase. currentPhase,
 * Start and Update index the map directly, so the target type must have been added first or a
 * KeyNotFoundException is thrown.
 */
using System.Collections.Generic;
using strange.extensions.injector.api;

namespace TorreDor
{
	public class GamePhases : IGamePhases
	{
		public IDictionary<PhaseType, IPhase> _phases = new Dictionary<PhaseType, IPhase>();

		[Inject]
		public IInjectionBinder injectionBinder { get; set; }

		public PhaseType currentType { get; private set; }
		public IPhase currentPhase { get { return _phases[currentType]; } }

		public bool IsInit() {
			if(_phases.Count > 0) {
				return true;
			}
			return false;
		}

		public void Clear() {
			_phases.Clear();
			currentType = PhaseType.None;
		}

		public void Add(PhaseType type, IPhase phase) {
			_phases[type] = phase;
		}

		public void Enter(PhaseType type)
		{
			Stop ();

			Log.Info("PHASE TRANSITION: " + currentType + " -> " + type);

			currentType = type;

			Start ();
		}

		private void Stop()
		{
			IPhase phase;
			// TryGetValue lets Enter go ahead when the current type, such as None after Clear, has
			// no registered phase.
			if (_phases.TryGetValue(currentType, out phase) && phase != null)
			{
				phase.Stop ();
			}
		}

		private void Start()
		{
			currentPhase.Enter (currentType);
		}

		public void Update() {
			currentPhase.Update();
		}
	}
}
