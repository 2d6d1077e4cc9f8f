/*
 * Helpers on Entity: add, get, ensure and remove components by id with their own type, and the flag
 * components (ids that only mark an entity), which share DefaultComponent.instance.
 */
using Entitas;
using TorreDor;

namespace Entitas
{
    public static class EntityExtensions
    {
        // Adds a flag component.
        public static void AddComponent(this Entity entity, int id)
        {
            entity.AddComponent(id, DefaultComponent.instance);
        }

        // Adds a new T under id and returns it for filling in.
        public static T AddComponent<T>(this Entity entity, int id) where T : IComponent, new()
        {
            T component = new T();
            entity.AddComponent(id, component);
            return component;
        }

        // Returns the component under id as T, or null if there is none or it is not a T.
        public static T GetComponent<T>(this Entity entity, int id) where T : class
        {
            return entity.GetComponent(id) as T;
        }

        // Adds the flag component unless the entity has one under id already.
        public static void EnsureComponent(this Entity entity, int id)
        {
            if (!entity.HasComponent(id))
            {
                entity.AddComponent(id, DefaultComponent.instance);
            }
        }

        // Returns the T under id, adding a new one first if there is none.
        public static T EnsureComponent<T>(this Entity entity, int id) where T : class, IComponent, new()
        {
            T component = entity.GetComponent(id) as T;
            if (component == null)
            {
                component = new T();
                entity.AddComponent(id, component);
            }
            return component;
        }

        // Removes the component under id if there is one.
        public static void PreventComponent(this Entity entity, int id)
        {
            if (entity.HasComponent(id))
            {
                entity.RemoveComponent(id);
            }
        }

        // Removes the component under id and returns it as T (null if there was none).
        public static T RemoveComponent<T>(this Entity entity, int id) where T : class
        {
            T component = entity.GetComponent(id) as T;
            entity.RemoveComponent(id);
            return component;
        }

        // Puts the component under id back in its slot after its fields were changed in place.
        public static void UpdateComponent(this Entity entity, int id)
        {
            entity.ReplaceComponent(id, entity.GetComponent(id));
        }
    }
}
