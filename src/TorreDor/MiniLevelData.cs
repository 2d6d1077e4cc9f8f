/*
 * Holds mini-game progress: the best stars per level and a score list per mini id, both keyed by
 * the id as a string, plus lists of map minis that were unlocked, collected or won from the prize
 * draw. All are saved as JSON strings. AvatarData and GachaData use GetMiniIDByAvatar and
 * GetAllMini to count collected minis as owned items.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;
using UnityEngine;
using TorreDor;

namespace TorreDor{
	//小游戏元件
	public class MiniLevelData {
		
		public int currentMiniID = -1;
		
		private const string MINI_LEVEL_SCORES = "mini_level_scores";
		private const string MINI_LEVEL_STARS = "mini_level_stars";
		
		private const string MAP_MINI_UNLOCK_ID = "map_mini_unlock_id";
		
		private const string MAP_MINI_GOT_ID = "map_mini_got_id";

        private const string MAP_MINI_GACHA_ID = "map_mini_gacha_id";
		
		Dictionary<string ,List<int>> miniLevelScores = new Dictionary<string ,List<int>>();
		
		Dictionary<string ,int> miniLevelStars = new Dictionary<string ,int>();
		
		public List<int> unlockMapMiniIDs = new List<int>();
		
		public List<int> mapMiniGotIDs = new List<int>();

        public List<int> mapMiniGachaIDs = new List<int>();

		public const int LEVEL_NUM = 3;
		
		public void Update( JSONNode data ){
			miniLevelScores = JSON.Deserialize<Dictionary<string , List<int>>>(data.GetString(MINI_LEVEL_SCORES, null));
			miniLevelStars = JSON.Deserialize<Dictionary<string , int>>(data.GetString(MINI_LEVEL_STARS, null));
			
			unlockMapMiniIDs = JSON.Deserialize<List<int>>(data.GetString(MAP_MINI_UNLOCK_ID, null));
			mapMiniGotIDs = JSON.Deserialize<List<int>>(data.GetString(MAP_MINI_GOT_ID, null));

            // Older saves without this key keep the empty list already held.
            if(data.HasKey(MAP_MINI_GACHA_ID))
            {
                mapMiniGachaIDs = JSON.Deserialize<List<int>>(data.GetString(MAP_MINI_GACHA_ID, null));
            }
			
		}
		
		public IDictionary<string, string> Export () {
			Dictionary<string, string> map = new Dictionary<string, string> ();

			map [MINI_LEVEL_SCORES] = JSON.Serialize (miniLevelScores);
			map [MINI_LEVEL_STARS] = JSON.Serialize (miniLevelStars);
			
			map [MAP_MINI_UNLOCK_ID] = JSON.Serialize (unlockMapMiniIDs);
			map [MAP_MINI_GOT_ID] = JSON.Serialize (mapMiniGotIDs);

            map[MAP_MINI_GACHA_ID] = JSON.Serialize (mapMiniGachaIDs);

			return map;
		}	
		
		
		/////小精灵相关的一系列操作/////
		
		////检查该小精灵是否已经获取过
		///
		public bool isMapMiniGot( int miniID )
		{
			if(mapMiniGotIDs.Contains(miniID))
			{
				return true;  
			}
			return false;
		}
		
		public int GetMiniIDByAvatar(ICharacterInfo avatar)
		{
			// Returns the character's mini id only when that mini has been collected; a null
			// character or an uncollected mini gives 0.
			if(avatar == null)
				return 0;
			if(mapMiniGotIDs.Contains(avatar.miniChar))
				return avatar.miniChar;
			return 0;
		}
		
		public List<int> GetAllMini( )
		{
			// Replaces a null list with an empty one, so callers can call Contains on the result.
			if(mapMiniGotIDs == null)
				mapMiniGotIDs = new List<int>();
			return mapMiniGotIDs;  
		}
		
		public void AddMapGotMiniID( int miniID )
		{
			// No duplicate check is made here, unlike AddMapGachaMiniID.
			mapMiniGotIDs.Add(miniID);
		}

        public void AddMapGachaMiniID( int miniID )
        {
            // A mini from the draw is recorded as both collected and drawn, each at most once.
            if(!mapMiniGotIDs.Contains(miniID))
            {
                mapMiniGotIDs.Add(miniID);
            }

            if(!mapMiniGachaIDs.Contains(miniID))
            {
                mapMiniGachaIDs.Add(miniID); 
            }
        }

		public bool IsMapMiniUnlock( int miniID )
		{
			if(unlockMapMiniIDs.Contains(miniID))
			{
				return true;  
			}
			return false;
		}
		
		public void AddMapUnlockMiniID( int miniID )
		{
			// No duplicate check is made, so repeated calls add the same id again.
			unlockMapMiniIDs.Add(miniID);  
		}

        public bool AddMiniLevelStar (int level, int star, int index = -1)
		{
			string levelKey = level.ToString();
				
			// Keeps the highest star count seen: stored 2 and a new 1 stays 2, while a new 3
			// replaces it; always returns true.
			if (miniLevelStars.ContainsKey(levelKey)) {
				int storedStars = miniLevelStars [levelKey];
					
				if (star > storedStars) {
					miniLevelStars [levelKey] = star;
				}	
			} else {
				miniLevelStars [levelKey] = star;
			}
				
			return true;
		}

        public bool AddMiniLevelScore (int miniID, int score, int index = -1)
		{
			string miniKey = miniID.ToString ();
			
			if (miniLevelScores.ContainsKey (miniKey)) {				
				List<int> scores = miniLevelScores  [miniKey];
				
				if (scores == null) {
					scores = new List<int> ();
				}
				
				// A level that already has three scores logs an error and returns true without
				// storing.
				if(scores.Count >= 3) {
					Debug.LogError("MiniLevelScore Count >= 3");
					return true;
				}	

				// A negative index appends; otherwise the score is inserted at index, which must
				// not exceed the list's count or Insert throws. Index 0 puts the score in front.
				if (index < 0) {
					scores.Add (score);
				} else {				
					scores.Insert (index, score);
				}				
				
			} else {
				miniLevelScores [miniKey] = new List<int> ();
				miniLevelScores [miniKey].Add(score);
			}

			return true;
		}

        public List<int> GetLevelScoresByID(int id)
		{
			string miniKey = id.ToString();
			
			if(miniLevelScores.ContainsKey(miniKey)) {
				// Returns the stored list itself, so changes made by the caller change the saved
				// data; an unknown id gets a new empty list that is not stored.
				return miniLevelScores[miniKey];
			}
			
			return new List<int>();
		}
			
		public int GetLevelStarByLevel(int level)
		{
			string levelKey = level.ToString();
			
			if(miniLevelStars.ContainsKey(levelKey)) {
				return miniLevelStars[levelKey];
			}
			
			// An unplayed level reports 0 stars.
			return 0;
		}

	    public bool HasMiniLevel(int miniLevel)
		{
			// A level counts as played once it has any star entry, even 0.
			if(miniLevelStars.ContainsKey(miniLevel.ToString())) {
				return true;
			}
			
			return false;
		}
		
	}
}
