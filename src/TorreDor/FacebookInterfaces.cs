/*
 * Two contracts for the social login layer. The service raises login and logout events, exposes
 * the signed-in user, friend counts and lists of players and non-players, and groups six
 * sub-services behind read-only properties. The user contract describes one person with per-level
 * scores, a request timer and a JSON network update.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using Alsanor.Foundation.Json;
using TorreDor;

namespace TorreDor
{
	public interface IFacebookService
	{
		event Action onLogin;
		event Action onLogout;

		FacebookState state {get;}
		string userId { get ;}
		string facebookId { get ;}
		string userName { get ;}
		int friendsAmount { get;}
		int friendsPlayingAmount { get; }
		List<FacebookUser> usersPlayingGame { get; }
		List<FacebookUser> friendsNotPlaying { get; }

		FacebookBasicDataSubService basicDataService { get; }
		FacebookFriendScoresSubService friendScoresService { get; }
		FacebookImageService imageService { get; }
		FacebookRequestSubService requestService { get; }
		FacebookMFSSubService mfsService { get; }
		FacebookCompanionPrechargeSubService companionPrechargeService {get;}


		void Login ();
		void Logout ();
		void AppInvite (string inviteCode = "");
		List<FacebookUser> GetUsersWithScoresForLevel(int levelIndex);
		void SavePersistentData();
	}

	public interface IFacebookUser
	{
		string facebookId { get ;}
		string name{ get ;}

		bool isPlayingGame{ get ;}
		int maxLevelIndex { get; }
		string imageId { get; }
		bool isLocalPlayer { get; }
		List<int> levelScores { get ; }

		// tries to get score for levelnum
		int GetScore (int levelNum);

		/// <summary>
		/// The level-index score pair lets a caller check HasScoreForLevel before reading with
		/// GetScoreForLevel.
		/// </summary>
		int GetScoreForLevel(int levelIndex);
		bool HasScoreForLevel(int levelIndex);

		int GetRequestTimer (string requestType);
		JSONNode UpdateNetwork (JSONNode data);
	}
}
