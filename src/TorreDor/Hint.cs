/*
 * Holds a suggested move and the entities to highlight; Reset empties that list but leaves
 * suggestedMove unchanged.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.injector.api;

namespace TorreDor
{
	public class Hint : IHint
	{
		public PossibleMove suggestedMove { get; set; }
		public IList<Entity> hintedItems { get; set; }

		public Hint()
		{
			hintedItems = new List<Entity>();
		}

		[PostConstruct]
		public void Reset()
		{
			hintedItems.Clear();
		}
	}
}
