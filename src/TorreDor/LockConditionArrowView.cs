/*
 * The arrow on a lock that points at what opens it. It is kept on the lock item's entity (under
 * CId.LockConditionArrowView) next to the item's view, and LockConditionArrowSystem hands it on
 * when the item's view is removed, that is, when the lock opens. view is the arrow view itself.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
    public class LockConditionArrowView : MonoBehaviour, IComponent
    {
        public LockConditionArrowView view
        {
            get { return this; }
        }
    }
}
