/*
 * Runs the head choice screen: on show it builds one HeadData per key of the avatar list and hands
 * them, with the player's current head, to the view. Confirm stores the chosen id in user.head,
 * saves the user and closes the screen; close only closes it.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public class SelectHeadMediator : ManagedMediator<ISelectHeadView>
    {
        [Inject] public IUser user { get; set; }
        [Inject] public IImageCachingService imageCache { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }
        [Inject] public ICharacterInfoList avatarList { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
            view.onConfirm += OnConfirm;
            // The view plays its own tap sound for each head, so it gets the audio service here.
            view.audioService = audioService;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
            view.onConfirm -= OnConfirm;
        }

        protected override void OnShow()
        {
            audioService.Play(AudioId.MenuAppearance, true);
            view.askText = localizationService.GetText("ui_select_head_ask");
            view.selectAllText = localizationService.GetText("ui_select_head_confirm");
            // Set before InitHeads, which marks the entry whose id matches it.
            view.userHeadID = user.head;
            List<HeadData> heads = new List<HeadData>();
            foreach (int id in avatarList.characters.Keys)
            {
                heads.Add(new HeadData { id = id });
            }
            view.InitHeads(heads, imageCache);
            base.OnShow();
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        void OnConfirm(int headId)
        {
            audioService.Play(AudioId.NeutralButton, true);
            user.head = headId;
            // The id is written to the user before the save is dispatched, so the save carries the
            // new head.
            saveUser.Dispatch(true);
            managedViewEvent.Dispatch(_screenId + "!Close");
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Close");
        }
    }
}
