/*
 * Registers the interface-to-class mappings that every later startup command, mediator and view
 * relies on, and must run before anything injects them, since an unregistered interface has
 * nothing to resolve. Most entries go through the private Bind helper, which makes each class a
 * singleton: one shared instance per binder, created on first request. Entries chained with
 * CrossContext are also visible to child contexts, while the few without it stay local to this
 * context. The two frame-update objects are constructed here and bound as ready-made instances, so
 * InitApp can later fetch those exact objects and wire them to the tick service.
 */
using UnityEngine;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class BindAppModels : Command
	{
		/// <summary>
		/// The order of singleton bindings does not matter, because no instance is created until
		/// something requests it; only the pre-built instances near the end are constructed while
		/// this runs.
		/// </summary>
		public override void Execute ()
		{
			//Mediator Mapping
			Bind<Alsanor.Strange.Mediators.IMediatorMapping, Alsanor.Strange.Mediators.MediatorMapping>();
			Bind<Alsanor.Strange.Mediators.IMediatorCache, Alsanor.Strange.Mediators.MediatorCache>();

			Bind<ITimeTicker, TimeTicker> ().CrossContext ();
			Bind<IGeneral, General> ().CrossContext ();
			Bind<ISettings, Settings> ().CrossContext ();
			Bind<ILevelList, LevelList> ().CrossContext ();
			Bind<IWorlds, Worlds> ().CrossContext ();
			Bind<IUIFlow, UIFlow> ().CrossContext ();
			Bind<IGameConfig, GameConfig> ().CrossContext ();
			Bind<IGame, Game> ().CrossContext ();
			Bind<IScoreAndObjectivesUpdatedArgs, ScoreAndObjectivesUpdatedArgs> ().CrossContext ();

			Bind<IUser, User> ().CrossContext ();
			Bind<IPricing, Pricing> ().CrossContext ();
			Bind<ITutorialList, TutorialList>().CrossContext();
			Bind<IRoundStats, RoundStats>().CrossContext();
			Bind<IColors, Colors>().CrossContext();
			// The purchase-environment bindings are not cross-context, so other contexts cannot
			// resolve these interfaces from this binder.
			Bind<IBuyCurrencyEnvironment, BuyCurrencyEnvironment>();
			Bind<IBuyLivesEnvironment, BuyLivesEnvironment>();
			Bind<IBuyEnergyEnvironment, BuyEnergyEnvironment>();
			Bind<IBuyCoinEnvironment, BuyCoinEnvironment>();
			Bind<IBuyBoostsEnvironment, BuyBoostsEnvironment>();
			Bind<IBoostsConfig, BoostsConfig>().CrossContext();
			Bind<IBoostPurchase, BoostPurchase>().CrossContext();

			Bind<IMFS, MFS> ().CrossContext ();
			Bind<ISocial, Social> ().CrossContext ();
			Bind<IEnergy, Energy> ().CrossContext ();
			Bind<ICoin, Coin> ().CrossContext ();
			Bind<ICommonConfirm, CommonConfirmContex> ().CrossContext ();
			Bind<ICommonArgs, CommonArgs> ().CrossContext ();
			Bind<IScoreRankArgs, ScoreRankArgs> ().CrossContext ();
			Bind<IUITransitionState, UITransitionState> ().CrossContext ();
			Bind<ILevelUnlockList, LevelUnlockList> ().CrossContext ();
			Bind<IUnlockConfigList, UnlockConfigList> ().CrossContext ();
			Bind<IActivityConfig, ActivityConfig> ().CrossContext ();
			Bind<IMissionConfigList, MissionConfigList> ().CrossContext ();
			Bind<ILoginActivityConfigList, LoginActivityConfigList> ().CrossContext ();
			Bind<ICallBackActivityConfig, CallBackActivityConfig> ().CrossContext ();
			Bind<IMainLineRewardConfigList, MainLineRewardConfigList> ().CrossContext ();
			Bind<ILoveRewardConfigList, LoveRewardConfigList> ().CrossContext ();
			Bind<IAppLinkConfigList, AppLinkConfigList> ().CrossContext ();
			Bind<IPuzzleMissionConfigList, PuzzleMissionConfigList> ().CrossContext ();

			Bind<ICharacterInfoList, CharacterInfoList> ().CrossContext ();
			Bind<IMiniCharDic, MiniCharDic> ().CrossContext ();
			Bind<IAvatarItemDic, AvatarItemDic> ().CrossContext ();
			Bind<ISkillDic, SkillDic> ().CrossContext ();
			Bind<IBuffDic, BuffDic> ().CrossContext ();

			Bind<IGachaItemDic, GachaItemDic> ().CrossContext ();
			Bind<IEventGachaItemDic, EventGachaItemDic> ().CrossContext ();

			Bind<IThemeLevelList, ThemeLevelList> ().CrossContext ();

			Bind<IEtc, Etc>().CrossContext();


			Bind<IAvatarAnimationList, AvatarAnimationList> ().CrossContext ();

			Bind<IPassiveSkillDataPerRound, PassiveSkillDataPerRound> ().CrossContext ();

			Bind<ICustomLevelDic, CustomLevelDic> ().CrossContext ();
			Bind<IDiceBuffDic, DiceBuffDic> ().CrossContext ();

			Bind<INoticeList, NoticeList> ().CrossContext ();

			Bind<IMP_bgDic, MP_bgDic> ().CrossContext ();
			Bind<IMP_AvatarWeightDic, MP_AvatarWeightDic> ().CrossContext ();
			Bind<IMP_ItemWeightDic, MP_ItemWeightDic> ().CrossContext ();
			Bind<IMP_Position_ForbiddenDic, MP_Position_ForbiddenDic> ().CrossContext ();
			Bind<IMP_RecipeWeightDic, MP_RecipeWeightDic> ().CrossContext ();


			Bind<IRewardDic, RewardDic> ().CrossContext ();

			Bind<ILocalMailDic, LocalMailDic> ().CrossContext ();

			Bind<IContinousLoginBonusConfig, ContinousLoginBonusConfig> ().CrossContext ();


			Bind<ILocalizationSource, LocalizationSource> ().CrossContext ();

			Bind<ICommandQueue, CommandQueue> ().CrossContext ();

			Bind<IUIState,UIState>().CrossContext ();

			Bind<ICornerAnimList,CornerAnimList>().CrossContext ();

			Bind<IEventShopItemList,EventShopItemList>().CrossContext ();

			Bind<ILuckyBagItemList,LuckyBagItemList>().CrossContext ();

            Bind<IRewardHelper,RewardHelper>().CrossContext ();

            Bind<IAdConfigDic, AdConfigDic>().CrossContext();

            Bind<ITreasureBoxList, TreasureBoxList> ().CrossContext ();
            Bind<ITreasureBoxConstants, TreasureBoxConstants> ().CrossContext ();
            // Frame update
            IAppFrameUpdate appFrameUpdate = new AppFrameUpdate ();
			// Bound to an existing object rather than a type, so injection always returns this
			// instance; without CrossContext it is visible only in this context, which is where
			// InitApp looks it up.
			injectionBinder.Bind<IAppFrameUpdate> ().To (appFrameUpdate).ToSingleton ();

            IGameFrameUpdate gameFrameUpdate = new GameFrameUpdate();
            // Same pattern as the app frame update, but shared across contexts so game-side code
            // receives the same object.
            injectionBinder.Bind<IGameFrameUpdate>().To(gameFrameUpdate).ToSingleton().CrossContext();

            // Like the app frame update binding above, this one is chained with ToSingleton
            // but not CrossContext.
            injectionBinder.Bind<ITutorial>().To(new Tutorial()).ToSingleton();

            Bind<ITreasureSpawnList, TreasureSpawnList> ().CrossContext ();
            Bind<IInfiniteItemList, InfiniteItemList> ().CrossContext ();
            Bind<IDiamondPackagesShopConfig, DiamondPackagesShopConfig> ().CrossContext ();
            Bind<IOfficialRankConfig, OfficialRankConfig>().CrossContext();
            Bind<ILongChallengeConfig, LongChallengeConfig>().CrossContext();
            Bind<IPayCheckActivityConfigList, PayCheckActivityConfigList>().CrossContext();
            Bind<INewActivityConfigList, NewActivityConfigList>().CrossContext();
            Bind<ISerialVictoryPiciConfigList, SerialVictoryPiciConfigList>().CrossContext();
            Bind<ISerialVictoryRewardConfigList, SerialVictoryRewardConfigList>().CrossContext();
            Bind<ISerialVictoryBoxConfigList, SerialVictoryBoxConfigList>().CrossContext();
            Bind<ITotalCollectActivityConfigList, TotalCollectActivityConfigList>().CrossContext();
            Bind<IEventTimeConfigList, EventTimeConfigList>().CrossContext();
            Bind<ISuperReviveConfigList, SuperReviveConfigList>().CrossContext();
            Bind<IOnLineActivityConfigList, OnLineActivityConfigList>().CrossContext();
            Bind<ILevelEditor, LevelEditor>().CrossContext();
        }

        /// <summary>
        /// Returns the binding so callers can chain CrossContext. Example: Bind&lt;IUser,
        /// User&gt;().CrossContext() yields one User instance for every context that injects IUser.
        /// </summary>
        strange.extensions.injector.api.IInjectionBinding Bind<TInterface,TClass>(){
            return injectionBinder.Bind<TInterface> ().To<TClass> ().ToSingleton();
        }
    }
}
