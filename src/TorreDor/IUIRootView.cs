/*
 * Each root view has a UIScreenTypeId, creates sub-views from a prefab id, and exposes its
 * attached views keyed by string.
 */
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IUIRootView
    {
        UIScreenTypeId rootType { get; }

        IMediatableView CreateSubView(string prefabId);

        IDictionary<string, IMediatableView> attachedPrefabs { get; }
    }
}
