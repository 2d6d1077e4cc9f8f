/*
 * Context contract that adds a StartSync call to the Strange context interfaces.
 */
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.framework.api;


namespace TorreDor
{
	public interface IHex4Context : ICrossContextCapable, IContext, IBinder
	{
		void StartSync();
	}
}
