/*
 * The live mediators of a context, stored under their mediator type. GetMediator returns the one
 * most recently added under that type.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Strange.Mediators
{
    /// <summary>
    /// Keeps one list per mediator type, so several live instances of the same type, one for each
    /// mediated view, can exist at once; MediateView adds each new mediator and removes it when its
    /// view cleans up.
    /// </summary>
    public class MediatorCache : IMediatorCache
    {
        private readonly Dictionary<Type, List<IMediator>> _mediators = new Dictionary<Type, List<IMediator>>();

        public void Add(Type type, IMediator mediator)
        {
            List<IMediator> list;
            if (!_mediators.TryGetValue(type, out list))
            {
                list = new List<IMediator>();
                _mediators[type] = list;
            }
            // No duplicate check is made, so adding the same mediator twice stores it twice.
            list.Add(mediator);
        }

        public IMediator GetMediator(Type type)
        {
            List<IMediator> list;
            if (_mediators.TryGetValue(type, out list) && list.Count > 0)
            {
                // The last element is the newest addition: add A then B under one type and this
                // returns B; after Remove(B) it returns A again.
                return list[list.Count - 1];
            }
            return null;
        }

        public void Remove(IMediator mediator)
        {
            // Only the first occurrence is removed before returning; an emptied list stays in the
            // dictionary, and GetMediator then returns null for that type.
            foreach (var list in _mediators.Values)
            {
                if (list.Remove(mediator))
                {
                    return;
                }
            }
        }
    }
}
