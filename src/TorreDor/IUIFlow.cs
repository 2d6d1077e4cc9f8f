/*
 * Describes a screen flow model filled from JSON through Add and Update. Screens are keyed by
 * string, and transitions form a list. Lookups map a prefab id to a screen id, an event id to a
 * final state, and a screen id to a ViewState. screenStack is one settable string, and
 * screenStackHistory is a get-only list.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IUIFlow : IUpdateable
    {
        IDictionary<string, UIScreen> screens { get; }
        IList<UITransition> transitions { get; }
        string defaultFinalState { get; }
        IUIRootView[] uiRootViews { get; set; }
        string screenStack { get; set; }
        List<string> screenStackHistory { get; }
        bool autoTransitionsEnabled { get; set; }

        string GetScreenId(string prefabId);

        string GetEventFinalState(string eventId);

        UIFlow.ViewState GetViewState(string screenId);

        void Add(JSONNode data);

        IUIRootView GetRootView(UIScreenTypeId type);
    }
}
