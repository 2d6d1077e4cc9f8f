/*
 * Base for systems that process one entity collection. Subclasses supply component type ids, Init
 * fetches the matching collection from the injected cache after injection, and Execute calls
 * Process on each entity in it.
 */
using Entitas;

namespace TorreDor {
    public abstract class Hex4System : IHex4System {
        [Inject]
        public IEntityCache repo { get; set; }

		private EntityCollection _items;

		protected abstract int[] GetTypeIds();
		protected abstract void Process(Entity item);

		[PostConstruct]
        public void Init() {
            int[] ids = GetTypeIds();
			_items = repo.GetCollection(ids);
        }

		public void Execute() {
			var entities = _items.GetEntities();
			for(int i = 0; i < entities.Length; i++) {
				Process(entities[i]);
            }
		}

		public bool isEmpty {
			get {
				return _items.isEmpty;
			}
		}
	}
}
