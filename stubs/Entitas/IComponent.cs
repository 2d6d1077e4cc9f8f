// Stands in for Entitas' IComponent (pre-0.10 API): the marker interface of the data an Entity holds.
namespace Entitas
{
    public interface IComponent
    {
    }
}
