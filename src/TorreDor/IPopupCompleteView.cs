/*
 * Completion popup that raises onClose, takes a language string, and sets its UI state from a list
 * of strings.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IPopupCompleteView : IWireableView, IMediatableView
    {
        event Action onClose;

        void SetLang(string lang);

        void SetUiState(List<string> state);
    }
}
