// Stands in for Entitas' IEntitySystem (pre-0.10 API): a system run once a tick.
namespace Entitas
{
    public interface IEntitySystem
    {
        void Execute();
    }
}
