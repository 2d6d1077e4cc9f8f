/*
 * Syncs configs once the core service is authenticated: the first such frame fetches the configs,
 * and later frames wait until the config service leaves WaitingForServer. It then finishes, asking
 * for a UI update only when updatePending is set.
 */
using UnityEngine;

namespace TorreDor
{
    public class SyncConfig : SyncBase
    {
        protected override void TriggerSync()
        {
            configService.FetchConfigs();
            _syncTriggered = true;
        }

        protected override void ReadData() {}

        protected override void UpdateOnAuthenticated()
        {
            // Only the first authenticated frame triggers the fetch; every later frame just polls
            // the config state.
            if (_syncTriggered == false)
            {
                TriggerSync();
            }
            else if (configService.state != ServiceState.WaitingForServer)
            {
                bool updated = false;
                if (configService.updatePending)
                {
                    Log.Info("APP : UPDATING CONFIG FROM NETWORK");
                    ReadData();
                    updated = true;
                }

                Finish(updated);
            }
        }
    }
}
