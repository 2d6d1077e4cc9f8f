// Stands in for the Poco SDK's UI node type (Poco.AbstractNode) that src/Poco/IDumper.cs returns; nothing in the game
// reads a node, so it carries no members.
namespace Poco
{
    public abstract class AbstractNode
    {
    }
}
