using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMailView : IWireableView, IMediatableView
    {
    }
}
