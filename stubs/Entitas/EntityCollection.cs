// Stands in for Entitas' EntityCollection (pre-0.10 API): the live set of a repository's entities that a
// matcher accepts, in the order they joined it.
using System.Collections.Generic;

namespace Entitas
{
    public class EntityCollection
    {
        private readonly IEntityMatcher _matcher;
        private readonly List<Entity> _entities = new List<Entity>();
        private readonly HashSet<Entity> _members = new HashSet<Entity>();
        private Entity[] _entitiesCache;

        internal EntityCollection(IEntityMatcher matcher)
        {
            _matcher = matcher;
        }

        public bool isEmpty
        {
            get
            {
                return _entities.Count == 0;
            }
        }

        // A snapshot: changing components while walking it does not disturb the walk.
        public Entity[] GetEntities()
        {
            if (_entitiesCache == null)
            {
                _entitiesCache = _entities.ToArray();
            }
            return _entitiesCache;
        }

        internal void UpdateEntity(Entity entity)
        {
            if (_matcher.Matches(entity))
            {
                if (_members.Add(entity))
                {
                    _entities.Add(entity);
                    _entitiesCache = null;
                }
            }
            else
            {
                RemoveEntity(entity);
            }
        }

        internal void RemoveEntity(Entity entity)
        {
            if (_members.Remove(entity))
            {
                _entities.Remove(entity);
                _entitiesCache = null;
            }
        }
    }
}
