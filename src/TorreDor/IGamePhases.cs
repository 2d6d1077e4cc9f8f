/*
 * A phase machine: phases are registered per type, entered by type, updated, cleared and checked
 * for initialisation.
 */
using Alsanor.Foundation.Json;
using UnityEngine;

namespace TorreDor
{
	public interface IGamePhases
	{	
		PhaseType currentType { get; }
		IPhase currentPhase { get; }

		void Add(PhaseType type, IPhase phase);

		void Enter(PhaseType type);

		void Update();

		void Clear();

		bool IsInit();
	}
}
