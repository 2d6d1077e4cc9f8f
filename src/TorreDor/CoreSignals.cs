/*
 * Declares most of the game's StrangeIoC signal types, covering tracking, the game lifecycle from
 * start through pause, resume, cancel and end, purchases, score and objective updates, user
 * saving, gacha, mail, the world map and mission refreshes. None of the classes adds members. Each
 * type exists so that injection binds listeners to exactly one event, and its generic arguments
 * fix the payload a Dispatch must supply, in order. Several payloads include a System.Action, so
 * listeners receive a callback along with the data.
 */
using strange.extensions.signal.impl;
using System.Collections.Generic;

namespace TorreDor
{
	public class ExecuteGMCommandSignal : Signal {}
	public class HandleGiveUpSignal : Signal {}
	/// <summary>
	/// Payload order is the level, then the objective progress list, then a ReturnValue of string,
	/// and listeners must declare their parameters in the same order.
	/// </summary>
	public class LevelToObjectivesSignal : Signal<ILevel, IList<ObjectiveProgress>, ReturnValue<string>> {}
	
	//Sync the config data from server
	public class SyncConfigSignal : Signal<float, System.Action> {}

	//Sync the user data from server
	public class SyncUserSignal : Signal<float, System.Action> {}

	//fb login ok event
	public class FBLoginOKSignal : Signal {}

	public class TrackSignal : Signal<TrackingCallId> {}
	public class TrackFunnelSignal : Signal<int, string> {}
	public class QuitGameSignal : Signal<string> {}

	/// <summary>
	/// Calls all listeners to give them the chance to set AppTrackingData
	/// </summary>
	public class GatherAppTrackingDataSignal : Signal<AppTrackingData> {
	}

	/// <summary>
	/// Each Track signal here carries one data object whose type is nested in its matching tracking
	/// class, so a new tracked field means changing that nested type, not the signal.
	/// </summary>
	public class TrackCurrencyTransactionSignal : Signal<TrackCurrencyTransaction.TransactionData> {}
	public class TrackPuzzleSignal : Signal<TrackPuzzle.TrackPuzzleData> {}
	public class TrackBoostSignal : Signal<TrackBoosts.TrackBoostData> {}
	public class TrackMissionSignal : Signal<TrackMission.TrackMissionData> {}
	public class TrackLangSignal : Signal<TrackChangeLan.TrackChangLangData> {}
	public class TrackSocialSignal : Signal<TrackSocial.TrackSocialData> {}
	public class TrackForceUpdateSignal : Signal<TrackForceUpdate.TrackForceUpdateData> {}
	/// <summary>
	/// Same payload type as TrackBoostSignal but a separate class, so listeners bound to one are
	/// not called when the other is dispatched.
	/// </summary>
	public class TrackBoostSignalCrossContex : Signal<TrackBoosts.TrackBoostData> {}

	public class TrackPaymentSignal : Signal<TrackPayment.TrackPaymentData> {}

	public class SetNotificationsSignal : Signal {}


	public class RedirectToUpdateSiteSignal : Signal {}

	public class AddNewLevelSignal : Signal<int> {}
	public class CloneLevelSignal : Signal<int> {}
	public class BuyExtraMovesSignal : Signal<bool> {}
    public class BuyExtraMovesSuperSignal : Signal {}
    public class BuyClimberContinueOKSignal : Signal {}
    public class BuyExtraMovesOKSignal : Signal {}
    public class BuyClimberContinueSignal : Signal<bool> {}
	/// <summary>
	/// Carries an int and then a bool.
	/// </summary>
	public class BuyBoostsSignal : Signal<int, bool> {}
    public class LuckyBonusResultSignal : Signal<Custem_Level_Item> {}

    /// <summary>
    /// Carries a callback first and a message string second.
    /// </summary>
    public class ServerCommunicationErrorSignal : Signal<System.Action, string> { }
    public class ServerCommunicationSignal : Signal<bool> { }

    public class TrackGachaSignal : Signal<TrackGacha.TrackGachaData> {}

    public class RefreshFromConfigSignal : Signal {}
	public class CheckLevelsForSanitySignal : Signal {}

	public class StartGameSignal : Signal {}
	public class PlayUIAnimationSignal : Signal<UIAnimationID>{}
    //even flow sometime need be delay,then not effect animation play.
    public class DelayScreenFlow : Signal<string> { }
    public class ResumeGameSignal : Signal {}
    //after animation finish play
    public class PostResumeGameSignal : Signal { }
    public class ResumeGameSafelySignal : Signal {}

    public class CancelGameSignal : Signal {}
    public class RestartLevelSignal : Signal<string> {}
	public class PauseGameSignal : Signal {}
	public class RemoveGameSignal : Signal {}

