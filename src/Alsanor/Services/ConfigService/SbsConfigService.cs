/*
 * Keeps the game's settings as a JSON tree read from the fetched cache or the bundled files, with
 * the patches of eligible A/B tests written into it. Init builds the loader and the A/B tester.
 * LoadInitialConfigs then picks a source, and SetupConfigs filters the tests through the custom
 * validators, has the tester pick patches and rewrites the settings. Fetch and FetchAsync repeat
 * that setup after a successful download. The ReloadConfigs overloads reread the settings and
 * apply patches built from the stored test list, a group string or a given patch object.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.CoreServices.Unity3D.Alsanor.Services.ConfigService.ABTesting;
using Alsanor.Services.ConfigService.ABTesting;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Extensions;

namespace Alsanor.Services.ConfigService
{
    public class SbsConfigService
    {
        public delegate bool ConfigValidator(JSONNode node);

        public const string HASHING_KEY = "YOUR_HASHING_KEY";
        public const string CONFIG_KEY_GAME = "config";
        public const string CONFIG_KEY_ABTESTS = "ab_tests";

        /// <summary>
        /// Read on every load. The constructors that take a key call Init at once, so startup
        /// honours this only when the four-argument constructor is used, this is set, and Init is
        /// called afterwards.
        /// </summary>
        public bool BundledOnly { get; set; }

        public SbsConfigLoader _configLoader;
        protected ABTesting.SbsABTesting _abTesting;
        protected string _configVersion;
        readonly bool _useVersionedConfig;
        readonly SbsNetworking _networking;
        readonly string _sbsId;
        /// <summary>
        /// Handed to every eligibility filter; the one-argument Init supplies an empty map.
        /// </summary>
        Dictionary<string, ABTestRequirementValidator> _customValidators;

        public ISbsABTesting abTesting { get { return _abTesting; } }

        /// <summary>
        /// Holds the settings with patches already written in. It stays null until Init has loaded
        /// configs, which GetConfig asserts against, and it is replaced whole on each setup or
        /// reload.
        /// </summary>
        protected JSONNode _gameConfig;
        /// <summary>
        /// Test list from the last load that had one. A load without ab_tests leaves the previous
        /// list in place, and the ReloadConfigs overloads filter this list rather than rereading
        /// it.
        /// </summary>
        protected List<SbsAbTestConfig> _abTestsConfig;

        /// <summary>
        /// Only stores its arguments, so with this constructor nothing is loaded and GetConfig
        /// cannot be used until Init is called.
        /// </summary>
        public SbsConfigService(SbsNetworking networking,
                                string sbsId,
                                string configVersion,
                                bool useVersionedConfig)
        {
            _configVersion = configVersion;
            _useVersionedConfig = useVersionedConfig;
            _networking = networking;
            _sbsId = sbsId;
            Assert.That(sbsId != null, "[SbsConfigService] Configure - sbsId not provided");
        }

        /// <summary>
        /// Creates a new instance of the SbsConfigService
        /// </summary>
        /// <param name="networking">
        /// SbsNetworking instance. You can use the one owned by
        /// the SbsEngine.
        /// </param>
        /// <param name="sbsId">Your app's SBS id.</param>
        /// <param name="publicKey">Public key for signature validation</param>
        public SbsConfigService(SbsNetworking networking,
                                string sbsId,
                                string configVersion,
                                bool useVersionedConfig,
                                string publicKey)
            : this(networking, sbsId, configVersion, useVersionedConfig) { Init(publicKey); }

        /// <summary>
        /// Creates a new instance of the SbsConfigService
        /// </summary>
        /// If customValidator is null, some ABTesting::Requirements will not be verified and its ABTests will be ignored
        /// <param name="networking"> SbsNetworking instance. You can use the one owned by the SbsEngine. </param>
        /// <param name="sbsId">Your app's SBS id.</param>
        /// <param name="publicKey">Public key for signature validation</param>
        /// <param name="customValidators">
        /// Map of customValidators for ABTesting::Requirements.
        /// If null, some ABTesting::Requirements will not be verified and its ABTests will be ignored.
        /// </param>
        public SbsConfigService(SbsNetworking networking,
                                string sbsId,
                                string configVersion,
                                bool useVersionedConfig,
                                string publicKey,
                                Dictionary<string, ABTestRequirementValidator> customValidators) 
            : this(networking, sbsId, configVersion, useVersionedConfig) { Init(publicKey, customValidators); }

        /// <summary>
        /// Same as the two-argument Init with an empty validator map.
        /// </summary>
        public ISbsABTesting Init(string publicKey) { return Init(publicKey, new Dictionary<string, ABTestRequirementValidator>()); }

        /// <summary>
        /// Calling this again replaces the loader and the tester and loads from scratch; the
        /// returned tester is the same object that abTesting exposes.
        /// </summary>
        public ISbsABTesting Init(string publicKey, Dictionary<string, ABTestRequirementValidator> customValidators)
        {
            Assert.That(publicKey != null, "[SbsConfigService] Configure - publicKey cannot be null!");

            _customValidators = customValidators;
            _configLoader = new SbsConfigLoader(_networking,
                                                _sbsId,
                                                publicKey,
                                                _configVersion,
                                                _useVersionedConfig);

            _abTesting = new ABTesting.SbsABTesting(Alsanor.DeviceInfo.DeviceId.uniqueIdentifier);

            // Load config files from disk, if this fails, fallback to bundled configs
            LoadInitialConfigs();

            return _abTesting;
        }

        /// <summary>
        /// Example: with BundledOnly false, a cached download that fails its signature check is
        /// cleared and the bundled files are used instead. With BundledOnly true, any failure, a
        /// bad signature included, is rethrown.
        /// </summary>
        void LoadInitialConfigs()
        {
            SbsConfigServiceResponse loadedConfigs = null;

            try
            {
                loadedConfigs = LoadConfig();
            }
            catch (Exception ex)
            {
                if (!BundledOnly && ex is SbsInvalidSignatureException)
                {
                    _configLoader.ClearDiskCache();
                    loadedConfigs = null;
                }
                else
                {
                    throw ex;
                }
            }

            // Also covers a loader that returned null without throwing. In bundled-only mode
            // LoadConfig has already read the bundled files, so nothing is left to fall back to.
            if (loadedConfigs == null && !BundledOnly)
            {
                loadedConfigs = _configLoader.GetBundledConfigs();
            }

            Assert.That(loadedConfigs != null, "[SbsConfigService] Failed to load initial configs");

            SetupConfigs(loadedConfigs);
        }

        /// <summary>
        /// Overridable step that every initial load and every successful non-bundled fetch passes
        /// through.
        /// </summary>
        protected virtual void SetupConfigs(SbsConfigServiceResponse configs)
        {
            Assert.That(configs.config != null, "[SbsConfigService] Failed to get game config from ConfigLoader");

            // Without an ab_tests section no patches are applied and the stored test list is kept.
            if (configs.ab_tests != null)
            {
                _abTestsConfig = configs.ab_tests;
                SbsAbTestPatches patchConfig = _abTesting.Setup
                (
                    ABTestRequirements.RequiredAbTestsOnly(_abTestsConfig, _customValidators)
                );
                // Patches are written into configs.config before it is stored as the game config
                // below.
                SbsABConfigPatcher.RewriteConfig(configs.config, patchConfig.PatchSets);
            }

            _gameConfig = configs.config;
        }

        /// <summary>
        /// Reads the loader's current lists on each call instead of _abTestsConfig, and changes no
        /// state.
        /// </summary>
        public List<SbsAbTestConfig> GetApplicableAbTests()
        {
            var configs = BundledOnly
                ? _configLoader.GetBundledConfigs()
                : _configLoader.GetFetchedConfigs();

            if (configs == null)
            {
                configs = _configLoader.GetBundledConfigs();
            }

            return ABTestRequirements.RequiredAbTestsOnly(configs.ab_tests, _customValidators);
        }

        /// <summary>
        /// Runs synchronously. In bundled-only mode a successful download stays with the loader and
        /// the game config is not touched, and any result other than Success returns without
        /// changes.
        /// </summary>
        public SbsConfigLoader.FetchResult Fetch(ConfigValidator validator)
        {
            SbsConfigLoader.FetchResult success = _configLoader.Fetch(validator, false);

            if(success == SbsConfigLoader.FetchResult.Success && !BundledOnly)
            {
                SbsConfigServiceResponse configs = _configLoader.GetFetchedConfigs();
                Assert.That(configs != null, "[SbsConfigService] Failed to load fetched configs");
                SetupConfigs(configs);
            }

            return success;
        }

        /// <summary>
        /// Async fetches configs from the SBS server
        /// </summary>
        public Promises.Promise<SbsConfigLoader.FetchResult> FetchAsync(ConfigValidator validator = null)
        {
            // Wraps the synchronous Fetch and passes the validator, possibly null, on unchanged.
            return Promises.Promise.WithAction<SbsConfigLoader.FetchResult>(() =>
            {
                return Fetch(validator);
            });
            
        }

        /// <summary>
        /// Returns the named top-level entry of the patched settings.
        /// </summary>
        public JSONNode GetConfig(string name)
        {
            Assert.That(_gameConfig != null, "[SbsConfigService] Config service needs to be initialized before calling GetConfig");

            return _gameConfig[name];
        }

        /// <summary>
        /// This WILL force a reload of the configs and rewrite the
        /// config based on the provided at groups.
        /// </summary>
        public string ReloadConfigs()
        {
            // Builds patches from the stored test list, which is filtered again but not refetched.
            SbsAbTestPatches patchConfig =
                _abTesting.Setup(ABTestRequirements.RequiredAbTestsOnly(_abTestsConfig, _customValidators));

            return ReloadAndRewriteConfig(patchConfig);
        }

        /// <summary>
        /// Use this if you want to change the existing AB test config after
        /// initialization. This will refetch the config and apply the provided
        /// patch set.
        /// </summary>
        public string ReloadConfigs(SbsAbTestPatches patchConfig)
        {
            // The given patches go to the tester before the settings are rewritten with the same
            // object.
            _abTesting.Setup(patchConfig);
            return ReloadAndRewriteConfig(patchConfig);
        }

        /// <summary>
        /// Use this if you want to change the existing AB test config after
        /// initialization. This will refetch the config and apply the provided
        /// patch set.
        /// </summary>
        public string ReloadConfigs(string abTestGroups)
        {
            // The group string goes to the tester together with the filtered stored tests, and the
            // patches it returns are applied.
            SbsAbTestPatches patchConfig =
                _abTesting.Setup(abTestGroups, ABTestRequirements.RequiredAbTestsOnly(_abTestsConfig, _customValidators));

            return ReloadAndRewriteConfig(patchConfig);
        }

        /// <summary>
        /// Patches a freshly read config rather than the current _gameConfig, which already carries
        /// earlier patches, and returns the AbGroups string of the patches applied.
        /// </summary>
        string ReloadAndRewriteConfig(SbsAbTestPatches patchConfig)
        {
            // Need to reload the configs, because cache needs to be cleared
            SbsConfigServiceResponse configResponse = LoadConfig();
            // In bundled-only mode this fallback repeats the same bundled read.
            if (configResponse == null)
            {
                // Something bad happened, fall back to the bundled config
                configResponse = LoadConfig(true);
            }

            // Rewrite the game config
            SbsABConfigPatcher.RewriteConfig(configResponse.config, patchConfig.PatchSets);

            // Update the game config with the one that already has the ab tests applied
            _gameConfig = configResponse.config;

            return patchConfig.AbGroups;
        }

        /// <summary>
        /// The single source switch shared by startup and the reload methods.
        /// </summary>
        SbsConfigServiceResponse LoadConfig(bool forceBundledConfig = false)
        {
            if (BundledOnly || forceBundledConfig)
            {
                return _configLoader.GetBundledConfigs();
            }
            else
            {
                return _configLoader.GetFetchedConfigs();
            }
        }

        /// <summary>
        /// Clears the Config cache and reload bundled configs.
        /// Useful to scenarios when the cache is corrupted, although it should be validated before used.
        /// </summary>
        public void ClearConfigsCache()
        {
            // A full startup load follows, which sets up the tester again and replaces the game
            // config.
            _configLoader.ClearDiskCache();

            //Reload config services configs
            LoadInitialConfigs();
        }
    }
}
