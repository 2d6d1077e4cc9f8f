
namespace TorreDor
{
    public interface ILuckyBagItem : IUpdateable
    {
    }
}
