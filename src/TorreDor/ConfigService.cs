/*
 * Loads the game's JSON configuration tables by id and hands each parsed table to the injected
 * config object that owns it. LoadLanguage reads the three language tables first. LoadBundleConfig
 * then reads the whole id list, and it re-applies the language tables only once the player's
 * highest level reaches the hot-update level from settings. Each asset passes through
 * onLoadJsonCallBack, which parses it, dispatches it through UpdateConfigJson and advances the
 * shared load counter. That counter, divided by the number of ids, drives the progress callback,
 * getCurrentProgress and isCompleted, so a missing or unparsable table keeps the service from
 * reporting completion.
 */
using calmefen;
using calmefen.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Alsanor.Foundation.Json;
using Random = UnityEngine.Random;
using Pitaya.Services;
namespace TorreDor
{
    public class ConfigService : MonoBehaviour, IConfigService, IAsyncService
    {
        public static readonly string CONFIG_PATH = "Configuration/";

        /// <summary>
        /// Every [Inject] property below is filled by the injection container. UpdateConfigJson
        /// forwards each parsed table to one of them, and a few cases also pass one into another,
        /// such as handing localizationService to the avatar, skill and notice tables.
        /// </summary>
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
        public IEventGachaItemDic eventGachaItemDic { get; set; }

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
        public IPitayaService pitayaService { get; set; }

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
        public ILoveRewardConfigList loveRewardConfigList { get; set; }

        [Inject]
        public IAppLinkConfigList appLinkConfiList { get; set; }

        [Inject]
        public IOfficialRankConfig officialrank { get; set; }

        [Inject]
        public ILongChallengeConfig longChallengeConfig { get; set; }

        [Inject]
        public IPayCheckActivityConfigList payCheckActivityConfig { get; set; }

        [Inject]
        public INewActivityConfigList newActivityConfigList { get; set; }

        [Inject]
        public ISerialVictoryPiciConfigList serialVectoryPiciConfigList { get; set; }

        [Inject]
        public ISerialVictoryRewardConfigList serialVectoryRewardConfigList { get; set; }

        [Inject]
        public ISerialVictoryBoxConfigList serialVectoryBoxConfigList { get; set; }

        [Inject]
        public ITotalCollectActivityConfigList totalCollectActivityConfigList { get; set; }

        [Inject]
        public IEventTimeConfigList eventTimeConfigList { get; set; }

        [Inject]
        public ISuperReviveConfigList superReviveConfigList { get; set; }

        [Inject]
        public IOnLineActivityConfigList onLineActivityConfigList { get; set; }

        /// <summary>
        /// Optional listener, called after each table that parses, with the loaded fraction between
        /// 0 and 1. It is not called for an asset that fails to parse.
        /// </summary>
        public Action<float> CallBackLoadProgress;
        /// <summary>
        /// Number of tables counted as loaded. Only onLoadJsonCallBack raises it, after a
        /// successful parse and update, and LoadBundleConfig resets it before reloading.
        /// </summary>
        private int _iCurrentLoadCount = 0;
        private bool _isCompleted = false;
        /// <summary>
        /// Ids of the config assets, each read from Configuration/&lt;id in lower case&gt;. The
        /// first three entries are the language tables and are recognised by index, so they must
        /// stay first. normal_level_1 must precede the other level ids, and all level ids must
        /// precede speciallevels_custom. The list holds 76 ids, and its size is the denominator of
        /// every progress value.
        /// </summary>
        private IList<string> CONFIG_IDS = new List<string> { 
            "en", "jp", "zh_hant", 
            "general", "settings", "game",
            "normal_level_1", "normal_level_2", "normal_level_3", "normal_level_4", "normal_level_5", "normal_level_6", "normal_level_7", "normal_level_8",
            "mini_level_1", "mini_level_2", "event_level_online", "event_level_online_backup",
            "worlds", "ui", "corner_anim",
            "level_lock", "unlock_config", "missions_config", "puzzle_mission", "login_activity_config", "OldReBack", "mainlinereward_config",
            "characterinfo", "avatar_item", "minicharinfo", "skillconfig", "buff_config", "animation",
            "gachaconfig", "eventgachaconfig", "themeconfig", "levels_custom", "eventlevels_custom",
            "speciallevels_custom", "lucky_bonus", "super_bonus", "adconfig", "mp_bg", "mp_item", 
            "mp_avatar", "mp_forbid", "mp_recipe", "reward_config", "continous_login_bonus_config", "local_mail",
            "event_shop", "luckybag", "pricing", "tutorials", "boosts",
            "treasure", "treasure_box", "treasurespawn", "activity_config", "infinite_config", "diamondbag_config", 
            "rankinglist", "longchallenge", "editor", "paycheck_activity_config", "activity_reward", "love_config",
            "jumping_config", "serialvec_pici", "serialvecreward_config", "serialvecbox_config", "limitcollect", "event_time", "resurrection_config",
            "keeponline_config"
        };

