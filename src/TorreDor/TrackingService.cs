/*
 * Collects gameplay, economy and social events, adds shared player state to each one, and forwards
 * them as keyed dictionaries to the static Tracking.Track sink. Awake builds a PersistentData
 * store under the app's persistent data path, loads it, hooks the session start and end callbacks,
 * and emits the first funnel step. Each later Track call routes by TrackingCall.id to a per-event
 * method and then writes the store back to disk. Round totals, streaks, per-level stats, funnel
 * progress and daily online time live in TrackingServiceData, so they survive restarts. Level and
 * currency snapshots come from dispatching the gatherAppTrackingData signal, which fills an
 * AppTrackingData object when the signal is assigned.
 */
using Alsanor.Foundation.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Alsanor.Tracking;
using Alsanor.Utils;

namespace TorreDor
{
	/// <summary>
	/// Looks up SbsCoreService and FacebookService on the same GameObject in Awake. GetComponent
	/// returns null for a missing component, and AddServiceData checks both for null before using
	/// them.
	/// </summary>
	public class TrackingService : MonoBehaviour, ITrackingService
	{
		/// <summary>
		/// Awake joins this name with Application.persistentDataPath to get the file that backs the
		/// store.
		/// </summary>
		const string PERSISTENT_DATA_FILENAME = "trackingPersistentData";

		string _persistentDataPath;
		PersistentData<TrackingServiceData> _persistentData;

		/// <summary>
		/// _sessionStart and _sessionEnd bracket the current app session. OnSessionEnd measures the
		/// session duration from _sessionStart. OnSessionStart uses _sessionEnd to push _roundStart
		/// past any time the app spent suspended.
		/// </summary>
		DateTime _sessionStart;
		DateTime _sessionEnd;
		/// <summary>
		/// Snapshot taken in OnSessionStart. OnSessionEnd reads it to report the level at session
		/// start and the number of rounds played during the session.
		/// </summary>
		int _levelAtSessionStart;
		string _levelNameAtSessionStart = "";
		int _amountRoundsAtSessionStart;
		/// <summary>
		/// TrackRoundStart sets this value. TrackRoundEnd measures round duration from it, and
		/// RoundEnd measures same-day online minutes from it.
		/// </summary>
		DateTime _roundStart;
        private SbsCoreService _sbsCoreService;

		FacebookService _facebookService;
		ConfigService _configService;

		/// <summary>
		/// When null, payment data leaves out the reason key, common data falls back to an
		/// AppTrackingData with empty strings, and both session callbacks return early without
		/// adding anything.
		/// </summary>
		public GatherAppTrackingDataSignal gatherAppTrackingData { private get; set; }

        /// <summary>
        /// True once AddPayment has built up a positive lifetime total. Returns false before Awake
        /// has created the store.
        /// </summary>
        public bool playerIsBuyer {
            get {
	            return _persistentData != null && _persistentData.data.totalAmountSpent > 0f;
            }
        }

		public PersistentData<TrackingServiceData> persistentData {
			get {
				return _persistentData;
			}
		}

		public string socialId {
			set {
			}
		}

		/// <summary>
		/// Order matters here. Load has to run before the first Track, because TrackFunnel compares
		/// the step against the stored lastFunnelStep and Track writes the store back to disk
		/// afterwards.
		/// </summary>
		void Awake()
		{
			_persistentDataPath = Path.Combine(Application.persistentDataPath, PERSISTENT_DATA_FILENAME);
			_persistentData = new PersistentData<TrackingServiceData>(_persistentDataPath);

			_sbsCoreService = GetComponent<SbsCoreService>();
			_facebookService = GetComponent<FacebookService>();
			_configService = GetComponent<ConfigService>();

			// All three timestamps start at the current time. Durations computed before the first
			// session or round are therefore small, not measured from DateTime.MinValue. Because
			// _sessionEnd is stamped before _roundStart, the first OnSessionStart does not shift
			// _roundStart.
			_sessionStart = DateTime.UtcNow;
			_sessionEnd = DateTime.UtcNow;
			_roundStart = DateTime.UtcNow;

			_persistentData.Load();

			// These are plain assignments, so they replace any handler previously assigned on the
			// static Tracking class.
			Alsanor.Tracking.Tracking.onSessionEnd = OnSessionEnd;
			Alsanor.Tracking.Tracking.onSessionStart = OnSessionStart;

		    TrackingCall tcStartLoading = new TrackingCall();
		    tcStartLoading.id = TrackingCallId.Funnel;
		    tcStartLoading.funnelId = (int)TrackingFunnelId.start_loading;
		    tcStartLoading.funnelName = TrackingFunnelId.start_loading.ToString();

		    Track(tcStartLoading);
			
		}

