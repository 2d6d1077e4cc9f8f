/*
 * Contract for a main-line map node: its type, star state, bubble picture and GAF animation.
 */
namespace TorreDor
{
    //主线关卡节点表现接口
    public interface IWorldMapLevelView_New
    {
        LEVEL_TYPE nodeType { get; }

        void PlayGAFAnimation (int starIndex);
        void SetStars (int newState);
        void SetBubblePic (string picName, bool show);

        void ClearGAF ();
    }
}
