// Stands in for Entitas' EntityRepository (pre-0.10 API): hands out entities (reusing pooled ones) and keeps
// its collections up to date as their components change.
using System.Collections.Generic;

namespace Entitas
{
    public class EntityRepository
    {
        private readonly int _totalComponents;
        private readonly List<Entity> _entities = new List<Entity>();
        private readonly Stack<Entity> _pool = new Stack<Entity>();
        private readonly List<EntityCollection>[] _collectionsForIndex;
        private int _creationIndex;

        public EntityRepository(int totalComponents)
        {
            _totalComponents = totalComponents;
            _collectionsForIndex = new List<EntityCollection>[totalComponents];
        }

        public Entity GetEntityFromPool()
        {
            Entity entity = _pool.Count > 0 ? _pool.Pop() : new Entity(_totalComponents);
            entity.RemoveAllComponents();
            entity.creationIndex = _creationIndex++;
            entity.repository = this;
            _entities.Add(entity);
            return entity;
        }

        // Takes the entity out of every collection and keeps it for reuse.
        public void PushToPool(Entity entity)
        {
            if (entity.repository != this)
            {
                return;
            }
            entity.RemoveAllComponents();
            entity.repository = null;
            _entities.Remove(entity);
            _pool.Push(entity);
        }

        public EntityCollection GetCollection(IEntityMatcher matcher)
        {
            // Each call builds and fills a new collection, even for a matcher asked for before,
            // whereas Entitas' repository caches collections by matcher and hands back the same
            // one.
            var collection = new EntityCollection(matcher);
            foreach (int index in matcher.indices)
            {
                if (_collectionsForIndex[index] == null)
                {
                    _collectionsForIndex[index] = new List<EntityCollection>();
                }
                if (!_collectionsForIndex[index].Contains(collection))
                {
                    _collectionsForIndex[index].Add(collection);
                }
            }
            foreach (Entity entity in _entities)
            {
                collection.UpdateEntity(entity);
            }
            return collection;
        }

        internal void OnComponentChanged(Entity entity, int index)
        {
            List<EntityCollection> collections = _collectionsForIndex[index];
            if (collections == null)
            {
                return;
            }
            for (int i = 0; i < collections.Count; i++)
            {
                collections[i].UpdateEntity(entity);
            }
        }
    }
}