		/// <summary>
		/// Builds the dictionary handed back to payment code; nothing is sent through
		/// Tracking.Track. It holds the signal's reason (only when the signal exists), the common
		/// data, the streak counters and the device identifier under "mid".
		/// </summary>
		public Dictionary<string, object> GetPaymentTrackingData()
		{
			var paymentDataTrackingDict = new Dictionary<string, object>();

			AppTrackingData appTracking = new AppTrackingData();
			appTracking.reason = "";
			appTracking.maxLevelName = "";
			if(gatherAppTrackingData != null)
			{
				gatherAppTrackingData.Dispatch(appTracking);
				paymentDataTrackingDict["reason"] = appTracking.reason;
			}

			AddCommonData(paymentDataTrackingDict, appTracking);
			AddStreakData(paymentDataTrackingDict);
			paymentDataTrackingDict["mid"] = Alsanor.DeviceInfo.DeviceId.uniqueIdentifier;

			return paymentDataTrackingDict;
		}

		/// <summary>
		/// Common data is added first, so the per-event methods can overwrite keys such as rlvl,
		/// rlvln and t_rounds with values they have just updated. An id with no case sends nothing,
		/// but the store is still written.
		/// </summary>
		public void Track(TrackingCall trackingCall)
		{
			var dict = new Dictionary<string, object>();

			AddCommonData(dict, trackingCall.appTracking, trackingCall);

			switch(trackingCall.id)
			{
				case TrackingCallId.StartOfRound:
					TrackRoundStart(dict, trackingCall);
					break;
				case TrackingCallId.EndOfRound:
				    // RoundEnd runs before TrackRoundEnd so that the daily counters AddSumikkoData
				    // reports (days, dmin, denergy) already include this round.
				    RoundEnd(trackingCall);
					TrackRoundEnd(dict, trackingCall);
					break;
				case TrackingCallId.Funnel:
					TrackFunnel(dict, trackingCall);
					break;
				case TrackingCallId.HardCurrencyTransaction:
					TrackHardCurrencyTransaction(dict, trackingCall);
					break;
				case TrackingCallId.Gacha:
					TrackGacha(dict, trackingCall);
					break;
				case TrackingCallId.Payment:
					TrackPayment(dict, trackingCall);
					break;
				case TrackingCallId.Boosts:
					TrackBoost(dict, trackingCall);
					break;
				case TrackingCallId.Mission:
					TrackMission(dict, trackingCall);
					break;
				case TrackingCallId.Force_Update:
					TrackForceUpdate(dict, trackingCall);
					break;
				case TrackingCallId.Puzzle:
					TrackPuzzle(dict, trackingCall);
					break;
				case TrackingCallId.SOCIAL:
					TrackSocial(dict, trackingCall);
					break;
                case TrackingCallId.Change_Lang:
                    TrackChangeLang(dict, trackingCall);
                    break;
			}
			// Persists whatever the handler changed, such as the funnel step, round totals,
			// streaks or per-level stats.
			_persistentData.Write();
		}
        /// <summary>
        /// Sends the language switch as "slang", with the previous and new values taken from
        /// trackLangData.
        /// </summary>
        public void TrackChangeLang(Dictionary<string, object> dict, TrackingCall trackingCall)
        {
            dict["from"] = trackingCall.trackLangData.frm;
            dict["to"] = trackingCall.trackLangData.to;
            Alsanor.Tracking.Tracking.Track("slang", dict);
        }
        public void TrackSocial(Dictionary<string, object> dict, TrackingCall trackingCall)
        {
            dict["type"] = trackingCall.trackSocialData.type;
            Alsanor.Tracking.Tracking.Track("social", dict);
        }
        /// <summary>
        /// Sends the force-update prompt as "forceUp". It copies the minimum version, the current
        /// version and the channel from trackForceUpdateData.
        /// </summary>
        public void TrackForceUpdate(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			dict["minVer"] = trackingCall.trackForceUpdateData.mini_version;
			dict["ver"] = trackingCall.trackForceUpdateData.version;
			dict["chanel"] = trackingCall.trackForceUpdateData.channel_id;
			Alsanor.Tracking.Tracking.Track("forceUp", dict);
		}
		/// <summary>
		/// Adds the stored onlineDays counter next to the mission fields. The "lvl" key here
		/// replaces the maxLevel that AddCommonData wrote.
		/// </summary>
		public void TrackMission(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			dict["misid"] = trackingCall.trackMissionData.mission_id;
			dict["days"] = _persistentData.data.onlineDays;
			dict["am"] = trackingCall.trackMissionData.action_made;
			dict["lvl"] = trackingCall.trackMissionData.lvl;
			dict["mitp"] = trackingCall.trackMissionData.mission_type;
			Alsanor.Tracking.Tracking.Track("missions", dict);
		}
		/// <summary>
		/// Sends boost actions as "boosts" with the action, the boost name, the price and the
		/// currency type.
		/// </summary>
		public void TrackBoost(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
            dict["am"] = trackingCall.trackBoostData.action_made;
            dict["bn"] = trackingCall.trackBoostData.boost_name;
            dict["price"] = trackingCall.trackBoostData.price;
            dict["ct"] = trackingCall.trackBoostData.currency_type;
			Alsanor.Tracking.Tracking.Track("boosts", dict);
		}
	
