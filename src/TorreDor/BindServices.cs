/*
 * Looks up service components on the one GameObject tagged Services and registers each under its
 * interface in the injection binder, some of them cross-context. Init must run first, because
 * every later step reads the _services field it sets. Several services are also handed signal
 * instances fetched from the binder, so those signal types must already be bound when Execute
 * runs. IAPService is the exception: it is reached through its static Instance and is only
 * injected into, not bound.
 */
using strange.extensions.command.impl;
using TorreDor;
using UnityEngine;

namespace TorreDor
{
	public class BindServices : Command
	{
		/// <summary>
		/// Holds the Services scene object. It stays null when Init does not find exactly one
		/// tagged object, and in that case every GetService call returns null.
		/// </summary>
		private GameObject _services;

		public override void Execute()
		{
			Init();
			BindPitayaService();
			BindUpdateService();
			BindLifeCycleService();
			BindDeviceOrientationService();
			BindTrackingService();
			BindSbsCoreService();
			BindConfigService();
			BindUserService();
			BindCommandBucketService();
			BindLocalizationService();
			BindFacebookService();
			BindNotificationService();
			BindImageCachingService();
			BindIAPService();
			BindAudioService();
			BindAchievementsService();
		}

		private void Init()
		{
			// With zero tagged objects, or with two, Length is not 1, the assert condition is
			// false, and _services stays null.
			GameObject[] result = GameObject.FindGameObjectsWithTag("Services");
			if (Log.AssertFatal(result.Length == 1, "Could not find game object Services"))
				_services = result[0];
		}

		private void BindAchievementsService()
		{
			var achievementsService = GetService<AchievementsService>();
			if (Log.Assert(achievementsService != null, "Could not bind AchievementsService"))
				injectionBinder.Bind<IAchievementsService>().ToValue(achievementsService).CrossContext();
		}

		private void BindUpdateService()
		{
			var tickService = GetService<TickService>();
			if (Log.AssertFatal(tickService != null, "Could not bind TickService"))
			{
				// This binding is cross-context, unlike those for user data, config or command
				// bucket, so other contexts can also inject ITickService.
				injectionBinder.Bind<ITickService>().ToValue(tickService).CrossContext();
				Log.Info("INIT : BOUND TICK SERVICE");
			}
		}

		private void BindLifeCycleService()
		{
			var lifeCycleService = GetService<LifeCycleService>();
			if (Log.AssertFatal(lifeCycleService != null, "Could not bind LifeCycleService"))
			{
				injectionBinder.Bind<ILifeCycleService>().ToValue(lifeCycleService);
				// GoToBackgroundSignal is the app-context singleton from BindAppSignals, so
				// listeners that inject it receive what this service dispatches.
				lifeCycleService.awakeFromBackgroundSignal = injectionBinder.GetInstance<AwakeFromBackgroundSignal>();
				lifeCycleService.goToBackgroundSignal = injectionBinder.GetInstance<GoToBackgroundSignal>();
				Log.Info("INIT : BOUND LIFE CYCLE SERVICE");
			}
		}

		private void BindDeviceOrientationService()
		{
		}

		private void BindTrackingService()
		{
			var trackingService = GetService<TrackingService>();
			// This step uses Log.Assert rather than Log.AssertFatal, as do the Facebook, image
			// caching, audio, achievements and Pitaya steps. In either case the binding is skipped
			// when the component is missing.
			if (Log.Assert(trackingService != null, "Could not bind TrackingService"))
			{
				injectionBinder.Bind<ITrackingService>().ToValue(trackingService);
				trackingService.gatherAppTrackingData = injectionBinder.GetInstance<GatherAppTrackingDataSignal>();
				Log.Info("INIT : BOUND TRACKING SERVICE");
			}
		}

		private void BindFacebookService()
		{
			var facebookService = GetService<FacebookService>();
			if (Log.Assert(facebookService != null, "Could not bind FacebookService"))
			{
				injectionBinder.Bind<IFacebookService>().ToValue(facebookService);
				Log.Info("INIT : BOUND FACEBOOK SERVICE");
			}
		}

		private void BindImageCachingService()
		{
			var imageCachingService = GetService<ImageCachingService>();
			if (Log.Assert(imageCachingService != null, "Could not bind imageCachingService"))
			{
				injectionBinder.Bind<IImageCachingService>().ToValue(imageCachingService);
				Log.Info("INIT : BOUND IMAGE CACHING SERVICE SERVICE");
			}
		}

		private void BindSbsCoreService()
		{
			var sbsCoreService = GetService<SbsCoreService>();
			if (Log.AssertFatal(sbsCoreService != null, "Could not bind SbsCoreService"))
			{
				injectionBinder.Bind<ISbsCoreService>().ToValue(sbsCoreService);
				// FBLoginOKSignal is the cross-context singleton from
				// BindCrossContextSignalsFromApp, so the core service shares it with listeners in
				// other contexts.
				sbsCoreService.syncUser = injectionBinder.GetInstance<SyncUserSignal>();
				sbsCoreService.fbLoginOKSignal = injectionBinder.GetInstance<FBLoginOKSignal>();
				Log.Info("INIT : BOUND SBS CORE SERVICE");
			}
		}

