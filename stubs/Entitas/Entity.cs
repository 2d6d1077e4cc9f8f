// Stands in for Entitas' Entity (pre-0.10 API): components kept in slots by int component id. A missing
// component reads as null; adding over one replaces it, removing a missing one does nothing.
namespace Entitas
{
    public class Entity
    {
        private readonly IComponent[] _components;

        // Set while a repository has handed this entity out; told of every slot that fills or empties.
        internal EntityRepository repository;

        public Entity(int totalComponents)
        {
            _components = new IComponent[totalComponents];
        }

        public int creationIndex { get; internal set; }

        public void AddComponent(int index, IComponent component)
        {
            ReplaceComponent(index, component);
        }

        public void ReplaceComponent(int index, IComponent component)
        {
            if (component == null)
            {
                RemoveComponent(index);
                return;
            }
            bool added = _components[index] == null;
            _components[index] = component;
            if (added && repository != null)
            {
                repository.OnComponentChanged(this, index);
            }
        }

        public void RemoveComponent(int index)
        {
            if (_components[index] == null)
            {
                return;
            }
            _components[index] = null;
            if (repository != null)
            {
                repository.OnComponentChanged(this, index);
            }
        }

        public void RemoveAllComponents()
        {
            for (int i = 0; i < _components.Length; i++)
            {
                RemoveComponent(i);
            }
        }

        public IComponent GetComponent(int index)
        {
            return _components[index];
        }

        public bool HasComponent(int index)
        {
            return _components[index] != null;
        }

        public bool HasComponents(params int[] indices)
        {
            for (int i = 0; i < indices.Length; i++)
            {
                if (_components[indices[i]] == null)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
