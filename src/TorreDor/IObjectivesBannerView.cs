/*
 * Banner view combining the wireable and mediatable view roles with IObjectivesView, so it also
 * receives the progress list; it raises continue, hidden and click events.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface IObjectivesBannerView : IWireableView, IMediatableView, IObjectivesView
	{
		event Action onContinue;
        event Action onHidden;
        event Action onClick;

        string objectivesDescriptionText { set; }
        void SetBonusItem(string iconName,string itemName,int rare);
    }
}
