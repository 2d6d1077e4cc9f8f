/*
 * Builds the app's top-level UI when the mediator registers. It first dispatches the background
 * and UGUI animation views already held by the app view through mediateView. It then creates four
 * NGUI screens as sub views of the NGUI root and dispatches each one, and a screen field that is
 * already set is left as is. OnRemove runs base teardown first, then calls Remove on the
 * background view, the animation view and each screen that is not null.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class AppMediator : Mediator<IAppView>
    {
        /// <summary>
        /// Private, unlike the other three screen fields, and the only one OnRemove sets back to
        /// null after removing it, so the next OnRegister builds a fresh net scout screen.
        /// </summary>
        private IMediatableView _net_scout_view;
        public IMediatableView _tutorialView;
        public IMediatableView _uiAnimationView;
        public IMediatableView _identityConflictView;

        public override void OnRegister()
        {
            mediateView.Dispatch(view.backgroundView);

            mediateView.Dispatch(view.uiAnimation_ugui);

            //nget scout
            if (_net_scout_view == null)
            {
                _net_scout_view = CreateNGUISubView("Prefabs/UI/NGUI/NetScoutScreen");
            }

            if (_tutorialView == null)
            {
                _tutorialView = CreateNGUISubView("Prefabs/UI/NGUI/CommonTutorialUIScreen");
            }

            //UI动画
            if (_uiAnimationView == null)
            {
                _uiAnimationView = CreateNGUISubView("Prefabs/UI/NGUI/UIAnimationScreen");
            }

            if (_identityConflictView == null) {
                _identityConflictView = CreateNGUISubView("Prefabs/UI/NGUI/IdentityConflictScreen");
            }
        }

        public override void OnRemove()
        {
            base.OnRemove();

            if (_net_scout_view != null)
            {
                _net_scout_view.Remove();
                _net_scout_view = null;
            }

            if (view.backgroundView != null)
            {
                view.backgroundView.Remove();
            }

            if (view.uiAnimation_ugui != null)
            {
                view.uiAnimation_ugui.Remove();
            }

            if (_tutorialView != null)
            {
                _tutorialView.Remove();
            }
            if (_uiAnimationView != null)
            {
                _uiAnimationView.Remove();
            }
            if (_identityConflictView != null)
            {
                _identityConflictView.Remove();
            }
        }

        /// <summary>
        /// Looks up the NGUI root view and asks it to build the prefab at the given resource path,
        /// then dispatches the result through mediateView. If no NGUI root is found, the
        /// null-conditional call yields null, and that null is what gets dispatched and returned.
        /// </summary>
        private IMediatableView CreateNGUISubView(string viewId)
        {
            IMediatableView nguiSubView = ViewUtilitites.GetUIRootView(UIScreenTypeId.NGUI)?.CreateSubView(viewId);
            mediateView.Dispatch(nguiSubView);
            return nguiSubView;
        }
    }
}
