/*
 * Stores a settable completion callback that takes one bool, as IBuyCurrencyEnvironment requires.
 */
using System;

namespace TorreDor
{

	public class BuyCurrencyEnvironment : IBuyCurrencyEnvironment
	{
    public Action<bool> completeHandler
    {
        get;
        set;
    }
}
}
