/*
 * Adds a RefreshView call to the base IMediator contract.
 */
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public interface IOrientatedMediator : IMediator
    {
        void RefreshView();
    }
}
