/*
 * Contract for the my page backgrounds, looked up by id.
 */
namespace TorreDor
{
    public interface IMP_bgDic : IUpdateable
    {
        IMP_bg GetBgByID(int id);
    }
}
