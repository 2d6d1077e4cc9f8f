/*
 * Raised through OnSocialConflictIDCallback when binding a social id meets another game account.
 * conflictType says which side already had what; conflictSocialData is the social identity in
 * question and conflictUserData the other account's saved data (its progress is shown to the player
 * before switching). SyncConflictUserID takes the same object back to switch to conflictUserID.
 */
using System;
using TorreDor;

namespace Pitaya.Services
{
    [Serializable]
    public class SocialConflictData
    {
        public enum SocialConflictType
        {
            /// <summary>
            /// This account is already bound to another social id, and the new social id belongs to
            /// an existing account: the bind is refused.
            /// </summary>
            NEW_SOCIALID_VS_OLD_SOCIALID = 0,
            /// <summary>
            /// This account has no social id, and the social id belongs to an existing account: the
            /// player may switch to that account.
            /// </summary>
            NO_SOCIALID_VS_OLD_SOCIALID = 1
        }

        public SocialConflictType conflictType { get; set; }
        public SocialData conflictSocialData { get; set; }
        public string conflictUserID { get; set; }
        public IUser conflictUserData { get; set; }
    }
}
