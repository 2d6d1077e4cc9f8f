/*
 * Registers view-to-mediator pairs with the injected mediator mapping. Each Register<TView,
 * TMediator> call ties a view interface to the mediator type paired with it, covering level
 * screens, popups, maps, HUDs, shops, avatar and gacha screens, missions, ranks, social screens
 * and animation helpers. The command only registers pairs and creates no views or mediators
 * itself. The mapping type comes from the same Alsanor mediator namespace as the MediateView
 * command bound in BindAppCommands.
 */
using strange.extensions.command.impl;


namespace TorreDor
{
	public class BindAppMediators : Command
	{
		/// <summary>
		/// Mapping that receives every registration below; it is injected, so it must be bound in
		/// the context before this command runs.
		/// </summary>
		[Inject]
		public Alsanor.Strange.Mediators.IMediatorMapping mediatorMap{ get; set;}

		public override void Execute ()
		{
			// Level views: the serial level and the event special level with its victory view.
			mediatorMap.Register<ISerialLevelView, SerialLevelMediator>(); 
			mediatorMap.Register<IEventSpecialLevelView, EventSpecialLevelMediator>();
            mediatorMap.Register<IEventSpecialVictoryView, EventSpecialVictoryMediator>();
            // Game container, surrender, add-lives and climber-continue views; the last two pair
            // with purchase flows such as BuyLives and BuyClimberContinue in BindAppCommands.
            mediatorMap.Register<IGameContainerView,GameContainerMediator>();
			mediatorMap.Register<ISurrenderView,SurrenderMediator>();
			mediatorMap.Register<IAddLivesView,AddLivesMediator>();
			mediatorMap.Register<IClimberContinueView,ClimberContinueMediator>();
			// Social connection and purchase-progress views, then boost purchase and the won
			// banner.
			mediatorMap.Register<IConnectButtonView,ConnectButtonMediator>();
			mediatorMap.Register<IFacebookContainerView,FacebookContainerMediator>();
			mediatorMap.Register<IPurchaseInProgressView,PurchaseInProgressMediator>();
			mediatorMap.Register<IBoostPurchaseView,BoostPurchaseMediator>();
            mediatorMap.Register<IWonBannerView,WonBannerMediator>();
			// Settings view, then editor-side views for the HUD, level list, level selector and
			// level settings.
			mediatorMap.Register<ISettingsView,SettingsMediator>();
			mediatorMap.Register<IEditorHUDView,EditorHUDMediator>();
			mediatorMap.Register<ILevelListView,LevelListMediator>();
			mediatorMap.Register<ILevelSelectorView,LevelSelectorMediator>();
			mediatorMap.Register<ILevelSettingsView,LevelSettingsMediator>();
            // Popups for notices, check-in, continuous login bonus and returning players, then the
            // newbie activity view.
            mediatorMap.Register<IPopupNoticeView,PopupNoticeMediator>();
            mediatorMap.Register<IPopupCheckInView,PopupCheckInMediator>();
            mediatorMap.Register<IContinousLoginBonusView, ContinousLoginBonusMediator>();
            mediatorMap.Register<IPopupCallBackOldPlayerView, PopupCallBackOldPlayerMediator>();
            mediatorMap.Register<INewBieActivityView,NewBieActivityMediator>();
			// Corner treasure, background, head selection and the view named IMFSView, each with
			// its own mediator.
			mediatorMap.Register<ICornerTreasureView,CornerTreasureMediator>();
			mediatorMap.Register<IBackgroundView,BackgroundMediator>();
			mediatorMap.Register<ISelectHeadView,SelectHeadMediator>();
			mediatorMap.Register<IMFSView,MFSMediator>();
            // App shell, intro screens (old and new) and the world maps, normal and event.
            mediatorMap.Register<IAppView,AppMediator>();
            mediatorMap.Register<IIntroView,IntroMediator>();
            mediatorMap.Register<IIntroNewView,IntroNewMediator>();
            mediatorMap.Register<IWorldMapView,WorldMapMediator>();
            mediatorMap.Register<IEventWorldMapView,EventWorldMapMediator>();
            // Pre-round flow: start, map change, pre-start and its mini variant.
            mediatorMap.Register<IStartView,StartMediator>();
            mediatorMap.Register<IChangeMapView,ChangeMapMediator>();
            mediatorMap.Register<IPreStartView,PreStartMediator>();
			mediatorMap.Register<IMiniPreStartView,MiniPreStartMediator>();
			// In-round and end-of-round views: pause, defeat, victory and mini victory.
			mediatorMap.Register<IPauseView,PauseMediator>();
            mediatorMap.Register<IDefeatView,DefeatMediator>();
            mediatorMap.Register<IVictoryView,VictoryMediator>();
			mediatorMap.Register<IMiniVictoryView,MiniVictoryMediator>();
            // HUDs and the currency, energy and coin top-up views.
            mediatorMap.Register<IAppHUDView,AppHUDMediator>();
			mediatorMap.Register<IGameHUDView,GameHUDMediator>();
			mediatorMap.Register<IExtraMovesView,ExtraMovesMediator>();
			mediatorMap.Register<IAddCurrencyView,AddCurrencyMediator>();
			mediatorMap.Register<IBottomAppHUDView,BottomAppHUDMediator>();
			mediatorMap.Register<IAddEnergyView,AddEnergyMediator>();
			mediatorMap.Register<IAddCoinView,AddCoinMediator>();
			// Puzzle views: the puzzle itself, completion popup and new-puzzle popup.
			mediatorMap.Register<IPuzzleView,PuzzleMediator>();
			mediatorMap.Register<IPopupCompleteView,PopupCompleteMediator>();
			mediatorMap.Register<IGetNewPuzzleView,GetNewPuzzleMediator>();
			// Mypage views; the mediator class name MypageMediater is spelled as it stands in the
			// code.
			mediatorMap.Register<IMypageView,MypageMediater>();	
			mediatorMap.Register<IMypageRecipeView,MypageRecipeMediator>();
			mediatorMap.Register<IMypageRecipeAniView,MypageRecipeAniMediator>();
			// Avatar, gacha, dice, mission and mission-award views.
			mediatorMap.Register<IAvatarView,AvatarMediator>();	
			mediatorMap.Register<IAvatarDetailView,AvatarDetailMediator>();	
			mediatorMap.Register<IGachaView,GachaMediator>();
			mediatorMap.Register<IStartDiceView,StartDiceMediator>();
			mediatorMap.Register<IMissionView,MissionMediator>();
            mediatorMap.Register<IMissionAwardView,MissionAwardMediator>();
            // Ranking, mail, notice and share views.
            mediatorMap.Register<IRankView, RankMediator>();
			mediatorMap.Register<IMailView,MailMediator>();
            mediatorMap.Register<INoticeView,NoticeMediator>();
            mediatorMap.Register<IShareView,ShareMediator>();
            // Energy exchange and friend management views; GetEnergyViewMediator keeps "View" in
            // its class name.
            mediatorMap.Register<IGetEnergyView,GetEnergyViewMediator>();
            mediatorMap.Register<ISendEnergyRequestView,SendEnergyRequestMediator>();
            mediatorMap.Register<IConfirmDeleteFriendView,ConfirmDeleteFriendMediator>();
            mediatorMap.Register<IConfirmFriendAddView,ConfirmFriendAddMediator>();
            mediatorMap.Register<ISearchView,SearchMediator>();
            mediatorMap.Register<IMypageShareView, MypageShareMediator>();
			// Shared views: common view, mini level and result, avatar unlock, common tutorial UI
			// and net scout.
			mediatorMap.Register<ICommonView,CommonViewMediator>();
			mediatorMap.Register<IMiniLevelView,MiniLevelMediator>();
			mediatorMap.Register<IMiniResultView,MiniResultMediator>();
			mediatorMap.Register<IAvatarUnlockView,AvatarUnlockMediator>();
			mediatorMap.Register<ICommonTutorialUIView,CommonTutorialUIMediator>();
			mediatorMap.Register<INetScoutView,NetScoutMediator>();
            // Two animation interfaces are registered separately, each with its own mediator, so a
            // view implementing the UGUI one gets the UGUI mediator.
            mediatorMap.Register<IUIAnimation, UIAnimationMediator>();
            mediatorMap.Register<IUIAnimation_UGUI, UIAnimationMediator_UGUI>();
            // Story manager, identity conflict, score rank, level unlock, invite code and SNS
            // selection views.
            mediatorMap.Register<IStoryManagerView, StoryManagerMediator>();
            mediatorMap.Register<IIdentityConflictView, IdentityConflictMediator>();
            mediatorMap.Register<IScoreRankView, ScoreRankMediator>();
            mediatorMap.Register<ILevelUnlockView, LevelUnlockMediator>();
            mediatorMap.Register<IInviteCodeView, InviteCodeMediator>();
            mediatorMap.Register<ISNSSelectSpecificView, SNSSelectSpecificMediator>();
            // Event shop, theme jump, banner settings, diamond packages shop and official rank
            // views.
            mediatorMap.Register<IEventShopView,EventShopMediator>();
            mediatorMap.Register<IThemeJumpView,ThemeJumpMediator>();
			mediatorMap.Register<IBannerSettingView,BannerSettingMediator>();
			mediatorMap.Register<IDiamondPackagesShopView,DiamondPackagesShopMediator>();
            mediatorMap.Register<IOfficialRankView,OfficialRankMediator>();
			// Unite, event map selection, ad selection, activity reward, avatar heart sending and
			// app-link activity views.
			mediatorMap.Register<IUniteView,UniteMediator>();
			mediatorMap.Register<IEventMapSelectView,EventMapSelectMediator>();
			mediatorMap.Register<IAdSelectView,AdSelectMediator>();
			mediatorMap.Register<IActivityRewardView, ActivityRewardMediator>();
			mediatorMap.Register<ISendHeartAvatarView,SendHeartAvatarMediator > ();
            mediatorMap.Register<IAppLinkActivityView,AppLinkActivityMediator > ();
            // Serial-victory preview views.
            mediatorMap.Register<ISerialVicRePreView,SerialVicRePreMediator>();
            mediatorMap.Register<ISerialVicBoxPreView,SerialVicBoxPreMediator>();

		}
	}
}