        /// <summary>
        /// Loads only the three language tables from Resources, ahead of LoadBundleConfig. With all
        /// three parsed, the counter stands at 3 of 76.
        /// </summary>
        public void LoadLanguage()
        {
            try
            {
                // A failure to start the data layer is only logged, so the language tables are
                // still read.
                EvleRix.Data.PitayaData.StartUp("PreLoadJson");
            }
            catch (Exception e)
            {
                Log.Warning(string.Format("Failed to Init PitayaData : {0}", e.Message));
            }

            foreach (var configId in CONFIG_IDS)
            {
                // Matches by position in CONFIG_IDS. The loop walks the whole list but acts on the
                // first three ids only.
                if (configId == CONFIG_IDS[0] || configId == CONFIG_IDS[1] || configId == CONFIG_IDS[2])
                {
                    string pathPrefixResource = "Configuration";
                    string id = configId;
                    // The path is lower-cased, so 'en' is looked up as 'configuration/en'.
                    UnityEngine.Object obj = ResourcesEx.LoadResourcesFirst(FileHelper.ContactPath(pathPrefixResource, id).ToLower());
                    try
                    {
                        // A table that throws is logged and skipped so the other languages still
                        // load. It is not added to the count.
                        onLoadJsonCallBack(id, obj);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"CONFIG read config from 'Resources' error: id={id}msg={e}");
                    }
                }

            }
        }

