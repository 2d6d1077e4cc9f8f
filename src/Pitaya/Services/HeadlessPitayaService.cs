/*
 * Implements IPitayaService so the game can run with no server or social backend. Each network,
 * social, mail, friend and sign-in method returns without doing anything. Each query returns a
 * fixed default such as false, null or an empty string. The only members that produce live values
 * read the local clock through nowDate, and GetCurrentServerTimestampSeconds builds on it.
 * Callbacks passed in are not invoked and no code in the class raises the declared events, so
 * callers that wait on them get no response.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorreDor;
using Alsanor.Foundation.Json;

namespace Pitaya.Services
{
    public class HeadlessPitayaService: IPitayaService
    {
        [Inject]
        public ServerCommunicationErrorSignal serverCommunicationErrorSignal { private get; set; }

        [Inject]
        public ServerCommunicationSignal serverCommunicationSignal { private get; set; }

        /// <summary>
        /// Starts false and no method here changes it, so checks on it always see no communication
        /// in progress.
        /// </summary>
        public bool isOnCommunication { get; set; } = false;
        public JSONNode activityArray { get; set; }
        public JSONNode jsonNoticeConfig { get; set; }
        /// <summary>
        /// Holds whatever a caller assigns; until then it is DateTime's default, because
        /// getServerDate and RespGetServerDate leave it untouched.
        /// </summary>
        public DateTime serverDate { get; set; }
        /// <summary>
        /// Read fresh from the local machine clock on every access, with no server offset applied.
        /// </summary>
        public DateTime nowDate { get { return DateTime.Now; } }
        public float gameTimeOfLastSynServer { get; set; }
        /// <summary>
        /// Starts false and this class never sets it, so the service reports no server connection.
        /// </summary>
        public bool isServerConect { get; set; } = false;
        public void AssociateWithFacebook (string fb_id) {
           
        }



        /// <summary>
        /// Ignores the query, uid, form data and netScout flag and returns at once; the callback is
        /// not called, so code that continues only inside it will not proceed.
        /// </summary>
        public void call_api(string query, string uid, RestfulCallback callback = null, 
            Dictionary<string, string> formData = null, bool netScout=false) {

        }
        public void shareScreenShot (SocialType socialType, string caption, string url)
        {
        }
        public void shareImage (SocialType socialType, string caption, string url, string imagepath) {
        }

        public void getFriendList(FriendType type, RestfulCallback callback = null)
        {

        }

        public void syncFBFriendIds(string fbids) {
        
        }

        public void getRankList(int page, string cur_name, string cur_avatar,
        				 int cur_level, int cur_stars, string banner,  RestfulCallback callback = null)
        {

        }

        public void getSBSBind(string sbs_user_id, RestfulCallback callback = null)
        {
           
        }

        public void getInviteCode(SocialType socialType, RestfulCallback callback)
        {

        }

        public void inviteShare(SocialType socialType)
        {

        }

        public void addFriendByCode(string inviteCode, RestfulCallback callback = null)
        {

        }

        public void getInviteCount(RestfulCallback callback = null)
        {

        }

        public void addFriendById(string friendID, RestfulCallback callback = null)
        {

        }

        public void searchByCode(string inviteCode, RestfulCallback callback = null)
        {

        }

        public void deleteFriend(string fids, RestfulCallback callback = null)
        {

        }

        public void getLevelScore(int level, int count = 3, RestfulCallback callback = null)
        {

        }

        public void sendMail(string sendType, string fids, int num = 1, RestfulCallback callback = null)
        {

        }
        public void recieveMail(string mail_id, RestfulCallback callback = null)
        {

        }

        public void getMailList(RestfulCallback callback = null)
        {

        }

        public void getMailCount(RestfulCallback callback = null)
        {

        }

        public void syncPlayerData(string userName, string avatar,
                                   int totalstars, int levels, int current_level,
                                   int level_stars, int level_score, int recieve_heart, int eventLevels, string banner,
                                   RestfulCallback callback = null, bool netScout=false)
        {

        }


        public void syncEcnomicLaw(EcnomicLawData data, string source, RestfulCallback callback= null) {

        }

        /// <summary>
        /// Neither doneAction nor errorAction is invoked, so a caller waiting for a texture gets
        /// neither result.
        /// </summary>
        public void loadTextureFile(string localfile, string remoteFile,
                                          Action<Texture> doneAction, Action errorAction) {
            
        }

        public void getFBBind(string fb_id, RestfulCallback callback = null)
        {

        }

        public void pushLog(Dictionary<string, string> formData=null)
        {

        }

        public void friendRequest(string friendID, RestfulCallback callback = null)
        {

        }

        public void friendAccept(string friendID, RestfulCallback callback = null)
        {

        }
        public void pingServer(RestfulCallback callback = null, bool netScout=true) {
            
        }
        public void checkAll(RestfulCallback callback = null, bool netScout=true) {
            
        }
        public void checkIn(RestfulCallback callback = null, bool netScout=true, List<string> activityTime= null) {
            
        }
        public void getCheckIn(RestfulCallback callback = null, bool netScout=true, List<string> activityTime = null) {
            
        }
        public void eventCheckIn(RestfulCallback callback = null, bool netScout=true, List<string> activityTime = null) {
            
        }
        public void getActivitySwitch(RestfulCallback callback = null, bool netScout=true) {
            
        }
        public void SyncActivityConfig() {
            
        }

        public void getServerDate(RestfulCallback callback = null) {
           
        }

        /// <summary>
        /// Ignores servertime and returns the local current time; passing 0, for example, yields
        /// now rather than the Unix epoch.
        /// </summary>
        public DateTime DateTimeFromUnixTimestampMillis(Int64 servertime)
        {
           return DateTime.Now;
        }
        public void RespGetServerDate(string json) {

        }
        public void SyncUserSocialIDs() {
            
        }
        public void GetUserIDs() {
            
        }
        public void InitUserDataContext(IUser userParameter, SaveUserSignal saveUserParameter) {
            
        }

        public void WriteToBucket() {
        }

        public void ReadFromBucket() {
            
        }

        /// <summary>
        /// No receipt is checked and the headers callback is not called, so a purchase flow waiting
        /// on it does not complete here.
        /// </summary>
        public void ValidateReceipt(string productID, string transactionID, string receipt, string storeType, RestfulHeadersCallback callback = null) {
           
        }

        public void PutSocialBindID(SocialData sData) {
            
        }

        /// <summary>
        /// Declared to satisfy the interface; no code in this class raises these events, so
        /// subscribers are not notified.
        /// </summary>
        public event Action<SocialConflictData> OnSocialConflictIDCallback;
        public event Action OnBindSocialIDCallback;
        public event Action<string> OnGetBindUserIDBySocialID;

        public void GameCenterSignin() {
        }

        public void GooglePlaySignin(bool silent) {
        }

        public void SignOut() {
        }

        /// <summary>
        /// Always false, so login-gated code treats the user as signed out.
        /// </summary>
        public bool IsLoggedIn() {
            return false;
        }

        public void SyncConflictUserID (SocialConflictData conflictData) {
        }
        public void GetSocialBindID(SocialData sData) {
        }

        /// <summary>
        /// Plain property without Inject, so it holds only what is assigned from outside.
        /// </summary>
        public SocialIDLoginStatusChangedSignal socialIDLoginStatusChangedSignal { get; set; }

        public PitayaUserIDData GetPitayaUserIDData()
        {
            // Callers must handle a null result instead of user ID data.
            return null;
        }

        /// <summary>
        /// Returns an empty string whatever invite_id holds.
        /// </summary>
        public string GetInviteID() {
            return "";
        }

        public string GetServiceID() {
            return "";
        }

        /// <summary>
        /// Both out parameters must be assigned before return; they report a non-SBS ID and an
        /// empty service ID.
        /// </summary>
        public void GetServiceID(out bool isSbsID, out string serviceID) {
            isSbsID = false;
            serviceID = "";
        }

        public event Action OnResolveConflictCallback;

        public string invite_id {get; set;}
        public void getNoticeList(RestfulCallback callback = null) {
            
        }

        /// <summary>
        /// Gets the current server timestamp in seconds
        /// </summary>
        /// <returns>The current server timestamp.</returns>
        public long GetCurrentServerTimestampSeconds() {
            // The epoch is built as UTC so it can be compared with the UTC-converted local time
            // below.
            DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Converting nowDate to UTC removes the local offset before subtracting, and the cast
            // truncates fractional seconds, so a difference of 65.9 seconds from the epoch gives
            // 65.
            long secondsSinceEpoch = (long)((nowDate.ToUniversalTime() - unixStart).TotalSeconds);
            return secondsSinceEpoch;
        }

    }
}
