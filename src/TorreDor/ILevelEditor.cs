
namespace TorreDor
{
    public interface ILevelEditor
    {
    }
}
