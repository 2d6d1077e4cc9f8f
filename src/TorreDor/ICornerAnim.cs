/*
 * Read-only updateable entry: a level, a pinMap flag and a cornerAni string.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace TorreDor
{
    public interface ICornerAnim : IUpdateable
    {
        int level { get; }
        bool pinMap { get; }
        string cornerAni { get; }
    }
}
