/*
 * Mediates the completion picture popup. On show it passes the language and the screen stack,
 * split on '|', to the view. Closing, by button or back key, plays the button sound and closes the
 * screen.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public class PopupCompleteMediator : ManagedMediator<IPopupCompleteView>
    {
        protected override void WireUp()
        {
            view.onClose += OnClose;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
        }

        protected override void OnShow()
        {
            audioService.Play(AudioId.MenuAppearance, true);
            view.SetLang(LocalFontContainer.Instance == null ? "" : LocalFontContainer.Instance.language);
            // SetUiState shows the first picture at once, so the language has to be set before it.
            view.SetUiState(new List<string>(uiFlow.screenStack.Split('|')));
            base.OnShow();
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnClose();
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Close");
        }
    }
}
