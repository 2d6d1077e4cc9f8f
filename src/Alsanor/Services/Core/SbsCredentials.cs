/*
 * Holds a player's backend login details as settable strings: several ids and a password.
 */
namespace Alsanor.Services.Core
{
    public class SbsCredentials
    {
        public string sbs_id { get; set; }
        public string user_id { get; set; }
        public string device_id { get; set; }
        public string password { get; set; }
        public string facebook_id { get; set; }

        public SbsCredentials()
        {
        }

        /// <summary>
        /// Sets only sbs_id. The other properties stay null until they are assigned.
        /// </summary>
        public SbsCredentials(string sbsId)
        {
            sbs_id = sbsId;
        }

        public override string ToString()
        {
            return
                string.Format("sbs_id: {0}, user_id: {1}, device_id: {2}, password: {3}, facebook_id: {4}", sbs_id, user_id, device_id, password, facebook_id);
        }
    }
}
