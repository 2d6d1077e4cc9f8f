/*
 * An IFacebookService that reports a logged-in user with empty ids and no friends. Sub-services
 * and user lists are null, and login, logout, invite and save calls do nothing.
 */
using System.Collections.Generic;

namespace TorreDor {
	public class HeadlessFacebookService : IFacebookService {

		/// <summary>
		/// Reports LoggedIn even though userId, facebookId and userName are empty strings, so
		/// logged-in code paths run without a real user.
		/// </summary>
		public FacebookState state => FacebookState.LoggedIn;
        public string userId => "";
        public string facebookId => "";
        public string userName => "";
        public int friendsAmount => 0;
        public int friendsPlayingAmount => 0;
        /// <summary>
        /// These are null, not empty lists, so callers must check for null before iterating.
        /// </summary>
        public List<FacebookUser> usersPlayingGame => null;
        public List<FacebookUser> friendsNotPlaying => null;

        /// <summary>
        /// This class never raises these events, so subscribers are never called.
        /// </summary>
        public event System.Action onLogin;
        public event System.Action onLogout;

        public FacebookBasicDataSubService basicDataService => null;
        public FacebookFriendScoresSubService friendScoresService => null;
        public FacebookImageService imageService => null;

        public FacebookRequestSubService requestService => null;

        public FacebookMFSSubService mfsService => null;

        public FacebookCompanionPrechargeSubService companionPrechargeService => null;

        public void Login(){}
        public void Logout(){}
        public void AppInvite(string inviteCode = "") {}

   

        public List<FacebookUser> GetUsersWithScoresForLevel(int levelIndex){
            return null;
        }

        public void SavePersistentData()
        {

        }

    }
}
