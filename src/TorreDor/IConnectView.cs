/*
 * Exposes read-only localization keys for title and caption, and write-only title and caption
 * texts.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IConnectView : IMediatableView
    {
        string titleLocalizationKey { get; }
        string captionLocalizationKey { get; }
        string titleText { set; }
        string captionText { set; }
    }
}
