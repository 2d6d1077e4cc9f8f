/*
 * Applies newly received configuration by clearing the pending-update flag, recomputing the
 * player's stars against the level list and sending a tracking event with the config version.
 * Execute only wraps RefreshConfigs in a try/catch, so a failure in any step is logged and the
 * steps after it are skipped without the exception leaving the command. StrangeIoC sets the
 * injected properties before Execute runs, and RefreshConfigs reads configService, user,
 * levelList, trackingService and general from them. LoadBundleConfig turns a resource found under
 * CONFIG_PATH into a parsed JSON tree.
 */
using strange.extensions.command.impl;
using Alsanor.Foundation.Json;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

namespace TorreDor
{
    public class RefreshFromConfig : Command
    {
        /// <summary>
        /// Prefix that LoadBundleConfig puts in front of every relative name: "levels" becomes
        /// "Configuration/levels". The trailing slash is what separates the folder from the name.
        /// </summary>
        public static readonly string CONFIG_PATH = "Configuration/";

        /// <summary>
        /// Each [Inject] property is filled by the StrangeIoC injection binder when the command is
        /// created, so none of them may be read from a constructor.
        /// </summary>
        [Inject]
        public IConfigService configService { get; set; }
        [Inject]
        public ISettings settings { get; set; }
        [Inject]
        public IGeneral general { get; set; }
        [Inject]
        public ILevelList levelList { get; set; }
        [Inject]
        public IWorlds worlds { get; set; }
        [Inject]
        public IPricing pricing { get; set; }
        [Inject]
        public ITutorialList tutorials { get; set; }
        [Inject]
        public IUIFlow uiFlow { get; set; }
        [Inject]
        public IGameConfig gameConfig { get; set; }
        [Inject]
        public IUser user { get; set; }
        [Inject]
        public IBoostsConfig boostsConfig { get; set; }
        [Inject]
        public CheckLevelsForSanitySignal checkLevelsForSanity { get; set; }
        [Inject]
        public ITrackingService trackingService { get; set; }
        [Inject]
        public ILevelUnlockList levelUnlocks { get; set; }
        [Inject]
        public IUnlockConfigList unlockConfig { get; set; }
        [Inject]
        public IMissionConfigList missionConfig { get; set; }
        [Inject]
        public ILoginActivityConfigList loginActivityConfig { get; set; }
        [Inject]
        public IPuzzleMissionConfigList puzzleMissionConfigs { get; set; }
        [Inject]
        public ICharacterInfoList characterList { get; set; }
        [Inject]
        public IAvatarItemDic avatarItemDic { get; set; }
        [Inject]
        public IMiniCharDic miniCharDic { get; set; }
        [Inject]
        public ISkillDic skillDic { get; set; }
        [Inject]
        public IBuffDic buffDic { get; set; }
        [Inject]
        public IGachaItemDic gachaItemDic { get; set; }
        [Inject]
        public IThemeLevelList themeLevelList { get; set; }
        [Inject]
        public IAvatarAnimationList animationList { get; set; }
        [Inject]
        public ICustomLevelDic customLeveDic { get; set; }
        [Inject]
        public IDiceBuffDic diceBuffDic { get; set; }
        [Inject]
        public INoticeList noticeList { get; set; }
        [Inject]
        public IMP_bgDic mp_bgDic { get; set; }
        [Inject]
        public IMP_ItemWeightDic mp_itemWeightDic { get; set; }
        [Inject]
        public IMP_AvatarWeightDic mp_avatarWeightDic { get; set; }
        [Inject]
        public IMP_Position_ForbiddenDic mp_posForbiden { get; set; }
        [Inject]
        public IMP_RecipeWeightDic mp_recipeDic { get; set; }
        [Inject]
        public IRewardDic rewardDic { get; set; }
        [Inject]
        public IContinousLoginBonusConfig continousLoginBonus { get; set; }
        [Inject]
        public ILocalMailDic localMailDic { get; set; }
        [Inject]
        public ILocalizationService localizationService { get; set; }
        [Inject]
        public ILocalizationSource localizationSource { get; set; }
        [Inject]
        public IActivityConfig activityConfig { get; set; }
        [Inject]
        public Pitaya.Services.IPitayaService pitayaService { get; set; }
        [Inject]
        public IEventShopItemList eventShopItemList { get; set; }
        [Inject]
        public ILuckyBagItemList luckyBagItemList { get; set; }
        [Inject]
        public ICornerAnimList cornerAnimationList { get; set; }
        [Inject]
        public IAdConfigDic adConfigDic { get; set; }
        [Inject]
        public ITreasureBoxList treasureBoxList { get; set; }
        [Inject]
        public ITreasureBoxConstants treasureBoxConstants { get; set; }
        [Inject]
        public ITreasureSpawnList treasureSpawnList { get; set; }
        [Inject]
        public IInfiniteItemList infiniteItemList { get; set; }
        [Inject]
        public IDiamondPackagesShopConfig diamondPackagesShopConfig { get; set; }
        [Inject]
        public ICallBackActivityConfig callBackActivityConfig { get; set; }
        [Inject]
        public IMainLineRewardConfigList mainLineRewardConfigList { get; set; }
        [Inject]
        public IOfficialRankConfig officialrank { get; set; }
        [Inject]
        public ILongChallengeConfig longChallengeConfig { get; set; }

        /// <summary>
        /// Called by StrangeIoC when the bound signal fires. Every exception from the refresh is
        /// caught and logged here instead of being rethrown, so callers never see a failure.
        /// </summary>
        public override void Execute()
        {
            try
            {
                RefreshConfigs();
            }
            catch(Exception e)
            {
                Debug.LogError("RefreshFormconfig Exception e="+e);
            }
        }

        void RefreshConfigs()
        {
            // The flag is cleared before anything else, so even if EnsureStars or the tracking
            // call throws, the service no longer reports a pending update.
            configService.updatePending = false;
            // Stars are recomputed from the current level list, which is why the configuration has
            // to be in place before this command runs.
            user.EnsureStars(levelList);

            // The config version is sent under the key "st1". A new dictionary is built on every
            // call, so no event data carries over between refreshes.
            trackingService.TrackEvent("new_config_applied", new Dictionary<string, object>
            {
                { "st1", general.configVersion }
            });

            // This line is reached only if the three steps above completed, because any exception
            // jumps straight to the catch in Execute.
            Log.Info("APP : READ NEW CONFIG DATA FROM SERVICES");
        }

        /// <summary>
        /// The resource is converted to text with ToString and then deserialized. The path is
        /// relative to CONFIG_PATH, so a caller passes "levels", not "Configuration/levels".
        /// </summary>
        Alsanor.Foundation.Json.JSONNode LoadBundleConfig(string path)
        {
            return Alsanor.Foundation.Json.JSON.Deserialize(calmefen.ResourcesEx.LoadResourcesOrLocal(CONFIG_PATH + path).ToString());
        }
    }
}