		/// <summary>
		/// gnum reads gachaOpenNum from the store. OnSessionStart resets that value to 0 when the
		/// date has moved past lastPlayDateTime.
		/// </summary>
		public void TrackGacha(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			dict["ptype"] = trackingCall.trackGachaData.gachaType;
			dict["price"] = trackingCall.trackGachaData.price;
			dict["ith"] = trackingCall.trackGachaData.themeName;
            dict["gpr"] = trackingCall.trackGachaData.gatchProgess;
            dict["in"] = trackingCall.trackGachaData.itemName;
            dict["it"] = trackingCall.trackGachaData.itemType;
            dict["wsrc"] = trackingCall.trackGachaData.wSource;
            dict["rs"] = trackingCall.trackGachaData.rareStatus;
            dict["gnum"] = _persistentData.data.gachaOpenNum;
            dict["ticket"] = trackingCall.trackGachaData.gachaTicketNum;
			Alsanor.Tracking.Tracking.Track("gtch", dict);
		}
		public void TrackPuzzle(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			dict["picId"] = trackingCall.trackPuzzleData.picId;
			Alsanor.Tracking.Tracking.Track("puzzle", dict);
		}

		/// <summary>
		/// Sends one step of a payment flow as "payment_details", copying the step, order id, error
		/// code and message, and reason from trackPaymentData.
		/// </summary>
		public void TrackPayment(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			dict["step"] = trackingCall.trackPaymentData.step;
			dict["st1"] = trackingCall.trackPaymentData.st1;
			dict["order_id"] = trackingCall.trackPaymentData.order_id;
			dict["ec"] = trackingCall.trackPaymentData.ec;
			dict["em"] = trackingCall.trackPaymentData.em;
			dict["reason"] = trackingCall.trackPaymentData.reason;
			Alsanor.Tracking.Tracking.Track("payment_details", dict);
		}


		/// <summary>
		/// Adds "type" to the caller's dictionary, or to a new one when the argument is null, and
		/// then adds common data. Any caller key with the same name as a common key is overwritten
		/// before "event" is sent.
		/// </summary>
		public void TrackEvent(string eventType, Dictionary<string, object> dict = null)
		{
			if (dict == null) { dict = new Dictionary<string, object>(); }

			dict["type"] = eventType;

			GatherCommonData(dict);

			Alsanor.Tracking.Tracking.Track("event", dict);
		}

		public void TrackFacebookGeneral(string type)
		{
			var dict = GetFacebookBaseTrackingData();
			dict["type"]= type;
			Alsanor.Tracking.Tracking.Track("facebook", dict);
		}

		/// <summary>
		/// The request id is parsed into a long. A non-numeric id is sent as 0, while the receiver
		/// list stays a raw string.
		/// </summary>
		public void TrackFacebookRequestsSend(string type, string receiverFbIds, string requestId, int amountInBatch)
		{
			var dict = GetFacebookBaseTrackingData();

			dict["type"] = type;
			dict["request_id"] = SafeParseInt(requestId);
			dict["receivers"] = receiverFbIds;
			dict["num_sent"] = amountInBatch;
			Alsanor.Tracking.Tracking.Track("rqs", dict);
		}

		/// <summary>
		/// Request ids can carry an underscore suffix: for "123_456" only 123 is kept. A null
		/// requestId makes Split throw. The empty catch then leaves request_id at 0, and the sender
		/// id is parsed the same way.
		/// </summary>
		public void TrackFacebookRequestsResponse(string type, string senderFbId, string requestId)
		{
			var dict = GetFacebookBaseTrackingData();

			dict["type"] = type;
			dict["sender"] = SafeParseInt(senderFbId);
			long requestIDLong = 0;
			try
			{
				requestIDLong = SafeParseInt(requestId.Split('_')[0]);
			}
			catch{}
			dict["request_id"] = requestIDLong;
			Alsanor.Tracking.Tracking.Track("rqr", dict);
		}

		/// <summary>
		/// Adds to the lifetime total and writes at once, so the amount survives even if no Track
		/// call follows. The total feeds pay_pit and playerIsBuyer.
		/// </summary>
		public void AddPayment(float amountSpent)
		{
			_persistentData.data.totalAmountSpent += amountSpent; 
			_persistentData.Write(); 
		}

		#region private methods

		Dictionary<string, object> GetFacebookBaseTrackingData()
		{
			var dict = new Dictionary<string, object>();

			GatherCommonData(dict);

			return dict;
		}

		/// <summary>
		/// Starts from empty strings, so a listener that fills nothing still gives non-null level
		/// names. When no signal is assigned, the numeric fields keep their defaults.
		/// </summary>
		void GatherCommonData(Dictionary<string, object> dict)
		{
			AppTrackingData appTracking = new AppTrackingData();
			appTracking.reason = "";
			appTracking.maxLevelName = "";
			if(gatherAppTrackingData != null)
			{
				gatherAppTrackingData.Dispatch(appTracking);
			}

			AddCommonData(dict, appTracking);
		}