        /// <summary>
        /// Reloads every table in CONFIG_IDS inside a WaitFor callback. The counter is set to the
        /// list size first, so the wait condition already holds. isSuccess is false when the
        /// callback reads it, so the loading body runs.
        /// </summary>
        public void LoadBundleConfig()
        {
            string pathPrefixResource = "Configuration";
            bool isSuccess = true;
            _iCurrentLoadCount = 0;
            _iCurrentLoadCount = CONFIG_IDS.Count;
   
            isSuccess = false;
            WaitFor.Run(() => { return _iCurrentLoadCount >= CONFIG_IDS.Count; }, delegate
            {
                if (!isSuccess)
                {
                    // With 76 ids, starting at 3 means the 73 non-language tables take the counter
                    // to 76, which is progress 1. Starting at 0 requires all 76 tables, including
                    // the re-read languages.
                    _iCurrentLoadCount = user.maxLevelIndex >= settings.hotUpdateLevel ? 0 : 3;//语言表已经读取了，需要重读时从0开始计数。
                    foreach (var configId in CONFIG_IDS)
                    {
                        var id = configId;

                        UnityEngine.Object obj = ResourcesEx.LoadResourcesOrLocal(FileHelper.ContactPath(pathPrefixResource, id).ToLower());
                        // An asset that cannot be found is skipped without a log or a count, so
                        // progress stays below 1 and isCompleted stays false.
                        if (!ExtensionUtility.IsNull(obj))
                        {
                            try
                            {
                                // Language tables are applied again only once user.maxLevelIndex
                                // reaches settings.hotUpdateLevel. Because they precede 'settings'
                                // in the list, this test uses the settings loaded earlier, not the
                                // copy read in this pass.
                                if ((id != CONFIG_IDS[0] && id != CONFIG_IDS[1] && id != CONFIG_IDS[2]) || user.maxLevelIndex >= settings.hotUpdateLevel)
                                {
                                    onLoadJsonCallBack(id, obj);
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError($"CONFIG read config from 'Resources' error: id={id}msg={e}");
                            }
                        }
                    }

                    try
                    {
                        // Signals the data layer once every id has been tried, whether or not each
                        // one loaded.
                        EvleRix.Data.PitayaData.StartUp("LoadJsonComplete");
                    }
                    catch (Exception e)
                    {
                        Log.Warning(string.Format("Failed to Init PitayaData : {0}", e.Message));
                    }
                    // Frees the asset objects that were loaded only to be parsed, then forces a
                    // garbage collection.
                    Resources.UnloadUnusedAssets();
                    GC.Collect();
                }
            });
        }

        /// <summary>
        /// Parses one asset as JSON text, applies it through UpdateConfigJson, then advances the
        /// shared counter and reports progress.
        /// </summary>
        private void onLoadJsonCallBack(string configId, UnityEngine.Object readObj)
        {
            JSONNode jsonNode = Alsanor.Foundation.Json.JSON.Deserialize(readObj.AssetToString());
            if (jsonNode != null)
            {
                // The update runs before the increment. If it throws, the table is not counted and
                // the exception reaches the caller's catch.
                UpdateConfigJson(configId, jsonNode);
                Log.Info($"CONFIG : READ CONFIG <{configId}>");
                _iCurrentLoadCount++;
            }
            else
            {
                Debug.Log("CONFIG load json error: jsonNode is null configId=" + configId);
                // An unparsable asset is neither counted nor reported to the progress callback.
                return;
            }

            // Only a log line; callers read completion through isCompleted.
            if (_iCurrentLoadCount >= CONFIG_IDS.Count)
            {
                Log.Info("CONFIG load completed by ansyc, total count=" + CONFIG_IDS.Count);
            }
            if (CallBackLoadProgress != null)
            {
                // For example, 13 counted tables out of 76 reports about 0.171.
                CallBackLoadProgress((float)_iCurrentLoadCount / CONFIG_IDS.Count);
            }
        }
#region Json文件映射类

        /// <summary>
        /// Routes a parsed table to its config object by id. An id with no case, such as 'editor',
        /// falls to the default arm and changes nothing, yet onLoadJsonCallBack still counts it.
        /// </summary>
        public void UpdateConfigJson(string configId, JSONNode jsonNode)
        {
            switch (configId)
            {
                case "en":
                case "jp":
                case "zh_hant":
                    // Stores the table under its own language id, then re-applies whichever
                    // language the font container currently selects. So loading 'jp' while English
                    // is selected refreshes the service with the English source.
                    localizationSource.Update(configId, jsonNode);
                    localizationService.SetDataFromConfig(localizationSource.GetSourceByLang(LocalFontContainer.Instance.language));
                    break;
                case "general":
                    general.Update(jsonNode);
                    break;
                case "settings":
                    settings.Update(jsonNode);
                    break;
                case "game":
                    gameConfig.Update(jsonNode);
                    break;

                //level
                case "normal_level_1":
                    // normal_level_1 goes through Update while the other level files go through
                    // UpdateLevelUnit, so it must keep its place before them in CONFIG_IDS.
                    levelList.Update(jsonNode);
                    break;
                case "normal_level_2":
                case "normal_level_3":
                case "normal_level_4":
                case "normal_level_5":
                case "normal_level_6":
                case "normal_level_7":
                case "normal_level_8":
                case "mini_level_1":
                case "mini_level_2":
                case "event_level_online":
                case "event_level_online_backup":
                    levelList.UpdateLevelUnit(jsonNode);
                    break;

                //world & ui
                case "worlds":
                    worlds.Update(jsonNode);
                    break;
                case "ui":
                    // The passed node is not used; the table is read again from Configuration/ui
                    // through the private overload below.
                    uiFlow.Update(LoadBundleConfig("ui"));
                    break;
                    //corner_anim
                    case "corner_anim":
                    cornerAnimationList.Update(jsonNode);
                    break;

                //unlocks
                case "level_lock":
                    levelUnlocks.Update(jsonNode);
                    break;
                case "unlock_config":
                    unlockConfig.Update(jsonNode);
                    break;

                //missions
                case "missions_config":
                    missionConfig.Update(jsonNode);
                    break;

                //Puzzle mission
                case "puzzle_mission":
                    puzzleMissionConfigs.Update(jsonNode);
                    break;

                //login_activity
                case "login_activity_config":
                    loginActivityConfig.Update(jsonNode);
                    break;
                case "OldReBack":
                    callBackActivityConfig.Update(jsonNode);
                    break;
                case "mainlinereward_config":
                    mainLineRewardConfigList.Update(jsonNode);
                    break;
                case "activity_config":
                    // Server activity data from pitayaService is applied before the map data from
                    // this table.
                    activityConfig.Update(pitayaService.activityArray);
                    activityConfig.UpdateMapData(jsonNode);
                    break;
                case "rankinglist":
                    officialrank.Update(jsonNode);
                    break;
                //Avatars
                case "characterinfo":
                    // The localization service is assigned before Update, so the table already
                    // holds it when Update runs.
                    characterList.localizationService = localizationService;
                    characterList.Update(jsonNode);
                    break;

                case "avatar_item":
                    avatarItemDic.localizationService = localizationService;
                    avatarItemDic.Update(jsonNode);
                    break;

                case "minicharinfo":
                    miniCharDic.localizationService = localizationService;
                    miniCharDic.Update(jsonNode);
                    break;

                case "skillconfig":
                    skillDic.localizationService = localizationService;
                    skillDic.Update(jsonNode);
                    break;

                case "buff_config":
                    buffDic.localizationService = localizationService;
                    buffDic.Update(jsonNode);
                    break;

                case "animation":
                    animationList.Update(jsonNode);
                    break;

                case "gachaconfig":
                    gachaItemDic.Update(jsonNode);
                    break;

                case "eventgachaconfig":
                    eventGachaItemDic.Update(jsonNode);
                    break;

                case "themeconfig":
                    {
                        themeLevelList.Update(jsonNode);
                    }
                    break;
                case "levels_custom":
                    customLeveDic.Update(jsonNode);
                    break;
                case "eventlevels_custom":
                    // eventlevels_custom and speciallevels_custom both go through UpdateTest into
                    // the same dictionary.
                    customLeveDic.UpdateTest(jsonNode);
                    break;
                case "speciallevels_custom":
                    customLeveDic.UpdateTest(jsonNode);
                    // Passes in the level list, which the normal and mini level ids earlier in
                    // CONFIG_IDS have already filled.
                    customLeveDic.UpdateLevelListScore(levelList);
                    break;
                case "lucky_bonus":
                    // lucky_bonus and super_bonus both go into diceBuffDic, through different
                    // methods.
                    diceBuffDic.Update(jsonNode);
                    break;
                case "super_bonus":
                    diceBuffDic.UpdateBonus(jsonNode);
                    break;
                case "adconfig":
                    noticeList.localizationService = localizationService;
                    // The notice list is refreshed from the server's notice data and date only
                    // when the server sent a notice config. The ad table from this file is applied
                    // either way.
                    if (pitayaService.jsonNoticeConfig != null)
                        noticeList.UpdateByServerDate(pitayaService.jsonNoticeConfig, pitayaService.nowDate);
                    adConfigDic.Update(jsonNode);
                    break;
                case "mp_bg":
                    mp_bgDic.Update(jsonNode);
                    break;

                case "mp_item":
                    mp_itemWeightDic.Update(jsonNode);
                    break;

                case "mp_avatar":
                    mp_avatarWeightDic.Update(jsonNode);
                    break;

                case "mp_forbid":
                    mp_posForbiden.Update(jsonNode);
                    break;

                case "mp_recipe":
                    mp_recipeDic.Update(jsonNode);
                    break;
                case "reward_config":
                    rewardDic.Update(jsonNode);
                    break;
                case "continous_login_bonus_config":
                    continousLoginBonus.Update(jsonNode);
                    break;
                case "local_mail":
                    localMailDic.Update(jsonNode);
                    break;
                case "event_shop":
                    eventShopItemList.Update(jsonNode);
                    break;
                case "luckybag":
                    luckyBagItemList.Update(jsonNode);
                    break;
                //pricing
                case "pricing":
                    pricing.Update(jsonNode);
                    break;

                //tutorials
                case "tutorials":
                    tutorials.Update(jsonNode);
                    break;

                case "boosts":
                    boostsConfig.Update(jsonNode);
                    break;
                case "treasure":
                    treasureBoxList.Update(jsonNode);
                    break;
                case "treasure_box":
                    treasureBoxConstants.Update(jsonNode);
                    break;
                case "treasurespawn":
                    treasureSpawnList.Update(jsonNode);
                    break;
                case "infinite_config":
                    infiniteItemList.Update(jsonNode);
                    break;
                case "diamondbag_config":
                    diamondPackagesShopConfig.Update(jsonNode);
                    break;
                case "longchallenge":
                    longChallengeConfig.Update(jsonNode);
                    break;
                case "paycheck_activity_config":
                    payCheckActivityConfig.Update(jsonNode);
                    break;
                case "activity_reward":
                    newActivityConfigList.Update(jsonNode);
                    break;
                case "love_config":
                    loveRewardConfigList.Update(jsonNode);
                    break;
                case "jumping_config":
                    appLinkConfiList.Update(jsonNode);
                    break;
                case "serialvec_pici":
                    serialVectoryPiciConfigList.Update(jsonNode);
                    break;
                case "serialvecreward_config":
                    serialVectoryRewardConfigList.Update(jsonNode);
                    break;
                case "serialvecbox_config":
                    serialVectoryBoxConfigList.Update(jsonNode);
                    break;
                case "limitcollect":
                    totalCollectActivityConfigList.Update(jsonNode);
                    break;
                case "event_time":
                    eventTimeConfigList.Update(jsonNode);
                    break;
                case "resurrection_config":
                    superReviveConfigList.Update(jsonNode);
                    break;
                case "keeponline_config":
                    onLineActivityConfigList.Update(jsonNode);
                    break;
                default:
                    break;
            }
        }
#endregion

        /// <summary>
        /// Reads the asset at CONFIG_PATH plus the given name without lower-casing it. It parses
        /// the object's ToString() text, unlike onLoadJsonCallBack, which parses AssetToString()
        /// text.
        /// </summary>
        private JSONNode LoadBundleConfig(string path)
        {
            return Alsanor.Foundation.Json.JSON.Deserialize(ResourcesEx.LoadResourcesOrLocal(CONFIG_PATH + path).ToString());
        }

        public bool isCompleted()
        {
            // True once the counter reaches the id count. A table that is missing, unparsable or
            // throws during its update keeps it false.
            return getCurrentProgress()>=1;
        }

        public float getCurrentProgress()
        {
            // Counter divided by id count; for example, 3/76, about 0.039, after the language
            // tables alone.
            return (float)_iCurrentLoadCount / CONFIG_IDS.Count;
        }

		/// <summary>
		/// Always reports no pending update, and assigned values are discarded.
		/// </summary>
		public bool updatePending
		{
			get { return false; }
			set { }
		}
		/// <summary>
		/// Always false.
		/// </summary>
		public bool enforceUpdate
		{
			get { return false; }
		}

		/// <summary>
		/// Reports Idle whatever the load state, and assigned values are discarded.
		/// </summary>
		public ServiceState state
		{
			get { return ServiceState.Idle; }
			set { }
		}

		/// <summary>
		/// Does nothing; loading runs through LoadLanguage and LoadBundleConfig.
		/// </summary>
		public void FetchConfigs()
		{
		}
	}
}
