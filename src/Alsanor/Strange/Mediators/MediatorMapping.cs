/*
 * Which mediator types serve which view interfaces. A view gets the mediators of every registered
 * interface it implements, in registration order, each mediator type once.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Strange.Mediators
{
    public class MediatorMapping : IMediatorMapping
    {
        private readonly List<KeyValuePair<Type, Type>> _mappings = new List<KeyValuePair<Type, Type>>();

        public void Register<TViewInterface, TMediator>()
            where TViewInterface : IMediatableView
            where TMediator : IMediator
        {
            _mappings.Add(new KeyValuePair<Type, Type>(typeof(TViewInterface), typeof(TMediator)));
        }

        public IList<Type> Retrieve(Type viewType)
        {
            var mediators = new List<Type>();
            if (viewType == null)
            {
                return mediators;
            }
            foreach (var mapping in _mappings)
            {
                if (mapping.Key.IsAssignableFrom(viewType) && !mediators.Contains(mapping.Value))
                {
                    mediators.Add(mapping.Value);
                }
            }
            return mediators;
        }
    }
}
