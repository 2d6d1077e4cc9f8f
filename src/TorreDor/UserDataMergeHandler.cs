/*
 * Settles conflicts between a local and a server user-data document by choosing one whole document
 * rather than combining fields. HandleMerge parses both sides, lets MergeDictionaries pick one,
 * then builds User objects from local, server and chosen maps only to log anomalies such as a
 * chosen max level below either side or differing star and score counts. The chosen JSON is
 * returned stamped with UserDataService.FORMAT_VERSION whatever the checks find. MergeLevelScores
 * and MergeLevelStars compute per-level maxima of two arrays.
 */
#region Usings

using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Alsanor.Foundation.Json;
using Alsanor.Services.Core.Data;

#endregion

namespace TorreDor
{
    public class UserDataMergeHandler : IMergeHandler
    {
        /// <summary>
        /// Static, so it is shared by every instance; it is appended to error logs and reset to
        /// empty after each merge that gets through the checks.
        /// </summary>
        public static string MERGE_ACTION_NAME = "";

        public ISbsData HandleMerge(ISbsData myData, ISbsData serverData)
        {
            JSONNode userMap         = JSON.Deserialize(myData.Data);
            JSONNode serverDataMap   = JSON.Deserialize(serverData.Data);
            JSONNode mergedResultMap = MergeDictionaries(userMap, serverDataMap);

            // Exceptions while building the User objects are logged and swallowed, so the chosen
            // map is still returned.
            try
            {
                User user = new User();
                user.UpdateNetwork(userMap);
                User serverUser = new User();
                serverUser.UpdateNetwork(serverDataMap);

                User mergedUser = new User();
                mergedUser.UpdateNetwork(mergedResultMap);

                if (mergedUser.maxLevelIndex < user.maxLevelIndex || mergedUser.maxLevelIndex < serverUser.maxLevelIndex)
                {
                    Log.Error("UserDataMergerHandler merged level score less Error " + MERGE_ACTION_NAME + " local " + user.maxLevelIndex + "  server " +
                              serverUser.maxLevelIndex + "  merged " + mergedUser.maxLevelIndex + " local ver " + user.saveVer + " server ver " + serverUser.saveVer);
                }

                // If either list is null, Count throws and the catch logs which of the two is
                // null.
                try
                {
                    if (mergedUser.levelStars.Count != mergedUser.levelScores.Count)
                    {
                        Log.Error("UserDataMergerHandler merged level scores stars different " + MERGE_ACTION_NAME + user.maxLevelIndex + " " + serverUser.maxLevelIndex + " " +
                                  mergedUser.maxLevelIndex + "  stars " + user.levelStars.Count + "  " + serverUser.levelStars.Count + " " + mergedUser.levelStars.Count +
                                  " local ver " + user.saveVer + " server ver " + serverUser.saveVer);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("UserDataMergerHandler levelScores is " + MERGE_ACTION_NAME + (mergedUser.levelScores == null) + " levelStars is " + (mergedUser.levelStars == null));
                }
                MERGE_ACTION_NAME = "";
            }
            catch (Exception e)
            {
                //eat it
                Log.Error("UserDataMergerHandler UpdateNetwork Error");
            }


            return new SbsRichData(JSON.Serialize(mergedResultMap), UserDataService.FORMAT_VERSION);
        }

        /// <summary>
        /// Local wins only when its is_merger flag is true (the default when missing) and its
        /// saveVer is at least the server's, missing versions counting as 0; e.g. local 5 vs server
        /// 7 gives server, 7 vs 7 gives local, and is_merger false always gives server.
        /// </summary>
        public JSONNode MergeDictionaries(JSONNode localDict, JSONNode serverDict)
        {
            if (!localDict.GetBoolean("is_merger", true))
            {
                Log.Error("UserDataMergerHandler local data isMerged false");
            }

            if (localDict.GetBoolean("is_merger", true) && (localDict.GetLong("saveVer", 0) >= serverDict.GetLong("saveVer", 0)))
            {
                return localDict;
            }
            return serverDict;
        }

        /// <summary>
        /// Element-wise maximum with the longer array's tail copied: local [100, 50] and server
        /// [80, 90, 30] give [100, 90, 30]. Both documents are expected to hold a levelScores
        /// array.
        /// </summary>
        private List<int> MergeLevelScores(JSONNode localDict, JSONNode serverDict)
        {
            var localArray  = localDict.GetCollection("levelScores", null);
            var serverArray = serverDict.GetCollection("levelScores", null);
            var mergedScores = new List<int>();
            for (int i = 0; i < localArray.Count || i < serverArray.Count; i++)
            {
                int score;
                if (i >= localArray.Count)
                {
                    score = serverArray[i].AsInt();
                }
                else if (i >= serverArray.Count)
                {
                    score = localArray[i].AsInt();
                }
                else
                {
                    score = Math.Max(serverArray[i].AsInt(), localArray[i].AsInt());
                }
                mergedScores.Add(score);
            }
            return mergedScores;
        }

        /// <summary>
        /// Same rule as MergeLevelScores applied to levelStars: local [3, 1] and server [2] give
        /// [3, 1].
        /// </summary>
        private List<int> MergeLevelStars(JSONNode localDict, JSONNode serverDict)
        {
            var localArray  = localDict.GetCollection("levelStars", null);
            var serverArray = serverDict.GetCollection("levelStars", null);
            var mergedStars = new List<int>();
            for (int i = 0; i < localArray.Count || i < serverArray.Count; i++)
            {
                int star;
                if (i >= localArray.Count)
                {
                    star = serverArray[i].AsInt();
                }
                else if (i >= serverArray.Count)
                {
                    star = localArray[i].AsInt();
                }
                else
                {
                    star = Math.Max(serverArray[i].AsInt(), localArray[i].AsInt());
                }
                mergedStars.Add(star);
            }
            return mergedStars;
        }
    }
}
