/*
 * Hint state: a suggested move and the entities to highlight for it.
 */
using Alsanor.Foundation.Json;
using Entitas;
using UnityEngine;
using System.Collections.Generic;

namespace TorreDor
{
	public interface IHint
	{
		PossibleMove suggestedMove { get; set; }
        IList<Entity> hintedItems { get; set; }
	}
}
