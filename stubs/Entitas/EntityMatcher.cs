// Stands in for Entitas' IEntityMatcher/EntityMatcher (pre-0.10 API): which entities a collection holds.
namespace Entitas
{
    public interface IEntityMatcher
    {
        int[] indices { get; }
        bool Matches(Entity entity);
    }

    public class EntityMatcher : IEntityMatcher
    {
        private readonly int[] _indices;

        private EntityMatcher(int[] indices)
        {
            _indices = (int[])indices.Clone();
        }

        // Matches the entities that have every one of the given components.
        public static EntityMatcher AllOf(params int[] indices)
        {
            return new EntityMatcher(indices);
        }

        public int[] indices
        {
            get
            {
                return _indices;
            }
        }

        public bool Matches(Entity entity)
        {
            return entity.HasComponents(_indices);
        }
    }
}
