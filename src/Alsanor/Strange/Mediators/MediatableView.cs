/*
 * Base of the views that get mediators. Mediate raises mediate with a sub-view to be mediated;
 * Remove raises cleanUp, so the view's mediators are removed, and destroys the game object. A view
 * destroyed another way raises cleanUp from OnDestroy.
 */
using System;
using UnityEngine;

namespace Alsanor.Strange.Mediators
{
    public class MediatableView : MonoBehaviour, IMediatableView
    {
        public event Action<IMediatableView> mediate;
        public event Action cleanUp;

        public string viewId { get; set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
            RaiseCleanUp();
        }

        public virtual void Init()
        {
        }

        public virtual void Mediate(IMediatableView view)
        {
            if (mediate != null)
            {
                mediate(view);
            }
        }

        public virtual void Remove()
        {
            RaiseCleanUp();
            Destroy(gameObject);
        }

        public virtual Type GetViewType()
        {
            return GetType();
        }

        // The cleanUp handlers unsubscribe themselves, so raising it again reaches only newer ones.
        protected void RaiseCleanUp()
        {
            if (cleanUp != null)
            {
                cleanUp();
            }
        }
    }
}
