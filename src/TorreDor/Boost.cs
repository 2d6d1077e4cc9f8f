/*
 * Holds the selection state of the active boost and routes each step to signals configured per
 * boost type. Activate picks the type, clears the selection and dispatches that type's activation
 * signal. HandleInput and AcceptAction forward to its input and accept signals, while AddInput and
 * RemoveInput edit the selection. PostReset sets info to null, so info must be assigned afterwards
 * and must contain the current type, or currentInfo throws.
 */
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class Boost : IBoost
    {
        public event Action onSelectionChange;

        public IDictionary<BoostType, BoostInfo> info { private get; set; }

        private readonly IList<int> _selectedIndices = new List<int>();

        private BoostType _currentType = BoostType.None;

        /// <summary>
        /// Hands out a new enumerator over the live list; changing the selection while enumerating
        /// invalidates it.
        /// </summary>
        public IEnumerator<int> selectedIndices { get { return _selectedIndices.GetEnumerator(); } }

        public Entitas.Entity item { get; set; }

        public BoostType type { get { return _currentType; } }

        [PostConstruct]
        public void PostReset()
        {
            _currentType = BoostType.None;
            _selectedIndices.Clear();
            info = null;
        }

        public void Activate(BoostType type) {
            _currentType = type;
            Reset();
            currentInfo.handleActivation.Dispatch();
        }

        public void HandleInput(int index) {
            currentInfo.handleInput.Dispatch(index);
        }

        public void AddInput(int index)
        {
            _selectedIndices.Add(index);
            // Invoked without a null check, so a handler must be subscribed before the selection
            // changes, including through Reset and Activate.
            onSelectionChange();
        }

        public void RemoveInput(int index)
        {
            _selectedIndices.Remove(index);
            onSelectionChange();
        }

        public void AcceptAction() {
            currentInfo.acceptAction.Dispatch();
        }

        /// <summary>
        /// Returns -1 when index is past the end; index must not be negative.
        /// </summary>
        public int GetSelectionAt(int index)
        {
            if (_selectedIndices.Count > index)
            {
                return _selectedIndices[index];
            }

            return -1;
        }

        public bool IsSelected(int index)
        {
            return _selectedIndices.Contains(index);
        }

        public bool isInputComplete
        {
            // Complete once the selection count reaches the current type's requiredSelections.
            get { return _selectedIndices.Count >= currentInfo.requiredSelections; }
        }

        public void Reset()
        {
            _selectedIndices.Clear();
            onSelectionChange();
        }

        public BoostInfo currentInfo {
            get {
                return info[_currentType];
            }
        }

        public ColorId currentColor { get; set; }
    }

    public class BoostInfo
    {
        public int requiredSelections { get; set; }

        public Signal handleActivation { get; set; }
        public Signal<int> handleInput { get; set; }
        public Signal acceptAction { get; set; }
    }
}
