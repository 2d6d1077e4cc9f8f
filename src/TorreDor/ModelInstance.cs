/*
 * Holds a lazily created static instance whose injected properties give code outside injection
 * access to models, services and signals. GetLuckyBonus and BuyClimberContinue read user,
 * levelListService, pitayaService and localizationService through it. The instance is made with
 * new, so each property stays null until something injects into that same instance.
 */
using Pitaya.Services;
using strange.extensions.injector;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Wallet;
using TrackCurrencyTransaction = TorreDor.TrackCurrencyTransaction;

namespace TorreDor
{
    public class ModelInstance
    {
        /// <summary>
        /// Backing field for Instance; it is null until the first read.
        /// </summary>
        private static ModelInstance _instance;

        /// <summary>
        /// GetLuckyBonus reads blessOfGodCornerProgress from this user to keep per-level charge
        /// state.
        /// </summary>
        [Inject] public IUser user { get; set; }

        [Inject] public IThemeLevelList themeLevelList { get; set; }

        /// <summary>
        /// Its isInEventMap and currentLevelIndex are read by the climber continue and lucky bonus
        /// commands.
        /// </summary>
        [Inject] public ILevelList levelListService { get; set; }

        /// <summary>
        /// Its serverDate drives the bless-of-god corner cooldown in GetLuckyBonus.
        /// </summary>
        [Inject] public IPitayaService pitayaService { get; set; }

        [Inject] public CurrentLevelIndexChangedSignal currentLevelIndexChanged { get; set; }

        [Inject] public ManagedViewEventSignal managedViewEvent { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        /// <summary>
        /// Used to localize bonus item names and descriptions in GetDiceItem.
        /// </summary>
        [Inject] public ILocalizationService localizationService { get; set; }

        [Inject] public IAudioService audioService { get; set; }

        [Inject] public SaveUserSignal saveUser { get; set; }

        [Inject] public IActivityConfig acitivtyConfigService { get; set; }
        
        [Inject] public INewActivityConfigList newActivityConfigList { get; set; }

        [Inject] public IGachaItemDic gachaItemDic { get; set; }

        [Inject] public ICharacterInfoList characterInfoList { get; set; }

        [Inject] public IMissionConfigList missionConfigs { get; set; }

        [Inject] public IInfiniteItemList infiniteItemList { get; set; }

        [Inject] public ICornerAnimList cornerAnimationList { get; set; }

        [Inject] public IUnlockConfigList unlockConfigList { get; set; }

        [Inject] public UpdateMailSignal updateMail { get; set; }

        [Inject] public IUIState uIState { get; set; }

        [Inject] public IRewardDic rewardDic { get; set; }

        [Inject] public IContinousLoginBonusConfig continousLoginBonus { get; set; }

        [Inject] public IRewardHelper rewardHelper { get; set; }

        [Inject] public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

        [Inject] public ISettings settings { get; set; }

        [Inject] public UpdateEventShopCurrency updateEventCurrency { get; set; }

        [Inject] public IBoostPurchase boostPurchase { get; set; }

        [Inject] public BuyBoostsSignal buyBoost { get; set; }
        [Inject] public IBuyBoostsEnvironment buyBoostsEnvironment { get; set; }

        [Inject] public ILocalMailDic localMailDic { get; set; }
        
        [Inject] public ILongChallengeConfig longChallengeConfig { get; set; }

        [Inject]
        public IPricing pricing { get; set; }
        
        [Inject]
        public IEventTimeConfigList eventTimeConfigList { get; set; }
        
        [Inject]
        public ITotalCollectActivityConfigList totalCollectActivityConfigList { get; set; }
        
        [Inject]
        public IAdConfigDic adConfigDic { get; set; }

        public static ModelInstance Instance
        {
            get
            {
                // Created on first access; later reads return the same object.
                if (_instance == null)
                    _instance = new ModelInstance();
                return _instance;
            }
        }
    }
}
