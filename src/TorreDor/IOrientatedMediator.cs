using Alsanor.Strange.Mediators;
using Alsanor.Strange.ExtensionHandler;
using UnityEngine;

namespace TorreDor
{
    public interface IOrientatedMediator : IMediator
    {
        void RefreshView();
    }
}
