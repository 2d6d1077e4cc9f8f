
namespace TorreDor
{
    public interface ILevelUnlockList : IUpdateable
    {
    }
}
