/*
 * Registers the app's signal-to-command table: each Bind maps a signal type to the command class
 * that runs when that signal is dispatched. The arguments a signal carries reach the command
 * through its injected properties, as with BuyBoosts receiving buyNum and isPurchase. Every
 * binding is Pooled, so StrangeIoC reuses command instances across dispatches instead of creating
 * one each time. Every binding is also Weak, so a later binding of the same signal replaces it
 * instead of conflicting.
 */
using strange.extensions.command.impl;
using Alsanor.Wallet;

namespace TorreDor
{
	public class BindAppCommands : Command
	{
		public override void Execute ()
		{ 
			// AwakeFromBackground dispatches PauseGameSignal, SyncUserSignal, SyncConfigSignal and
			// ResumeGameSignal. The two sync signals are bound to commands below.
			commandBinder.Bind<AwakeFromBackgroundSignal>().To<AwakeFromBackground>().Pooled().Weak();
			commandBinder.Bind<CheckToAddLifeSignal>().To<CheckToAddLife>().Pooled().Weak();    
			commandBinder.Bind<AddLifeSignal>().To<AddLife>().Pooled().Weak();
			commandBinder.Bind<SubtractLifeSignal>().To<SubtractLife>().Pooled().Weak();
			commandBinder.Bind<CheckToAddEnergySignal>().To<CheckToAddEnergy>().Pooled().Weak();     
			commandBinder.Bind<CheckToRefillBoostsSignal>().To<CheckToRefillBoosts>().Pooled().Weak(); 
			commandBinder.Bind<SyncUserSignal>().To<SyncUser>().Pooled().Weak();  
			commandBinder.Bind<SyncConfigSignal>().To<SyncConfig>().Pooled().Weak();  
			commandBinder.Bind<WriteLevelsToDiskSignal>().To<WriteLevelsToDisk>().Pooled().Weak();
			commandBinder.Bind<GoBackToEditorSignal>().To<GoBackToEditor>().Pooled().Weak();
			commandBinder.Bind<UpdateItemObjectiveSettingsSignal>().To<UpdateItemObjectiveSettings>().Pooled().Weak();
			// SaveUserSignal is dispatched with true by the purchase, energy, GM and match-end
			// commands.
			commandBinder.Bind<SaveUserSignal>().To<SaveUser>().Pooled().Weak();  
			commandBinder.Bind<RefreshUserSignal>().To<RefreshUser>().Pooled().Weak(); 
			commandBinder.Bind<RefreshFromConfigSignal>().To<RefreshFromConfig>().Pooled().Weak(); 
			commandBinder.Bind<InitManagedViewsSignal>().To<InitManagedViews>().Pooled().Weak(); 
			// BuyBoosts sends "!OutOfCurrency" through this signal when the player cannot afford a
			// boost.
			commandBinder.Bind<ManagedViewEventSignal>().To<HandleManagedViewEvent>().Pooled().Weak(); 
			// The mediator signal and command come from the Alsanor mediator namespace, which also
			// supplies the mapping filled in by BindAppMediators.
			commandBinder.Bind<Alsanor.Strange.Mediators.MediateViewSignal>().To<Alsanor.Strange.Mediators.MediateView>().Pooled().Weak();
			commandBinder.Bind<CheckLevelsForSanitySignal>().To<CheckLevelsForSanity>().Pooled().Weak(); 
			commandBinder.Bind<DelayedExecutionSignal>().To<DelayedExecution>().Pooled().Weak(); 
		    commandBinder.Bind<RestartLevelSignal>().To<RestartLevel>().Pooled().Weak(); 
		    // HandleGiveUp only forwards a Lost result to HandleMatchEndSignal, so these two
		    // bindings chain.
		    commandBinder.Bind<HandleGiveUpSignal>().To<HandleGiveUp>().Pooled().Weak(); 
            commandBinder.Bind<HandleMatchEndSignal>().To<HandleMatchEnd>().Pooled().Weak();
            commandBinder.Bind<MissionDoneSignal>().To<MissionDone>().Pooled().Weak(); 
            // BuyBoosts dispatches PayCheckMissionDoneSignal with a COST mission carrying the
            // diamonds it spent.
            commandBinder.Bind<PayCheckMissionDoneSignal>().To<PayCheckMissionDone>().Pooled().Weak();
            commandBinder.Bind<TotalCollectMissionDoneSignal>().To<TotalCollectMissionDone>().Pooled().Weak();
            commandBinder.Bind<CommonTutorialSignal>().To<CommonTutorial>().Pooled().Weak();
            commandBinder.Bind<LevelToObjectivesSignal>().To<LevelToObjectives>().Pooled().Weak();
			// Tracking signals, each routed to its own tracking command; BuyBoosts feeds the
			// currency-transaction one.
			commandBinder.Bind<TrackSignal>().To<Track>().Pooled().Weak();
			commandBinder.Bind<TrackFunnelSignal>().To<TrackFunnel>().Pooled().Weak();
			commandBinder.Bind<TrackCurrencyTransactionSignal>().To<TrackCurrencyTransaction>().Pooled().Weak();
			commandBinder.Bind<TrackGachaSignal>().To<TrackGacha>().Pooled().Weak();
			commandBinder.Bind<TrackPuzzleSignal>().To<TrackPuzzle>().Pooled().Weak();
			commandBinder.Bind<TrackBoostSignal>().To<TrackBoosts>().Pooled().Weak();
            commandBinder.Bind<TrackMissionSignal>().To<TrackMission>().Pooled().Weak();
			commandBinder.Bind<TrackLangSignal>().To<TrackChangeLan>().Pooled().Weak();
			commandBinder.Bind<TrackSocialSignal>().To<TrackSocial>().Pooled().Weak();
			commandBinder.Bind<TrackForceUpdateSignal>().To<TrackForceUpdate>().Pooled().Weak();
			commandBinder.Bind<TrackPaymentSignal>().To<TrackPayment>().Pooled().Weak();
			commandBinder.Bind<GatherAppTrackingDataSignal>().To<GatherAppTrackingData>().Pooled().Weak();
			commandBinder.Bind<SetNotificationsSignal>().To<SetNotifications>().Pooled().Weak();
			commandBinder.Bind<RedirectToUpdateSiteSignal>().To<RedirectToUpdateSite>().Pooled().Weak();
			// Purchase and in-game spending commands follow.
			commandBinder.Bind<PurchaseFinishedSignal>().To<HandlePurchaseFinished>().Pooled().Weak();
			commandBinder.Bind<BuyLivesSignal>().To<BuyLives>().Pooled().Weak();
			commandBinder.Bind<BuyEnergySignal>().To<BuyEnergy>().Pooled().Weak();
			commandBinder.Bind<BuyCoinSignal>().To<BuyCoin>().Pooled().Weak();
            // ExecuteGMCommand drains the command bucket and may dispatch UpdateGachaDataSignal,
            // SaveUserSignal and UpdateMailSignal.
            commandBinder.Bind<ExecuteGMCommandSignal>().To<ExecuteGMCommand>().Pooled().Weak();
			commandBinder.Bind<GetLuckyBonusSignal>().To<GetLuckyBonus>().Pooled().Weak();
			commandBinder.Bind<BuyExtraMovesSignal>().To<BuyExtraMoves>().Pooled().Weak();
			commandBinder.Bind<BuyExtraMovesSuperSignal>().To<BuyExtraMovesSuper>().Pooled().Weak();
			commandBinder.Bind<BuyClimberContinueSignal>().To<BuyClimberContinue>().Pooled().Weak();
			// BuyBoosts re-dispatches its own signal after a currency top-up, so this binding also
			// carries that retry back into the same command.
			commandBinder.Bind<BuyBoostsSignal>().To<BuyBoosts>().Pooled().Weak();
			commandBinder.Bind<SpeedUpBoostRefillSignal>().To<SpeedUpBoostRefill>().Pooled().Weak();
			// The command class name differs from the signal name here. ExecuteGMCommand
			// dispatches this signal after it adds gacha items.
			commandBinder.Bind<UpdateGachaDataSignal>().To<UpdateGachaDataCommand>().Pooled().Weak();
		}
	}
}
