/*
 * Cache of mediators stored under a Type, looked up by Type and removed by instance.
 */
using System;

namespace Alsanor.Strange.Mediators
{    
	public interface IMediatorCache
	{
		void Add (Type type, IMediator mediator);
		IMediator GetMediator (Type type);
		void Remove (IMediator mediatorType);
	}
}