		// track which SBS and FB User id comes with every track event for better mapping
		void AddCommonData(Dictionary<String, object> dict, AppTrackingData appTracking, TrackingCall trackCall = null)
		{
			try
			{
                if (appTracking != null)
                {
                    dict["cvn"] = appTracking.configVersion;
                    dict["lvl"] = appTracking.maxLevel;
                    dict["lvln"] = appTracking.maxLevelName;
                    dict["energy"] = appTracking.lives;
                    dict["hac"] = appTracking.currency;
                    dict["soc"] = appTracking.softCurrency;
                    dict["gtchtick"] = appTracking.gacha_ticket;
                    dict["fp"] = appTracking.fp;
                }

                if (_persistentData.data != null)
                {
                    dict["age"] = _persistentData.data.age;
                    dict["rlvl"] = _persistentData.data.lastLevelPlayed;
                    dict["rlvln"] = _persistentData.data.lastLevelPlayedName;
                    dict["t_rounds"] = _persistentData.data.roundsPlayed;
                    dict["tw_rounds"] = _persistentData.data.roundsWon;
                    dict["tl_rounds"] = _persistentData.data.roundsLost;
                    dict["pay_pit"] = _persistentData.data.totalAmountSpent;
                }

                if(trackCall != null)
                {
                    dict["fcount"] = trackCall.frinedCount;
                    dict["icount"] = trackCall.inviteFriendCount;
                }

                // Runs before the facebookUserId assignment below, so an id refreshed from a
                // logged-in Facebook session is pushed to Tracking in the same call.
                AddServiceData(dict);

                if (_persistentData.data != null)
                {
                    // Keeps the stored id on the static Tracking class, so events still carry the
                    // last known Facebook id while the user is logged out.
                    Alsanor.Tracking.Tracking.facebookUserId = _persistentData.data.fbId;
                }
			}
			catch(Exception)
			{
				Log.Error("TrackingService AddCommonData null Exceptioin","appTracking is null? " + (appTracking == null).ToString() + "   _persistantData is null?  " + (_persistentData == null).ToString());
			}

		}

		private void AddServiceData(Dictionary<string, object> dict)
		{
			// sbsuserid is added only while SBS authentication is in the Authenticated state.
			// Otherwise the key is absent rather than empty.
			if(_sbsCoreService != null&&_sbsCoreService.state == AuthState.Authenticated)
			{
				dict["sbsuserid"] = Alsanor.Services.SBS.Authentication.GetUserContext().user_id;
			}

			if(_facebookService != null&&_facebookService.state == FacebookState.LoggedIn)
			{
				// The id is only changed in memory. It reaches disk on the next Write, such as the
				// one at the end of Track.
				_persistentData.data.fbId = _facebookService.userId;
			}
		}

		/// <summary>
		/// tqfstreak counts losses and all quits. tfstreak counts losses and only the quits made
		/// after at least one move. A win resets both and extends twstreak.
		/// </summary>
		void AddStreakData(Dictionary<String, object> dict)
		{
			dict["tqfstreak"] = _persistentData.data.failStreak;
			dict["tfstreak"] = _persistentData.data.reducedFailStreak;
			dict["twstreak"] = _persistentData.data.winStreak;
		}

		/// <summary>
		/// TryParse sets the out value to 0 on failure. Null, empty, non-numeric or out-of-range
		/// text therefore gives 0 instead of throwing.
		/// </summary>
		long SafeParseInt(string number)
		{
			long value;
			long.TryParse(number, out value);

			return value;
		}

		/// <summary>
		/// Starts a round: it creates a 32-hex-digit round id ("N" format), raises the total and
		/// per-level round counts, and records the level. TrackRoundEnd reads the id and
		/// _roundStart, so it depends on this call happening first. An exception is logged, and
		/// "sor" is not sent if the exception happens before Track.
		/// </summary>
		void TrackRoundStart(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			try
			{
				_roundStart = Alsanor.ThreadSafe.Time.UtcNow();

				_persistentData.data.roundId = Guid.NewGuid().ToString ("N");
				dict["round_id"] = _persistentData.data.roundId;
				_persistentData.data.roundsPlayed += 1;
				dict["t_rounds"] = _persistentData.data.roundsPlayed;

				// Per-level stats are keyed by currentLevelName, not by the numeric level.
				TrackingServiceData.LevelData levelData = GetCurrentLevelData(trackingCall);
				levelData.roundsPlayed += 1;
				dict["rlvl_rounds"] = levelData.roundsPlayed;
				// qfwin counts every failed round before the level's first win, and fwin leaves
				// out quits made with no move. For example, 3 losses and 1 zero-move quit give
				// defeatsUntilWin 4 and earlyQuitsUntilWin 1, so qfwin is 4 and fwin is 3.
				dict["qfwin"] = levelData.defeatsUntilWin;
				dict["fwin"] = levelData.defeatsUntilWin-levelData.earlyQuitsUntilWin;
			
				// Overwrites the rlvl and rlvln that AddCommonData wrote from the previous round
				// with this round's level.
				_persistentData.data.lastLevelPlayed = trackingCall.currentLevel;
				_persistentData.data.lastLevelPlayedName = trackingCall.currentLevelName;
				dict["rlvl"] = _persistentData.data.lastLevelPlayed;
				dict["rlvln"] = _persistentData.data.lastLevelPlayedName ;

                dict["pcf"] = trackingCall.prechargeFriends;

				AddStreakData(dict);
				Alsanor.Tracking.Tracking.Track("sor", dict);

				var dictEvent = new Dictionary<string, object>();
				dictEvent["level"] = trackingCall.currentLevel.ToString();
				dictEvent["avatarID"] = trackingCall.avatarID.ToString();
				dictEvent["miniID"] = trackingCall.miniID.ToString();
				var preBoostWords = "pre_buff_";
				for (int i = 0; i < trackingCall.preStageItemID.Length; i++)
				{
					dictEvent[preBoostWords + i] = trackingCall.preStageItemID[i].ToString();
				}

			}
			catch(Exception e)
			{
				Log.Error("TrackingService TrackRoundStart Exception", e.ToString());
			}
		}

