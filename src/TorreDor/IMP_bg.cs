
namespace TorreDor
{
    public interface IMP_bg : IUpdateable
    {
    }
}
