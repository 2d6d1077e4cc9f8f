/*
 * Stores a settable no-argument completion callback for IBuyCoinEnvironment.
 */
using System;

namespace TorreDor
{
	public class BuyCoinEnvironment : IBuyCoinEnvironment
	{
    public Action completeHandler
    {
        get;
        set;
    }
}
}
