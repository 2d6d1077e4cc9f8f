/*
 * Saves the user to disk and logs an error when the saved level progress looks inconsistent.
 * Unless localOnly is set, it also syncs the network export and writes the pitaya bucket. The disk
 * write comes first, so the check below never blocks saving.
 */
using UnityEngine;
using strange.extensions.command.impl;
using Alsanor.Foundation.Json;

namespace TorreDor {
    public class SaveUser : Command
    {
        [Inject]
        public bool localOnly { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IUserDataService userDataService { get; set; }
        
        [Inject]
        public Pitaya.Services.IPitayaService pitayaService { get; set; }
        
        public override void Execute()
        {
            userDataService.WriteToDisk(user.ExportLocal());

            try
            {
                // Flags any star or score list that has shrunk below its last recorded count. It
                // also flags a mismatch between score and star counts for normal or event levels,
                // and it only logs.
                if (user.levelStars.Count < user.lastStarCount || user.levelScores.Count < user.lastScoreCount
                                                               || user.eventLevelStars.Count < user.lastEventStarCount
                                                               || user.eventLevelScores.Count < user.lastEventScoreCount
                                                               || user.levelScores.Count != user.levelStars.Count
                                                               || user.eventLevelScores.Count != user.eventLevelStars.Count)
                {
                    Log.Error("SaveUser  last data is greater than new data " + user.levelScores.Count + " " +
                              user.lastScoreCount + " " + user.levelStars.Count +" " + user.lastStarCount +" " +
                              user.eventLevelScores.Count + " " +
                              user.lastEventScoreCount + " " + user.eventLevelStars.Count +" " + user.lastEventStarCount, "");
                }
            }
            catch (System.Exception)
            {
                Log.Error("SaveUser  last data is greater than new data " , "");
            }
            
            // The cast needs the data service to implement IKeyValueStore, otherwise it throws an
            // InvalidCastException.
            if (!localOnly)
            {
                ((IKeyValueStore)userDataService).SynchronizeWithNetwork(user.ExportToNetwork(), null);
                //activity 存档
                pitayaService.WriteToBucket();
            }
        }
    }
}
