/*
 * Stores a settable no-argument completion callback for IBuyEnergyEnvironment.
 */
using System;
namespace TorreDor
{
    public class BuyEnergyEnvironment : IBuyEnergyEnvironment
    {
        public Action completeHandler
        {
            get;
            set;
        }

    }
}
