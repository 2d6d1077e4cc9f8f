/*
 * Mediated view that hands out its IHex4Context through GetContext.
 */
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public interface IContextView : IMediatableView
    {
        IHex4Context GetContext();
    }
}
