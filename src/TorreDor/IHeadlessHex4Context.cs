/*
 * A Hex4 context variant that also exposes its command binder.
 */
using strange.extensions.command.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.framework.api;

namespace TorreDor
{
	public interface IHeadlessHex4Context : IHex4Context, ICrossContextCapable, IContext, IBinder
	{
		ICommandBinder commandBinder { get; }
	}
}
