/*
 * Holds the player's server credentials (device id, password, user id) in a storage file named
 * after the SBS id. The device id and a random password are made on first use; Authenticate gets
 * a user id for them from the server (POST /users) once. GetUserContext is null until then. A
 * credentials file that cannot be read is replaced.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using Alsanor.Foundation.Json;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Core.Storage;

namespace Alsanor.CoreServices.Identity
{
    public class SbsAuthentication
    {
        private readonly SbsNetworking _networking;
        private readonly ISbsStorage _storage;
        private readonly string _fileName;
        private readonly object _lock = new object();
        private SbsCredentials _credentials;

        public SbsAuthentication(SbsNetworking networking, ISbsStorage storage, string sbsId)
        {
            _networking = networking;
            _storage = storage;
            _fileName = "sbs-credentials-" + sbsId + ".json";
            try
            {
                var stored = _storage.Load(_fileName);
                _credentials = stored != null ? JSON.Deserialize<SbsCredentials>(stored.Data) : null;
            }
            catch (Exception)
            {
                // Unreadable credentials are replaced by new ones below.
                _credentials = null;
            }
            if (_credentials == null || _credentials.device_id == null || _credentials.password == null)
            {
                _credentials = new SbsCredentials(sbsId)
                {
                    device_id = Alsanor.DeviceInfo.DeviceId.uniqueIdentifier,
                    password = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24))
                };
                Save();
            }
        }

        public bool IsAuthenticated
        {
            get { return GetUserContext() != null; }
        }

        /// <summary>
        /// Creates the server user for this device when there is none yet; true once a user id is
        /// known. Network failures throw.
        /// </summary>
        public bool Authenticate()
        {
            if (IsAuthenticated)
            {
                return true;
            }

            var response = _networking.SendRequest(
                _networking.RequestFactory.CreateNewUserRequest(GetUserContextForUserId(null)));
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                return false;
            }

            var newUser = JSON.Deserialize<NewUser>(response.BodyString);
            if (newUser == null || string.IsNullOrEmpty(newUser.user_id))
            {
                return false;
            }

            UpdateUserId(newUser.user_id);
            return true;
        }

        public UserContext GetUserContext()
        {
            lock (_lock)
            {
                return _credentials.user_id == null ? null : GetUserContextForUserId(_credentials.user_id);
            }
        }

        public UserContext GetUserContextForUserId(string userId)
        {
            lock (_lock)
            {
                return new UserContext(_credentials.device_id, _credentials.password, userId);
            }
        }

        public void UpdateUserId(string userId)
        {
            lock (_lock)
            {
                _credentials.user_id = userId;
                Save();
            }
        }

        /// <summary>
        /// Forgets the user id; the device keeps its id and password.
        /// </summary>
        public void ClearCredentials()
        {
            UpdateUserId(null);
        }

        private void Save()
        {
            _storage.Save(_fileName, JSON.Serialize(_credentials), -1);
        }
    }
}