		/// <summary>
		/// Closes a round and reports result codes 0 for lost, 1 for won and 2 for quit. Any other
		/// Result value changes no counters and reports 0. Exceptions are logged, and "eor" is
		/// skipped if one happens before Track.
		/// </summary>
		void TrackRoundEnd(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			try
			{
				dict["round_id"] = _persistentData.data.roundId;
				// Whole seconds since _roundStart, truncated: a round started at 10:00:00 and
				// ended at 10:02:30 reports 150. OnSessionStart shifts _roundStart, so time spent
				// suspended is not counted.
				int duration = (int)Alsanor.ThreadSafe.Time.UtcNow().Subtract(_roundStart).TotalSeconds;
				dict["duration"] = duration;
				dict["mmove"] = trackingCall.maxMoves;
				dict["move"] = trackingCall.moves;
				dict["score"] = trackingCall.score;
				dict["stars"] = trackingCall.stars;

				TrackingServiceData.LevelData levelData = GetCurrentLevelData(trackingCall);

				int result = 0;
				switch(trackingCall.result)
				{
				case RoundStats.Result.Lost:
					_persistentData.data.failStreak += 1;
					_persistentData.data.reducedFailStreak += 1;
					_persistentData.data.winStreak = 0;
					_persistentData.data.roundsLost += 1;

					// defeatsUntilWin stops growing once the level has one win, so it keeps the
					// count of failures before the first win.
					if(levelData.roundsWon<1)
					{
						levelData.defeatsUntilWin += 1;
					}
					// defeatBeforeBuy counts failures only while buyExtraMoveTimes is zero or less
					// for this level.
					if(levelData.buyExtraMoveTimes <= 0)
					{
						levelData.defeatBeforeBuy += 1;
					}

					result = 0;
					break;

				case RoundStats.Result.Won:
					_persistentData.data.failStreak = 0;
					_persistentData.data.winStreak += 1;
					_persistentData.data.reducedFailStreak = 0;
					_persistentData.data.roundsWon += 1;
					levelData.roundsWon += 1;
					result = 1;
					break;

				// A quit always extends failStreak and breaks winStreak. It counts as a loss
				// (roundsLost and reducedFailStreak) only if at least one move was made. A
				// zero-move quit before the first win is counted as an early quit instead.
				case RoundStats.Result.Quit:
					_persistentData.data.failStreak += 1;
					if(levelData.roundsWon<1)
					{
						levelData.defeatsUntilWin += 1;
					}

					if(trackingCall.moves > 0)
					{
						_persistentData.data.reducedFailStreak += 1;
						_persistentData.data.roundsLost += 1;
					}
					else if(levelData.roundsWon<1)
					{
						levelData.earlyQuitsUntilWin += 1;
					}

					if(levelData.buyExtraMoveTimes <= 0)
					{
						levelData.defeatBeforeBuy += 1;
					}

					_persistentData.data.winStreak = 0;
					result = 2;
					break;
				}

				AddStreakData(dict);
				dict["tw_rounds"] =_persistentData.data.roundsWon;
				dict["tl_rounds"] =_persistentData.data.roundsLost;
				dict["outcome"] = result;
				// Reports the per-level round count that TrackRoundStart incremented; this method
				// does not increment it again.
				dict["rlvl_rounds"] = levelData.roundsPlayed;
				dict["rlvl_wrounds"] = levelData.roundsWon;
				dict["qfwin"] = levelData.defeatsUntilWin;
				dict["fwin"] = levelData.defeatsUntilWin-levelData.earlyQuitsUntilWin;
				dict["mobj"] = trackingCall.objectiveItemsRequired;
				dict["obj"] = trackingCall.objectiveItemsCollected;
				dict["pms"] = trackingCall.extraMovesBought;
				dict["sms"] = trackingCall.superMovesBought;
				dict["sswap"] = trackingCall.singleMovesCreated;
				dict["bswap"] = trackingCall.doubleMovesCreated;
				dict["m5"] = trackingCall.bulletsCreated;
				dict["m6"] = trackingCall.bombsCreated;
				dict["m7"] = trackingCall.rainbowsCreated;
				dict["mug"] = trackingCall.supersMerged;
				dict["cu"] = trackingCall.companionUsed;
				dict["rcc"] = trackingCall.movesCompanionCharged;
				dict["rcu"] = trackingCall.averageAmountMovesBeforeCompanion;
				dict["pcu"] = trackingCall.possibleAmountCompanionCharges;
				dict["pma"] = trackingCall.possibleMovesStats.mean;
				dict["pmmed"] = trackingCall.possibleMovesStats.median;
				dict["pmmin"] = trackingCall.possibleMovesStats.min;
				dict["pmmax"] = trackingCall.possibleMovesStats.max;
				dict["pcf"] = trackingCall.prechargeFriends;
				dict["bonus_name"] = trackingCall.bonus_name;
				AddBoostUsageData(dict, trackingCall);
				AddSumikkoData(dict, trackingCall);

				Alsanor.Tracking.Tracking.Track("eor", dict);

				var dictEvent = new Dictionary<string, object>() {
                { "level", trackingCall.currentLevel.ToString() },
                { "win",  trackingCall.result.ToString()},
                { "score",  trackingCall.score.ToString()},
                { "stars",  trackingCall.stars.ToString() },
                { "maxMoves", trackingCall.maxMoves.ToString() },
				{"useMoves",trackingCall.moves.ToString()},
				{"comSkillNum",trackingCall.skill_times.ToString()},
				{"objectiveCollect",trackingCall.objectiveItemsCollected.ToString()},
				{"objectiveRequired",trackingCall.objectiveItemsRequired.ToString()},
                { "is_luckbonus",trackingCall.isGoldBonus.ToString()},
            };
			}
			catch(Exception e)
			{
				Log.Error("TrackingService TrackRoundEnd Exception", e.ToString());
			}
		}

