/*
 * Contract for the my page forbidden positions, looked up by animation and background.
 */
namespace TorreDor
{
    public interface IMP_Position_ForbiddenDic : IUpdateable
    {
        IMP_Position_Forbidden GetForbiddenPosition(int anim_id, int bg_id);
    }
}
