/*
 * Resets or turns the RotateableComponent children of a piece in response to item events. Created,
 * Initial and ResetRotation zero the local transform and call Init on every child. A Swapping
 * event with exactly one direction, other than north or south, turns each child toward that
 * direction. OnEvent always returns 0.
 */
using static TorreDor.ItemEvents;
using UnityEngine;

namespace TorreDor
{
	public class RotateInShootDirection : ComponentEventReceiverBase
	{
		public float angleOffset = 4.0f;
		private readonly float _angle = 360 / BoardNeighbors.COUNT;
		/// <summary>
		/// Indexed by direction, so directions must lie in 0..5; the entry chooses whether
		/// angleOffset is subtracted, added or left out.
		/// </summary>
		private readonly float[] _angleOffsets = {0, 1, -1, 0 ,1, -1 };

		public override float OnEvent(Event itemEvent)
		{
			if (itemEvent.id == ItemEventId.Created || itemEvent.id == ItemEventId.Initial)
			{
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				transform.localScale = Vector3.one;

				RotateableComponent[] components = GetComponentsInChildren<RotateableComponent>();
				for (int i = 0; i < components.Length; i++)
				{
					components[i].Init();
				}
			}
			else if (itemEvent.id == ItemEventId.Swapping)
			{
				if (itemEvent.options.ContainsKey("directions"))
				{
					int[] directions = (int[])itemEvent.options["directions"];
					if (directions.Length == 1 && directions[0] != BoardNeighbors.NORTH && directions[0] != BoardNeighbors.SOUTH)
					{
						var direction = directions[0];
						var additionalOffset = angleOffset * _angleOffsets[direction];
						// Each direction step turns by _angle degrees, plus a small tilt: with
						// angleOffset 4, direction 1 gives -_angle - 4 and direction 2 gives -2 *
						// _angle + 4.
						var directionDegree = ((direction * -_angle) - additionalOffset);
						RotateableComponent[] components = GetComponentsInChildren<RotateableComponent>();
						for (int i = 0; i < components.Length; i++)
						{
							components[i].Rotate(directionDegree);
						}
					}
				}
			}
			else if (itemEvent.id == ItemEventId.ResetRotation)
			{
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				transform.localScale = Vector3.one;
				
				RotateableComponent[] components = GetComponentsInChildren<RotateableComponent>();
				for (int i = 0; i < components.Length; i++)
				{
					components[i].Init();
				}
			}
			
			return 0.0f;
		}
	}
}
