/*
 * Queues a lightning effect on the origin entity: one event with the injected id, carrying the
 * screen positions of the affected cells and the color looked up for the injected color id. Every
 * non-Empty entity at those cells then gets a base event delay of 0.8 seconds, so their events are
 * held back while the bolt plays.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Entitas;
using UnityEngine;

namespace TorreDor 
{
	public class ShowLightningBoltEffect : Command
	{

		const float GEMS_DISSOLVE_DELAY = 0.8f;

		[Inject]
		public ItemEventId itemEventId { get; set; }
		[Inject]
		public Entity origin { get; set; }
		[Inject]
		public List<int> colorIndices { get; set; }
		[Inject]
		public ColorId colorId { get; set; }

		[Inject]
		public IBoard board { get; set; }
		[Inject]
		public IColors colors { get; set; }

		public override void Execute()
		{
			ItemEvents itemEvents = origin.EnsureComponent<ItemEvents>(CId.ItemEvents);

			ItemEvents.Event event_ = new ItemEvents.Event{ id = itemEventId };
			event_.options["coordinates"] = GatherEffectCoordinates( colorIndices );
			event_.options["color"] = colors.GetColor( colorId );
			itemEvents.events.Add( event_ );

			AddAnimationDelay( colorIndices, GEMS_DISSOLVE_DELAY, CId.ItemEventsBaseDelay );
		}

		protected List<Vector3> GatherEffectCoordinates(List<int> affectedIndices)
		{
			List<Vector3> coordinates = new List<Vector3>();
			for (int i = 0, len = affectedIndices.Count; i < len; i++)
			{
				int index = affectedIndices[i];
				coordinates.Add(board.GetScreenPos(index));
			}
			return coordinates;
		}

		/// <summary>
		/// Overwrites any existing delay in the given component rather than adding to it, and
		/// returns the delay unchanged; Execute ignores the return value.
		/// </summary>
		protected float AddAnimationDelay(List<int> affectedIndices, float delay, int delayComponent)
		{
			for (int i = 0, len = affectedIndices.Count; i < len; i++)
			{
				int index = affectedIndices[i];
				IList<Entity> entitiesAtIndex = board.GetItemsAt(index);
				for (int j = 0; j < entitiesAtIndex.Count; j++)
				{
					Entity entity = entitiesAtIndex[j];
					if (entity.HasComponent(CId.Empty))
						continue;
					entity.EnsureComponent<Delay>(delayComponent).delay = delay;
				}
			}
			return delay;
		}
	}
}
