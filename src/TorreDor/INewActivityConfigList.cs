
namespace TorreDor
{
    public interface INewActivityConfigList : IUpdateable
    {
    }
}
