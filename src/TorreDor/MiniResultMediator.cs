/*
 * Fills a result screen for the user's current mini character and forwards its two buttons.
 * RefreshView walks a lookup chain: the mini ID gives the mini character and the character info,
 * which gives the avatar ID and item IDs. Those two pick a recipe, and the recipe's animation ID
 * picks the animation that the view shows beside the mini's icon and localized texts. The button
 * handlers are subscribed in WireUp and removed in TearDown, and each plays a click sound and
 * dispatches a named screen event.
 */
namespace TorreDor
{
    public class MiniResultMediator : ManagedMediator<IMiniResultView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IMP_RecipeWeightDic mp_recipe_dic { get; set; }

        [Inject]
        public ICharacterInfoList avatar_dic { get; set; }

        [Inject]
        public IAvatarAnimationList avatarAnimations { get; set; }

        [Inject]
        public IMiniCharDic miniChars { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }


        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onAvatar += OnAvatar;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onAvatar -= OnAvatar;
        }

        private void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!Cancel");
        }

        private void OnAvatar()
        {
            audioService.Play(AudioId.NeutralButton);

            int miniID = user.miniLevelData.currentMiniID;
            ICharacterInfo info = avatar_dic.GetCharacterByMiniID(miniID);

            int avatarID = info.id;
            
            managedViewEvent.Dispatch("!ShowAvatar");
        }

        public override void RefreshView()
        {
            audioService.Play(AudioId.MinikkoGet);
            int miniID = user.miniLevelData.currentMiniID;

            // The pickup sound above plays even for a negative ID; only the view update is
            // skipped, so the screen keeps whatever it last showed.
            if (miniID < 0)
            {
                return;
            }

            IMiniChar mini = miniChars.getMiniCharByID(miniID);
            ICharacterInfo info = avatar_dic.GetCharacterByMiniID(miniID);

            int avatarID = info.id;
            var itemId = info.getItemsID();
            // The recipe is looked up by the avatar ID and the item IDs together, and its
            // animation ID then selects the animation handed to the view.
            IMP_RecipeWeight recipe = mp_recipe_dic.GetRecipeByAvatarID(avatarID, itemId);
            IAvatarAnimation animation = avatarAnimations.GetAnimationByID(recipe.aninamtion_id);
            view.AddAnimation(avatarID, itemId, animation);

            // The skill line is the "miniresult_skill" text, with the mini's localized name passed
            // to GetText as a second argument.
            string abilityStr = localizationService.GetText("miniresult_skill", localizationService.GetText(mini.minichar_name));
            view.SetMiniData(mini.icon, abilityStr, localizationService.GetText(mini.detail));
        }

    }
}
