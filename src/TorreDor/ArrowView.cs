/*
 * Toggles the arrow container and, when it is shown, fires the hint animation trigger and moves
 * the container onto one of four anchor transforms.
 */
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public class ArrowView : MediatableView, IArrowView
    {
        public Animator animator;
        public Transform arrowContainer;
        public Transform positionCompanion;
        public Transform positionBoost1;
        public Transform positionBoost2;
        public Transform positionBoost3;

        public void Set(bool visible, ArrowPostion position)
        {
            NGUITools.SetActive(arrowContainer.gameObject, visible);
            // The trigger and the repositioning run only when visible, so hiding leaves the
            // container at its last position.
            if (visible)
            {
                animator.SetTrigger("hint");
                UpdatePosition(position);
            }
        }

        private void UpdatePosition(ArrowPostion position)
        {
            // Companion is the fallback, so Companion, None and any value without a case all use
            // positionCompanion.
            Transform pos = positionCompanion;
            switch (position)
            {
                case ArrowPostion.Boost1:
                    pos = positionBoost1;
                    break;
                case ArrowPostion.Boost2:
                    pos = positionBoost2;
                    break;
                case ArrowPostion.Boost3:
                    pos = positionBoost3;
                    break;
            }

            // Only x and y are taken from the anchor, and z is forced to 0 whatever the anchor's
            // depth.
            arrowContainer.position = new Vector3()
            {
                x = pos.position.x,
                y = pos.position.y,
                z = 0
            };
        }
    }
}