		private void BindConfigService()
		{
			ConfigService configService = GetService<ConfigService>();
			if (Log.AssertFatal(configService != null, "Could not bind ConfigService"))
			{
				injectionBinder.Bind<IConfigService>().ToValue(configService);

				Log.Info("INIT : BOUND CONFIG SERVICE");
			}
		}

		private void BindUserService()
		{
			var userService = GetService<UserDataService>();
			if (Log.AssertFatal(userService != null, "Could not bind UserDataService"))
			{
				injectionBinder.Bind<IUserDataService>().ToValue(userService);

				Log.Info("INIT : BOUND USER DATA SERVICE");
			}
		}

		private void BindCommandBucketService()
		{
			var commandBucketService = GetService<CommandBucketService>();
			if (Log.AssertFatal(commandBucketService != null, "Could not bind CommandBucketService"))
			{
				injectionBinder.Bind<ICommandBucketService>().ToValue(commandBucketService);

				Log.Info("INIT : BOUND COMMAND BUCKET SERVICE");
			}
		}

		private void BindLocalizationService()
		{
			var localizationService = GetService<LocalizationService>();
			if (Log.AssertFatal(localizationService != null, "Could not bind LocalizationService"))
			{
				injectionBinder.Bind<ILocalizationService>().ToValue(localizationService).CrossContext();

				Log.Info("INIT : BOUND LOCALIZATION SERVICE");
			}
		}

		private void BindNotificationService()
		{
			var notificationService = GetService<NotificationService>();
			if (Log.AssertFatal(notificationService != null, "Could not bind NotificationService"))
			{
				injectionBinder.Bind<INotificationService>().ToValue(notificationService);
				// Unlike the other services, this one also has its own injected members filled in
				// right after it is bound.
				injectionBinder.injector.Inject(notificationService);

				Log.Info("INIT : BOUND NOTIFICATION SERVICE");
			}
		}

		private void BindIAPService()
		{
			// IAPService is taken from its static Instance, not from the Services object, and is
			// never bound to an interface here. Only its injected members and
			// purchaseFinishedSignal are set.
			if (IAPService.Instance != null)
			{
				injectionBinder.injector.Inject(IAPService.Instance);
				IAPService.Instance.purchaseFinishedSignal = injectionBinder.GetInstance<PurchaseFinishedSignal>();
				Log.Info("INIT : BOUND IAP SERVICE");
			}
			else
			{
				// This reports through Debug.LogError rather than Log, and purchaseFinishedSignal
				// is left unassigned.
				Debug.LogError("BindService IAPService is null");
			}
		}

		private void BindAudioService()
		{
			var audioService = GetService<AudioService>();
			if (Log.Assert(audioService != null, "Could not bind AudioService"))
			{
				// Both button classes receive the audio service through static fields, so every
				// button instance shares it without injection. The fields are set only when the
				// component exists.
				DefaultButton.audioService = audioService;
				DefaultButton_Bigger.audioService = audioService;
				injectionBinder.Bind<IAudioService>().ToValue(audioService).CrossContext();
				Log.Info("INIT : BOUND AUDIO SERVICE");
			}
		}

		private void BindPitayaService()
		{
			// Pitaya is bound first in Execute. Its three signals are the app-context singletons
			// from BindAppSignals.
			var pitayaService = GetService<Pitaya.Services.PitayaService>();
			if (Log.Assert(pitayaService != null, "Could not bind PitayaService"))
			{
				injectionBinder.Bind<Pitaya.Services.IPitayaService>().ToValue(pitayaService).CrossContext();
				pitayaService.serverCommunicationErrorSignal = injectionBinder.GetInstance<ServerCommunicationErrorSignal>();
				pitayaService.serverCommunicationSignal = injectionBinder.GetInstance<ServerCommunicationSignal>();
				pitayaService.socialIDLoginStatusChangedSignal = injectionBinder.GetInstance<SocialIDLoginStatusChangedSignal>();
				Log.Info("INIT : BOUND PITAYA SERVICE");
			}
		}

		/// <summary>
		/// Returns the T component on the Services object, or null when Init left _services unset.
		/// The result of the second assert is not checked, so a missing component is still returned
		/// as null, and callers test for null before binding.
		/// </summary>
		private T GetService<T>() where T : MonoBehaviour
		{
			if (Log.Assert(_services != null, "No services game object set"))
			{
				T service = _services.GetComponent<T>();
				Log.Assert(service != null, "Service component is null");

				return service;
			}

			return null;
		}
	}
}
