/*
 * Forwards the share panel's cancel and network buttons to their events, ignoring each tap when
 * LockUI(0.4f) returns false.
 */
using TorreDor;

namespace TorreDor 
{
	public class MypageShareView : WireableView, IMypageShareView 
	{
        public event System.Action onCancel, onLine, onTwitter, onFacebook;

		public void OnCancel()
		{
            if (!LockUI(0.4f))
                return;
			onCancel();
		}

		public void OnLine()
		{
			if(!LockUI(0.4f))
				return;
			onLine();
		}

		public void OnFacebook()
		{
			if (!LockUI(0.4f))
				return;
			onFacebook();
		}

		public void OnTwitter()
		{
			if (!LockUI(0.4f))
				return;
			onTwitter();
		}
	}
}
