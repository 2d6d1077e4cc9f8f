/*
 * Mediates the app link activity screen: lists the app link entries; choosing one or closing
 * leaves the screen.
 */
namespace TorreDor
{
    /// <summary>
    /// Runs the list screen from the app link config list. RefreshView sends all entries with a
    /// language flag, and both view events end in a close through managedViewEvent.
    /// </summary>
    public class AppLinkActivityMediator : ManagedMediator<IAppLinkActivityView>
    {
        [Inject]
        public IAppLinkConfigList appLinkConfigList { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
            view.onEventIn += OnEventIn;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
            view.onEventIn -= OnEventIn;
        }

        public override void RefreshView()
        {
            // A missing LocalFontContainer counts as not Japanese, so the plain banners load.
            bool isJp = (LocalFontContainer.Instance == null ? "" : LocalFontContainer.Instance.language) == "jp";
            view.RefreshItems(appLinkConfigList.GetAll(), isJp);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            // The view routes escape to its close path, which raises onClose and so reaches
            // OnClose.
            view.OnEsc();
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.Close);
        }

        void OnEventIn(int id)
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.Close);
        }
    }
}
