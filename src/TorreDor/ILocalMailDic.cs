/*
 * Contract for the local mail records read from config, looked up by mail id.
 */
namespace TorreDor
{
    public interface ILocalMailDic : IUpdateable
    {
        LocalMailData GetMailByID(string id);
    }
}