		/// <summary>
		/// psi_ keys use the array index, while imini_ keys use the id value itself. For allMiniID
		/// {4, 9} this gives imini_4=4 and imini_9=9, and duplicate ids collapse into one key.
		/// </summary>
		private void AddSumikkoData(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			dict["allstars"] = trackingCall.allStars;
			dict["alldia"] = trackingCall.allDiamonds;
			dict["allcoin"] = trackingCall.allCoins;
			dict["mdaily"] = trackingCall.dailyMissionNum;
			dict["mnormal"] = trackingCall.normalMissionNum;
			dict["allItems"] = trackingCall.allAvatarItemNum;

			var preBoostWords = "psi_";
			for (int i = 0; i < trackingCall.preStageItemID.Length; i++)
			{
				dict[preBoostWords + i] = trackingCall.preStageItemID[i];
			}

			var miniWords = "imini_";
			for (int i = 0; i < trackingCall.allMiniID.Length; i++)
			{
				int id = trackingCall.allMiniID[i];
				dict[miniWords + id] = id;
			}
			dict["nmini"] = trackingCall.allMiniNum;
			dict["days"] = _persistentData.data.onlineDays;
			dict["dmin"] = _persistentData.data.onlineMinutesOfDay;
			dict["denergy"] = _persistentData.data.energyOfDay;
			dict["skill"] = trackingCall.companionSkill;
			dict["lubonus"] = trackingCall.lucky_bonus;
			dict["gbonus"] = trackingCall.isGoldBonus;
			dict["charid"] = trackingCall.avatarID;
			dict["skltms"] = trackingCall.skill_times;
			dict["minid"] = trackingCall.miniID;
			dict["saveVer"] = trackingCall.saveVer.ToString();
			// con0 to con2 are always present. Missing slots are padded with 0, and entries after
			// the third are ignored. For itemIDofAvatar [7] this gives con0=7, con1=0 and con2=0.
			var n = 0;
			for (int i = 0; i < 3; i++)
			{
				n = 0;
				if (i < trackingCall.itemIDofAvatar.Length)
				{
					n = trackingCall.itemIDofAvatar[i];
				}
				dict["con" + i] = n;
			}
		}

		/// <summary>
		/// The three arrays are matched by index: ib_ct, ib_ct_p and TileClear share index 0, and
		/// so on. They must stay in the same order. TryGetValue leaves 0 for a boost that is
		/// missing from the dictionary, so unused boosts report 0.
		/// </summary>
		void AddBoostUsageData(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			string[] usageTrackingKey = new string[] {"ib_ct","ib_hs","ib_is"};
			string[] usageTrackingPurchasedKey = new string[] {"ib_ct_p","ib_hs_p","ib_is_p"};

			BoostType[] boostType = new BoostType[] {BoostType.TileClear, BoostType.Hailstorm, BoostType.ItemSwap};

			for (int i = 0; i < usageTrackingKey.Length && i < boostType.Length; i++)
			{
				Int32 used = 0;
				trackingCall.boostsUsed.TryGetValue(boostType[i], out used);
				dict[usageTrackingKey[i]] = used;
				
				used = 0;
				trackingCall.purchasedBoostsUsed.TryGetValue(boostType[i], out used);
				dict[usageTrackingPurchasedKey[i]] = used;
			}
		}

		/// <summary>
		/// The first lookup of an id creates and stores an empty LevelData, so calling this method
		/// adds the key. The key is written to disk at the next Write. Returns null when no data is
		/// loaded.
		/// </summary>
		public TrackingServiceData.LevelData GetCurrentLevelDataByLevelId(string levelId)
		{
			if (_persistentData.data == null)
				return null;

			TrackingServiceData.LevelData levelData;
			if(!_persistentData.data.levelData.TryGetValue(levelId, out levelData))
			{
				_persistentData.data.levelData[levelId] = levelData = new TrackingServiceData.LevelData();
			}

			return levelData;
		}

