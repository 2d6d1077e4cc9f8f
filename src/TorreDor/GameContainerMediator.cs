/*
 * Shows or hides the game container as screen transitions happen. It resolves the view's screen id
 * on registration. A transition whose target lacks that id deactivates the container and
 * dispatches RemoveGameSignal; any other transition reactivates it.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class GameContainerMediator: Mediator<IGameContainerView> 
    {
        string _screenId;

        [Inject] public RemoveGameSignal removeGame{ get; set; }
        [Inject] public UITransitionSignal uiTransitionSignal { get; set;}
        [Inject] public IUIFlow uiFlow { get; set; }

        public override void OnRegister()
        {
            _screenId = uiFlow.GetScreenId(view.viewId);
            uiTransitionSignal.AddListener(HandleUITransitionSignal);
            base.OnRegister();
        }

        public override void OnRemove()
        {
            uiTransitionSignal.RemoveListener(HandleUITransitionSignal);
            base.OnRemove();
        }

        void HandleUITransitionSignal(string targetScreenStack)
        {
            // Contains is a substring test, so any target text that includes the id keeps the
            // container shown.
            if (!targetScreenStack.Contains(_screenId))
            {
                (view as MediatableView).gameObject.SetActive(false);
                removeGame.Dispatch();
            }
            else
            {
                (view as MediatableView).gameObject.SetActive(true);
            }
        }
    }
}
