/*
 * Fetches the game's signed configuration from the CDN, checks its signature and an optional
 * caller validator, and saves accepted bodies to signed local storage. Saved configs can then be
 * read back and deserialized. When nothing usable was fetched, callers can fall back to the
 * configs bundled under Resources. The request path and the storage filename both come from the
 * game id and config version, so loaders built with the same version share one stored file.
 */
using System;
using System.Collections.Generic;
using System.Net;
using calmefen;
using UnityEngine;
using Alsanor.CoreServices.Utilities;
using Alsanor.Foundation.Json;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.Extensions;

namespace Alsanor.Services.ConfigService
{
    public class SbsConfigLoader
    {
        public const string HOST_NAME = "cdn-sbs-config.example";
        public const string CONFIGS_FILENAME = "sbs-configs";
        public const int CONFIG_LOAD_TIMEOUT = 15;

        protected string _gameId;
        protected string _publicKey;
        protected ISbsStorage _storage;

        protected string _configVersion;

        private readonly bool _useVersionedConfig;
        private readonly SbsNetworking _networking;

        public SbsConfigLoader( SbsNetworking networking, string gameId, string publicKey, string configVersion, bool useVersionedConfig, ISbsStorage sbsStorage = null )
        {
            Assert.That( gameId != null, "[SbsConfigLoader] constructor - gameId cannot be null" );
            Assert.That( publicKey != null, "[SbsConfigLoader] constructor - publicKey cannot be null" );

            _gameId = gameId;
            _publicKey = publicKey;
            _configVersion = configVersion;
            _useVersionedConfig = useVersionedConfig;
            _networking = networking;
            // Every read and write goes through SbsSignedStorage wrapped around the given storage,
            // or around Util.Storage() when none is supplied.
            _storage = new SbsSignedStorage( sbsStorage ?? Util.Storage(), "STORAGE_SIGNING_KEY_PLACEHOLDER" );
        }

        /// <summary>
        /// For config version "3" this is "sbs-configs-3.json"; a null version formats as an empty
        /// string, giving "sbs-configs-.json".
        /// </summary>
        protected string filename
        {
            get { return string.Format( "{0}-{1}.json", CONFIGS_FILENAME, _configVersion ); }
        }

        /// <summary>
        /// Only a 200 response with a non-empty body can produce Success or Rejected, and a 304
        /// gives NotModified. Any other status, or an empty body, leaves the result at Failed.
        /// </summary>
        public virtual FetchResult Fetch( SbsConfigService.ConfigValidator validator = null, bool forceReload = false )
        {
            FetchResult result = FetchResult.Failed;
            // make network request to fetch config from cdn
            SbsRequest request = _networking.RequestFactory.CreateGetAbConfigRequest( HOST_NAME, GetPath(), CONFIG_LOAD_TIMEOUT );

            // Removing the cached entry stored under this request path makes the send below run
            // without that earlier response.
            if (forceReload)
            {
                _networking.RequestCache.Remove(request.Path);
            }

            SbsResponse response = _networking.SendRequest( request );

            // if the request succeeded with a body, verify and store it
            if( response.StatusCode.Is( 200 ) && !string.IsNullOrEmpty( response.BodyString ) )
            {
                // A bad signature throws instead of returning Failed, so callers must catch it;
                // nothing is saved in that case.
                if( !SbsConfigValidation.VerifySBSResponse( response.BodyString, response.SignatureConfig, response.SignatureAlgo, _publicKey ) )
                    throw new Exception( "Validation Error: Retrieved response with invalid signature." );

                // The validator gets the parsed JSON body; if it returns false, the stored file
                // keeps its previous contents.
                if( validator == null || validator( JSON.Deserialize( response.BodyString ) ) )
                {
                    _storage.Save( filename, response.BodyString, -1 );
                    result = FetchResult.Success;
                }
                else
                {
                    result = FetchResult.Rejected;
                }
            }
            else if( response.StatusCode == HttpStatusCode.NotModified ) // the config is already in disk cache
                result = FetchResult.NotModified;

            return result;
        }

        /// <summary>
        /// Returns null when nothing has been saved yet under the current version's filename.
        /// </summary>
        public virtual SbsConfigServiceResponse GetFetchedConfigs()
        {
            SbsRichData richData = _storage.Load( filename );
            if( richData != null )
                return JSON.Deserialize<SbsConfigServiceResponse>( richData.Data );
            return null;
        }

        /// <summary>
        /// Builds a response from the individual TextAssets: each asset's name becomes a key in
        /// config, except "ab_tests", which fills the ab_tests list.
        /// </summary>
        public virtual SbsConfigServiceResponse GetBundledConfigs()
        {
            // return default files
            TextAsset[] configsResources = ResourcesEx.LoadAllResourcesOrLocal<TextAsset>( CONFIG_PATH );
            if( configsResources.Length == 0 )
                throw new Exception( "Bundled configs not found - Please include default configs at Resources/" + CONFIG_PATH );

            var configsResponse = new SbsConfigServiceResponse();
            // since we cannot simply Deserialize default configs - all configs are individual files inside our bundle - we need to
            // create the response object by hand.
            configsResponse.config = JSON.Factory.CreateObject();
            // Because the loop runs from the last asset to the first, an earlier asset overwrites
            // a later one that has the same name.
            for( int i = configsResources.Length - 1; i >= 0; i-- )
            {
                TextAsset defaultConfigAsset = configsResources[i];

                if( defaultConfigAsset.name == "ab_tests" )
                    configsResponse.ab_tests = JSON.Deserialize<List<SbsAbTestConfig>>( defaultConfigAsset.text );
                else
                    configsResponse.config.AsDictionary()[defaultConfigAsset.name] = JSON.Deserialize( defaultConfigAsset.text );
            }
            return configsResponse;
        }

        /// <summary>
        /// Deletes the stored config and also empties the whole request cache, not only this
        /// loader's entry.
        /// </summary>
        public virtual void ClearDiskCache()
        {
            _storage.Delete( filename );
            _networking.RequestCache.Clear();
        }

        private string GetPath()
        {
            // For version "3" and game "g1", the versioned path is "/ab_config/3/g1.json" and the
            // unversioned one is "/ab_config/g1.json".
            if( _useVersionedConfig )
                return string.Format( "/ab_config/{0}/{1}.json", _configVersion, _gameId );
            else
                return string.Format( "/ab_config/{0}.json", _gameId );
        }

        public enum FetchResult
        {
            Success = 0,
            NotModified = 1,
            Rejected = 2,
            Failed = 3
        }
        public static readonly string CONFIG_PATH = "Configuration";
    }
}
