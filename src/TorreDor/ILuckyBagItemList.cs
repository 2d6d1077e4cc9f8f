
namespace TorreDor
{
    public interface ILuckyBagItemList : IUpdateable
    {
    }
}
