/*
 * Wraps an EntityRepository sized by CId.count, which is built only after injection. Entities are
 * taken from and returned to its pool, and collections match entities that hold all of the given
 * component ids.
 */
using strange.extensions.injector.api;
using Entitas;

namespace TorreDor
{
	public class EntityCache : IEntityCache
	{
		[PostConstruct]
		public void Init() {
			repo = new EntityRepository(CId.count);
		}

		public Entity CreateEntity()
		{
			return repo.GetEntityFromPool();
		}

		public void DestroyEntity(Entity item)
		{
			repo.PushToPool(item);
		}

		public EntityCollection GetCollection(params int[] typeIds)
		{
			IEntityMatcher matcher = EntityMatcher.AllOf(typeIds);
			return repo.GetCollection(matcher);
		}

		public EntityRepository repo { get; private set; }
	}
}
