/*
 * Shows either a connect prompt or a highscore list inside a container, depending on Facebook
 * login state. The sub-view, its prefab path and the holding container are static, so all
 * containers share one sub-view. FacebookStatusChanged swaps prefabs only for the current holder,
 * or for any container while none has claimed it, and tells the mediator whether a new sub-view
 * was made. Refresh moves the shared sub-view under the calling container and claims it. Title
 * visibility is reapplied after each change.
 */
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IFacebookContainerView : IMediatableView
    {
        IMediatableView subView { get; }

        bool FacebookStatusChanged(FacebookState state);
    }

    public class FacebookContainerView : MediatableView, IFacebookContainerView
    {
        /// <summary>
        /// Shared by every container instance; only one sub-view exists at a time.
        /// </summary>
        static MediatableView _subView = null;
        static string _currentActivePrefab = "";
        static FacebookContainerView _currentHolder = null;
        public string _prefabPath = "";
        public bool _hideTitle = false;

        public IMediatableView subView { get { return _subView; } }

        public bool FacebookStatusChanged(FacebookState state)
        {
            var changed = false;


            bool connected = state == FacebookState.LoggedIn;
            // An empty _prefabPath falls back to the default connect prefab; logged-in users
            // always get the highscore prefab.
            string connectPrefab = _prefabPath == "" ? "Prefabs/UI/NGUI/ConnectView" : _prefabPath;
            string prefabToLoad = connected ? "Prefabs/UI/NGUI/HighscoreView" : connectPrefab;

            //确保只有一个FB订阅界面显示
            if (_currentHolder == null || _currentHolder == this)
            {
                if (prefabToLoad != _currentActivePrefab)               // Current prefab is different then active prefab
                {
                    // Remove subviwe
                    if (_subView != null)
                        _subView.Remove();

                    // The old sub-view is removed before the new one is created, and true is
                    // returned only on this path. A non-holding container changes nothing and
                    // returns false.
                    _subView = ViewUtilitites.CreateSubView(prefabToLoad, gameObject) as MediatableView;
                    _currentActivePrefab = prefabToLoad;
                    changed = true;
                }
            }
           
            SetTitleVisibility();
            return changed;
        }

        /// <summary>
        /// Reparents the shared sub-view under this container at local origin and makes this
        /// container the holder. Afterwards, FacebookStatusChanged from other containers leaves the
        /// sub-view alone.
        /// </summary>
        public void Refresh()
        {
            //确保只有一个FB订阅界面显示
            if (_subView != null)
            {
                _subView.gameObject.transform.parent = transform;
                _subView.transform.localPosition = Vector3.zero;
                _currentHolder = this;
            }
            SetTitleVisibility();
        }

        public void SetTitleVisbility(bool vis)
        {
            _hideTitle = !vis;

            SetTitleVisibility();
        }

        /// <summary>
        /// Reapplies the title setting whenever the container becomes active.
        /// </summary>
        void OnEnable()
        {
            SetTitleVisibility();
        }

        /// <summary>
        /// Toggles the title label of whichever sub-view kind is present, highscore or connect,
        /// according to _hideTitle.
        /// </summary>
        void SetTitleVisibility()
        {
            if (_subView != null)
            {
                HighscoreView hsView = _subView.GetComponent<HighscoreView>();
                if (hsView != null)
                {
                    NGUITools.SetActive(hsView.title.gameObject,!_hideTitle);
                }

                ConnectView connectView = _subView.GetComponent<ConnectView>();
                if (connectView != null)
                {
                    NGUITools.SetActive(connectView.titleLabel.gameObject, !_hideTitle);
                }
            }
        }
    }
}