	public class GameLoadedSignal : Signal {}
	public class AutoTestStartLevelSignal : Signal<int> {}
	public class GameStartedSignal : Signal {}
	public class InitBlockEdgeSignal : Signal {}
	public class AddBlockEdgeEditorSignal : Signal<int, string> {}
	public class InitGameViews : Signal {}
	/// <summary>
	/// Carries no level number; BackgroundMediator reads the current index from its injected level
	/// list when this fires.
	/// </summary>
	public class CurrentLevelIndexChangedSignal: Signal{}
	public class ActivateEditorInputSignal: Signal<bool>{}

	public class MovesUpdatedSignal: Signal<int>{}
	/// <summary>
	/// Carries a world position, a move count, the round and an UpdateGameUISignal instance, so a
	/// listener gets that signal object and can dispatch it.
	/// </summary>
	public class AddMovesFlyUISignal: Signal<UnityEngine.Vector3, int, IRound, UpdateGameUISignal>{}
	/// <summary>
	/// These three signals share one payload shape of objective list, float and score, but stay
	/// separate types, so init listeners and update listeners do not receive each other's
	/// dispatches.
	/// </summary>
	public class ScoreAndObjectivesUpdatedSignal : Signal<IList<ObjectiveProgress>, float, IScore> {}
	public class InitScoreAndObjectivesSignal : Signal<IList<ObjectiveProgress>, float, IScore> {}
	public class InitUIAniScoreAndObjectivesSignal : Signal<IList<ObjectiveProgress>, float, IScore> {}

	/// <summary>
	/// Four lists passed in this order: ints, strings, ints, strings.
	/// </summary>
	public class InitBoardFlyItemsSignal: Signal<List<int>,List<string>,List<int>,List<string>>{}
	public class InitCompanionFlyHead: Signal<int>{}
	
	public class SubtractLifeSignal: Signal<int>{}
	public class AddMovesSignal: Signal<int>{}

	public class ClearFinishedClimbersSignal: Signal<bool>{}
	
	public class SaveUserSignal : Signal<bool> { }
	public class RenameSignal: Signal{}
	public class UnlockLevelSignal: Signal<int>{}
	public class RefreshUserSignal: Signal<ReturnValue<bool>>{}
	public class ShowWaitNetworkSignal: Signal{}
	public class PlayStorySignal: Signal<string>{}
	/// <summary>
	/// BackgroundMediator listens here and switches the last-hurrah background animation off for
	/// any result.
	/// </summary>
	public class HandleMatchEndSignal: Signal<RoundStats.Result>{}
	public class GameEndedSignal: Signal{}
    public class AddLifeSignal : Signal { }

    public class SpeedUpBoostRefillSignal : Signal<BoostType, int>{}

	public class UpdateGachaDataSignal:Signal{}
	public class GetNewAvatarSignal:Signal<int>{}
	public class UpdateAvatarProfileSignal:Signal<int>{}
	public class RefreshGachaTipSignal:Signal{}

	public class ResumeMypageDragSignal:Signal{}
	/// <summary>
	/// Carries an int, a list of ints and an avatar animation, in that order.
	/// </summary>
	public class ShowMypageRecipeAniSignal:Signal<int,List<int>,IAvatarAnimation>{}

	public class UpdateInviteFriendDataSignal:Signal{}

	public class UpdateMailSignal:Signal{}
	public class RefreshClipSignal:Signal{}

    public class UpdateEventShopCurrency : Signal { }

    public class EditorModeChangedSignal: Signal<bool>{}
	public class RemoveGameSceneSignal: Signal{}


    /// <summary>
    /// BackgroundMediator listens here and switches the last-hurrah background animation on.
    /// </summary>
    public class StartLastHurrahSignal : Signal { }

    public class ShowHintMessageSignal : Signal<string, HintMessageType> { }

    public class PlayOutMovesSignal : Signal<int> { }

    /// <summary>
    /// BackgroundMediator binds this straight to the view's SetBackgroundColor, so the Vector4
    /// reaches the view unchanged.
    /// </summary>
    public class SetBackgroundColorSignal: Signal<Alsanor.Utils.Math.Vector4<float>> { }

    //boost
    public class UpdateBoostsUISignal : Signal<BoostType> { }

    ///WorldMapMediator
    public class UnlockEntrySignal : Signal {}
    public class JumpToLevelSignal : Signal<int> {}
    public class WorldMapDragSignal : Signal {}
    public class WorldMapHideAvatarSignal : Signal<bool>{}
    public class WorldMapHideFriendAvatarSignal : Signal<bool>{}
    /// <summary>
    /// Carries a bool and then a string.
    /// </summary>
    public class ForceWorldMapDragSignal : Signal<bool,string>{}
    public class UpdateWorldMapStartLevel : Signal<int>{}

    ///Common 
    public class ShowMessageSignal : Signal<string, string>{} 

    ///mission自定义事件
    public class RefreshMissionSignal:Signal{}
    public class RefreshActivityMissionNumSignal:Signal{}

    public class StartAppSignal : Signal {}

}
