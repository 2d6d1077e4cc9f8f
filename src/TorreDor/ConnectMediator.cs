/*
 * Fills the connect prompt's title and caption with localized text on registration, taking the
 * caption key from the view so subclasses can change it.
 */
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class ConnectMediator : Mediator<IConnectView>
    {
        private FacebookState _fbState;

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public IFacebookService facebookService { get; set; }

        public override void OnRegister()
        {
            view.titleText = localizationService.GetText("ui_connect_title");
            view.captionText = localizationService.GetText(view.captionLocalizationKey);
        }
    }
}
