// Stands in for Entitas.Unity (Entitas' Unity integration): files import it without naming any of its types.
namespace Entitas.Unity
{
    internal static class NamespaceAnchor
    {
    }
}
