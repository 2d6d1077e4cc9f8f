/*
 * Registers which mediator type serves a view interface, then returns the mediator types
 * registered for a given view type.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Strange.Mediators
{
    public interface IMediatorMapping
    {
        void Register<TViewInterface, TMediator>() 
            where TViewInterface : IMediatableView
            where TMediator : IMediator;
        IList<Type> Retrieve(Type viewType);
    }
}
