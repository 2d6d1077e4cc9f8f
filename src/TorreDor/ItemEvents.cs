/*
 * Per-item event queue: each event has an id, a delay and an options dictionary that callers fill,
 * such as HitWheel's color and target position.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor {
	public class ItemEvents : Hex4Component {
		public List<Event> events { get; set; }
		public class Event {
			private float _delay;
			public ItemEventId id { get; set; }
			public Dictionary<string, object> options { get; set; }
			public float delay {
				get {
					return _delay;
				}
				set {
					_delay = value;
				}
			}

			public Event() {
				options = new Dictionary<string, object>();
            }

			/// <summary>
			/// Overwrites delay with the item's ItemEventsBaseDelay value when present; otherwise
			/// delay is left unchanged.
			/// </summary>
			public void AddBaseDelay (Entity item) {
				if(item.HasComponent(CId.ItemEventsBaseDelay)) {
					delay = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
                }
			}
        }

		public ItemEvents() {
			events = new List<Event>();
        }

		/// <summary>
		/// Returns the first event with the given id, or null if none matches.
		/// </summary>
		public Event GetEventByID(ItemEventId eventID) {
			Event ev;
			int i = 0;
			for(i = 0; i < events.Count; i++) {
				ev = events[i];
				if(ev.id == eventID)
					return ev;
            }

			return null;
        }
	}
}
