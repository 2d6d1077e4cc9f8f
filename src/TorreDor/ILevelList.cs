
namespace TorreDor
{
    public interface ILevelList : IUpdateable
    {
    }
}
