/*
 * Holds one HintMessageType and text pair; Set replaces both values in one call, and Reset is a
 * separate call.
 */
namespace TorreDor
{
    public interface IOverlayText
    {
        HintMessageType type { get; }
        string text { get; }

        void Set(HintMessageType newType, string newText);
        void Reset();
    }
}
