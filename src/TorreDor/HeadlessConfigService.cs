/*
 * A config service that loads all game configuration from local JSON files. Loading happens
 * synchronously once injection completes, so the service always reports itself finished. Each file
 * is parsed and stored in configs under its name, and updatePending is set on every load.
 * FetchConfigs, LoadBundleConfig and LoadLanguage do nothing, because Init has already done the
 * loading.
 */
using System.Collections.Generic;
using System.IO;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class HeadlessConfigService : IConfigService
    {
        public void LoadBundleConfig()
        {
        }

        public void LoadLanguage()
        {
        }

        public bool enforceUpdate
        {
            get; private set;
        }

        public bool updatePending { get; set; }

        public bool enforcingUpdate { get; private set; }

        public ServiceState state { get; set; }

        public IDictionary<string, JSONNode> configs { get; private set; }

        /// <summary>
        /// Runs after injection. Any missing file throws here, so the service fails to construct
        /// rather than running with partial configs.
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            // The dictionary is created before the first LoadConfig call, since LoadConfig indexes
            // into it.
            this.state = ServiceState.Idle;
            this.configs = new Dictionary<string, JSONNode>();
            LoadConfig("settings");
            LoadConfig("general");
            LoadConfig("normal_level_1");
            LoadConfig("normal_level_2");
            LoadConfig("normal_level_3");
            LoadConfig("normal_level_4");
            LoadConfig("normal_level_5");
            LoadConfig("normal_level_6");
            LoadConfig("normal_level_7");
            LoadConfig("normal_level_8");
            LoadConfig("mini_level_1");
            LoadConfig("mini_level_2");
            LoadConfig("event_level_1");
            LoadConfig("event_level_2");
            LoadConfig("event_level_3");
            LoadConfig("event_level_4");
            LoadConfig("event_level_5");
            LoadConfig("event_level_6");
            LoadConfig("event_level_7");
            LoadConfig("event_level_8");
            LoadConfig("worlds");
            LoadConfig("ui");
            LoadConfig("editor");
            LoadConfig("pricing");
            LoadConfig("tutorials");
            LoadConfig("boosts");
            LoadConfig("game");
            LoadConfig("level_lock");
            LoadConfig("unlock_config");
            LoadConfig("missions_config");
            LoadConfig("login_activity_config");
            LoadConfig("characterinfo");
            LoadConfig("buff_config");
            LoadConfig("minicharinfo");
            LoadConfig("skillconfig");
            LoadConfig("avatar_item");
            LoadConfig("gachaconfig");
            LoadConfig("themeconfig");

            LoadConfig("levels_custom");
            LoadConfig("lucky_bonus");
            LoadConfig("super_bonus");

            LoadConfig("mp_recipe");
            LoadConfig("mp_bg");
            LoadConfig("mp_item");
            LoadConfig("mp_forbid");
            LoadConfig("mp_avatar");

            LoadConfig("reward_config");
            LoadConfig("local_mail");
            LoadConfig("continous_login_bonus_config");
            
            // Language tables are loaded like any other config and stored under their file names
            // as keys.
            LoadConfig("en");
            LoadConfig("jp");
            LoadConfig("zh_hant");
        }

        public void FetchConfigs()
        {
        }

        /// <summary>
        /// Always true, because every config was already read in Init.
        /// </summary>
        public bool isCompleted()
        {
            return true;
        }

        /// <summary>
        /// Matches isCompleted: progress reads as complete from the start.
        /// </summary>
        public float getCurrentProgress()
        {
            return 1f;
        }

        /// <summary>
        /// Reads the named file from a path relative to the process working directory, parses it,
        /// and stores the result. For example, LoadConfig("ui") reads ../../configs/ui.json into
        /// configs["ui"], while LoadConfig("ui", "menu") stores the same file under "menu". Loading
        /// the same key twice replaces the earlier entry.
        /// </summary>
        public void LoadConfig(string name, string key = null)
        {
            string path = "../../configs/" + name + ".json";
            // File.OpenRead throws if the file is missing, so this "{}" default is never what gets
            // parsed.
            string config = "{}";

            using (var cfgStream = File.OpenRead(path))
            using (var cfgReader = new StreamReader(cfgStream))
            {
                config = cfgReader.ReadToEnd();
            }

            key = key ?? name;
            configs[key] = JSON.Deserialize(config);
            // Set after every load. Nothing in this class clears it, so it stays true once any
            // config has loaded.
            updatePending = true;

            Log.Info("LOADED CONFIG <" + name + "> AS <" + key + ">");
        }
    }
}