		/// <summary>
		/// Does the same lookup-or-create by currentLevelName. A null name makes the dictionary
		/// throw ArgumentNullException, which the round methods catch and log.
		/// </summary>
		TrackingServiceData.LevelData GetCurrentLevelData(TrackingCall trackingCall)
		{
			string levelString = trackingCall.currentLevelName;
				
			if (_persistentData.data == null)
				return null;

			TrackingServiceData.LevelData levelData;
			if(!_persistentData.data.levelData.TryGetValue(levelString, out levelData))
			{
				_persistentData.data.levelData[levelString] = levelData = new TrackingServiceData.LevelData();
			}

			return levelData;
		}


        /// <summary>
        /// Adds common data to the dictionary Tracking supplies. Returns false when no signal is
        /// assigned or an exception occurs, and true otherwise.
        /// </summary>
        private bool OnSessionStart(Dictionary<string, object> data)
        {
	        try
	        {
	            if (gatherAppTrackingData == null)
	                return false;

		        Log.Info("TRACKING SERVICE : ON SESSION START");

		        _sessionStart = Alsanor.ThreadSafe.Time.UtcNow();

                // If the app was suspended after a round began, _roundStart is moved forward by
                // the gap. For example, a round starts at 10:00, the session ends at 10:05 and
                // resumes at 10:20: _roundStart becomes 10:15, so an end at 10:25 reports 600
                // seconds instead of 1500.
                if (DateTime.Compare(_sessionEnd, _roundStart) > 0)
                    _roundStart = _roundStart.Add(Alsanor.ThreadSafe.Time.UtcNow().Subtract(_sessionEnd));

                AppTrackingData appTracking = new AppTrackingData();
                appTracking.reason = "";
                appTracking.maxLevelName = "";
                gatherAppTrackingData.Dispatch(appTracking);

	            AddCommonData(data, appTracking);

	            _levelAtSessionStart = appTracking.maxLevel;
	            _levelNameAtSessionStart = appTracking.maxLevelName;
                _amountRoundsAtSessionStart = _persistentData.data.roundsPlayed;

                DateTime now = DateTime.UtcNow;
                DateTime lastPlayDateTime = _persistentData.data.lastPlayDateTime;
                // Counts as a new day when any of year, month or day is larger, using UTC.
                // lastPlayDateTime only advances in RoundEnd, so each session start on a new day
                // resets the count until a round finishes.
                if (now.Year > lastPlayDateTime.Year || now.Month > lastPlayDateTime.Month || now.Day > lastPlayDateTime.Day)
                {
	                _persistentData.data.gachaOpenNum = 0;
                }

            }
	        catch (Exception e) {
		        Log.Error("TrackingService OnSessionStart Exception", e.ToString());
		        return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the session duration, the rounds played this session and the starting level, then
        /// common and streak data. _sessionEnd is stamped last for OnSessionStart's gap check.
        /// Exceptions are ignored, and in that case _sessionEnd keeps its earlier value.
        /// </summary>
        void OnSessionEnd(Dictionary<string, object> data)
        {
	        try
	        {
	            if (gatherAppTrackingData == null)
	                return;

		        Log.Info("TRACKING SERVICE : ON SESSION END");

		        int duration = (int) ((TimeSpan) Alsanor.ThreadSafe.Time.UtcNow().Subtract(_sessionStart)).TotalSeconds;
		        data["duration"] = duration;
		        // Rounds played during this session: 40 at session start and 45 now reports 5.
		        data["rounds"] = _persistentData.data.roundsPlayed - _amountRoundsAtSessionStart;
		        data["startlvl"] = _levelAtSessionStart;
		        data["startlvln"] = _levelNameAtSessionStart;

		        AppTrackingData appTracking = new AppTrackingData();
		        appTracking.reason = "";
		        appTracking.maxLevelName = "";
		        gatherAppTrackingData.Dispatch(appTracking);

	            AddCommonData(data, appTracking);
	            AddStreakData(data);

	            _sessionEnd = Alsanor.ThreadSafe.Time.UtcNow();
            }
	        catch (Exception) {

            }


        }

		/// <summary>
		/// Sends only steps that are not below the last stored step. With lastFunnelStep at 3, step
		/// 2 is dropped, step 3 is sent again, and step 5 is sent and stored. The initial value of
		/// -1 lets any non-negative first step through.
		/// </summary>
		void TrackFunnel(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
            if (_persistentData.data == null || trackingCall.funnelId < _persistentData.data.lastFunnelStep)
	            return;

	        _persistentData.data.lastFunnelStep = trackingCall.funnelId;

			dict["step_number"] = trackingCall.funnelId;
			dict["step_description"] = trackingCall.funnelName;
			Alsanor.Tracking.Tracking.Track("funnel", dict);

			var dictEvent = new Dictionary<string, object>
			{
				{ "step_description", trackingCall.funnelName }
			};
		}

		/// <summary>
		/// Returns with an error log when transactionData is null. num_round is added only when
		/// itemsBought holds the item. pdone is the objective progress as a percentage, for example
		/// 7 of 20 gives 35, and the greater-than-zero check avoids dividing by zero.
		/// </summary>
		void TrackHardCurrencyTransaction(Dictionary<string, object> dict, TrackingCall trackingCall)
		{
			if(trackingCall.transactionData == null)
			{
				Log.Error("TrackingCall.transactionData == null", "");
				return;
			}

			TrackCurrencyTransaction.TransactionData data = trackingCall.transactionData;

			dict["type"] = data.type;
			dict["amb"] = data.amountBought;
			dict["ams"] = data.amountSpent;
			dict["item"] = data.item;
			dict["abb"] = data.amountBeforeBuying;

			if(trackingCall.itemsBought.ContainsKey(data.item))
			{
				dict["num_round"] = trackingCall.itemsBought[data.item];
			}

			if(trackingCall.objectiveItemsRequired > 0)
			{
				dict["pdone"] = trackingCall.objectiveItemsCollected*100/trackingCall.objectiveItemsRequired;
			}
			AddStreakData(dict);
			Alsanor.Tracking.Tracking.Track("hact", dict);
		}

	    /// <summary>
	    /// Updates the daily counters. On a new UTC day it resets the energy to this round's cost
	    /// and the minutes to the time since session start, adds one to onlineDays and stamps
	    /// lastPlayDateTime. On the same day it adds this round's energy and its whole minutes, so
	    /// a 90-second round adds 1. Exceptions are ignored.
	    /// </summary>
	    void RoundEnd(TrackingCall trackingCall) {
	        try
	        {
	            DateTime now = DateTime.UtcNow;
	            DateTime lastPlayDateTime = _persistentData.data.lastPlayDateTime;
                if (now.Year > lastPlayDateTime.Year || now.Month > lastPlayDateTime.Month || now.Day > lastPlayDateTime.Day)
                {
                    TimeSpan totalOnlineTime = DateTime.UtcNow.Subtract(_sessionStart);
                    _persistentData.data.energyOfDay = trackingCall.energyCost;
                    _persistentData.data.onlineMinutesOfDay = (int)totalOnlineTime.TotalMinutes;
                    ++_persistentData.data.onlineDays;
                    _persistentData.data.lastPlayDateTime = DateTime.UtcNow;
                }
                else
                {
                    int totalOnlineMinutes = (int)Alsanor.ThreadSafe.Time.UtcNow().Subtract(_roundStart).TotalMinutes;
                    _persistentData.data.energyOfDay += trackingCall.energyCost;
                    _persistentData.data.onlineMinutesOfDay += totalOnlineMinutes;
                }
            }
	        catch (Exception) {

            }


	        
	    }
		#endregion

		}
		/// <summary>
		/// State saved through PersistentData. It holds lifetime round totals, streaks, per-level
		/// stats, funnel progress, the payment total and daily online counters.
		/// </summary>
		public class TrackingServiceData
		{
			public DateTime installDateTime { get; set; }
			public int lastLevelPlayed { get; set; }
			public string lastLevelPlayedName { get; set; }
			public int roundsPlayed { get; set; }
			public int roundsWon { get; set; }
			public int roundsLost { get; set; }
			public int failStreak { get; set; }
			public int reducedFailStreak { get; set; }
			public int winStreak { get; set; }
			/// <summary>
			/// age is skipped in both JSON directions and is computed on every read as whole
			/// seconds since installDateTime. An install two hours ago gives 7200.
			/// </summary>
			[LitJson.JsonIgnore(LitJson.JsonIgnoreWhen.Serializing | LitJson.JsonIgnoreWhen.Deserializing)]
			public int age { get {return (int) (DateTime.UtcNow - installDateTime).TotalSeconds; } }

			public string roundId { get; set; }
			public Dictionary<string, LevelData> levelData { get; set; }
			public int lastFunnelStep { get; set; }

			public string fbId { get; set; }
            public float totalAmountSpent { get; set; }

			public DateTime lastPlayDateTime { get; set; }
			public int onlineDays { get; set; }
			public int onlineMinutesOfDay { get; set; }
            public int energyOfDay { get; set; }
            public int gachaOpenNum { get; set; }
            
			/// <summary>
			/// Per-level counters, stored in levelData under the level name.
			/// </summary>
			public class LevelData
			{
				public int roundsPlayed { get; set; }
				public int defeatsUntilWin { get; set; }
				public int earlyQuitsUntilWin { get; set; }
				public int roundsWon { get; set; }
				
				public int defeatBeforeBuy { get; set; }
				public int buyExtraMoveTimes { get; set; }
			}

			/// <summary>
			/// lastFunnelStep starts at -1 so the first funnel step is accepted. A fresh roundId
			/// gives TrackRoundEnd an id even if no round was started. lastPlayDateTime set to now
			/// means the install day does not count as a new day in RoundEnd.
			/// </summary>
			public TrackingServiceData()
			{
				installDateTime = DateTime.UtcNow;
				lastLevelPlayed = 0;
				lastLevelPlayedName = "";
				roundsPlayed = 0;
				roundsWon = 0;
				roundsLost = 0;
				failStreak = 0;
				reducedFailStreak = 0;
				winStreak = 0;
				roundId = Guid.NewGuid().ToString ("N");
				levelData = new Dictionary<string, LevelData>();
				lastFunnelStep = -1;
				fbId = "";
                totalAmountSpent = 0f;
				lastPlayDateTime = DateTime.UtcNow;
			}
		}
	}
