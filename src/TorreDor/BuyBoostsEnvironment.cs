/*
 * Stores a settable no-argument callback, the one member IBuyBoostsEnvironment asks for here.
 */
using System;

namespace TorreDor
{
	public class BuyBoostsEnvironment : IBuyBoostsEnvironment
	{
    public Action completeHandler
    {
        get;
        set;
    }
}
}
