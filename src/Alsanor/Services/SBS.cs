/*
 * The game's entry point to its server services. Init builds them for one SBS id: the networking
 * (requests go to SbsNetworking.REQUEST_PROTOCOL_DEFAULT://REQUEST_HOST_DEFAULT, responses and
 * ETags cached in a file), the device's credentials, the key-value store, receipt validation and
 * the identity integration. The config version settings are kept for the config service.
 */
using Alsanor.CoreServices.Identity;
using Alsanor.CoreServices.Utilities;
using Alsanor.CoreServices.Utilities.RequestCache;
using Alsanor.Services.Core.Network;
using Alsanor.Services.KeyValueStore;
using Alsanor.Services.Payment;

namespace Alsanor.Services
{
    public static class SBS
    {
        public static string SbsId { get; private set; }
        public static bool UseVersionedConfig { get; private set; }
        public static string ConfigVersion { get; private set; }

        public static SbsNetworking Networking { get; private set; }
        public static SbsAuthentication Authentication { get; private set; }
        public static SbsKeyValueStore KeyValueStore { get; private set; }
        public static SbsPaymentValidation PaymentValidation { get; private set; }
        public static SbsIdentityServiceIntegration IdentityServiceIntegration { get; private set; }

        public static RequestCache RequestCache
        {
            get { return Networking.RequestCache; }
        }

        public static void Init(string sbsId, bool useVersionedConfig, string configVersion)
        {
            SbsId = sbsId;
            UseVersionedConfig = useVersionedConfig;
            ConfigVersion = configVersion;
            Networking = new SbsNetworking(sbsId);
            Authentication = new SbsAuthentication(Networking, Util.Storage(), sbsId);
            KeyValueStore = new SbsKeyValueStore(Networking, Authentication);
            PaymentValidation = new SbsPaymentValidation(Networking, Authentication);
            IdentityServiceIntegration = new SbsIdentityServiceIntegration(Networking, Authentication);
        }

        public static void ClearCredentials()
        {
            if (Authentication != null)
            {
                Authentication.ClearCredentials();
            }
        }

        public static void ClearRequestCache()
        {
            if (Networking != null)
            {
                Networking.RequestCache.Clear();
            }
        }
    }
}
