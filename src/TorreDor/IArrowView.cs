/*
 * View contract for an arrow that Set shows or hides at an ArrowPostion.
 */
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor {
    public interface IArrowView : IMediatableView {
        void Set(bool visible, ArrowPostion position);
    }
}
