/*
 * Binds the headless implementations of config, tick, tracking, user data, localization, Facebook,
 * Pitaya and audio services. Each one is a cross-context singleton, so the app and game contexts
 * resolve the same instances.
 */
using Pitaya;
using Pitaya.Services;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class BindHeadlessServices : Command
    {
        public override void Execute()
        {
            Bind<IConfigService, HeadlessConfigService>();
            Bind<ITickService, HeadlessTickService>();
            Bind<ITrackingService, HeadlessTrackingService>();
            Bind<IUserDataService, HeadlessUserDataService>();
            Bind<ILocalizationService, HeadlessLocalizationService>();
            Bind<IFacebookService, HeadlessFacebookService>();
            Bind<IPitayaService, HeadlessPitayaService>();
            // Written out in full, but it produces the same singleton, cross-context binding as
            // the helper below.
            injectionBinder.Bind<IAudioService>().To<HeadlessAudioService>().ToSingleton().CrossContext();
        }

        /// <summary>
        /// ToSingleton gives one shared instance per interface. CrossContext makes that binding
        /// visible to child contexts as well.
        /// </summary>
        void Bind<TInterface, TService>()
        {
            injectionBinder.Bind<TInterface>().To<TService>().ToSingleton().CrossContext();
        }
    }
}
