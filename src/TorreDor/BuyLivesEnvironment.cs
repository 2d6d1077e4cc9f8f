/*
 * Stores a settable no-argument completion callback for IBuyLivesEnvironment.
 */
using System;

namespace TorreDor
{

	public class BuyLivesEnvironment : IBuyLivesEnvironment
	{
    public Action completeHandler
    {
        get;
        set;
    }
}
}
