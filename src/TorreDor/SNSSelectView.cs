/*
 * Unity view for the social-network picker that turns button taps into cancel and selection
 * events. Both events are kept in private delegate fields through explicit add/remove accessors.
 * Each tap first calls LockUI(0.4f) and is ignored when that returns false.
 */
namespace TorreDor
{
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using GAF;

    public class SNSSelectView : WireableView, ISNSSelectView
    {
        public override void Refresh()
        {
            base.Refresh ();
        }

        private Action cancelAction;
        public event Action onCancel {
            add {
                this.cancelAction += value;
            }
            remove {
                this.cancelAction -= value;
            }
        }

        private Action<string> snsSelectAction;
        public event Action<string> onSNSSelect {
            add {
                this.snsSelectAction += value;
            }
            remove {
                this.snsSelectAction -= value;
            }
        }

        public void OnCancel ()
        {
            if (!this.LockUI (0.4f))
                return;

            // Cancel is raised through the DelayInvoke coroutine with 0.2 rather than invoked
            // directly.
            base.StartCoroutine (this.DelayInvoke (this.cancelAction, 0.2f));
        }

        public void OnSNSSelect(GameObject obj)
        {
            if (!this.LockUI (0.4f))
                return;
            if (this.snsSelectAction != null) {
                // The tapped object's name becomes the choice string, so buttons must be named as
                // the mediator expects, such as "Facebook".
                this.snsSelectAction(obj.name);
            }
        }
    }
}
