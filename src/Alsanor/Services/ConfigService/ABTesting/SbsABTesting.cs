/*
 * Holds one player's A/B test assignment, tied to the player's id. One Setup overload must run
 * first: it computes patches from the test definitions by hashing the id, adopts ready-made
 * patches, or rebuilds them from a stored group string.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Services.ConfigService.ABTesting
{
    public class SbsABTesting: ISbsABTesting
    {
        private readonly string _uniqueId;
        private SbsAbTestPatches _patchConfig;

        public SbsABTesting(string uniqueId)
        {
            this._uniqueId = uniqueId;
        }

        /// <summary>
        /// Logs and returns false while no Setup call has stored a patch config.
        /// </summary>
        protected bool IsSetup()
        {
            if (_patchConfig == null)
            {
                Debug.Log("Please fetch configs using the ConfigService before using ABTesting!");
                return false;
            }

            return true;
        }

        public SbsAbTestPatches Setup(List<SbsAbTestConfig> abTestsConfig)
        {
            _patchConfig = SbsABTestPatchConfigFactory.GetPatchConfig(abTestsConfig, _uniqueId);
            return _patchConfig;
        }

        public SbsAbTestPatches Setup(SbsAbTestPatches patchConfig)
        {
            _patchConfig = patchConfig;
            return _patchConfig;
        }

        public SbsAbTestPatches Setup(string abTestGroups, List<SbsAbTestConfig> abTestsConfig)
        {
            _patchConfig = SbsABTestPatchConfigFactory.GetPatchConfig(abTestGroups, abTestsConfig);
            return _patchConfig;
        }

        /// <summary>
        /// Both properties read _patchConfig directly, so a Setup call must come before them.
        /// </summary>
        public string trackingData
        {
            get { return _patchConfig.AbGroups; }
        }

        public string abTestGroups
        {
            get { return _patchConfig.AbGroups; }
        }
    }
}
