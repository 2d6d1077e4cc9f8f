/*
 * Contract for the active boost selection. Activate picks a BoostType, and HandleInput, AddInput
 * and RemoveInput take cell indices. isInputComplete, IsSelected and GetSelectionAt let callers
 * inspect the state before AcceptAction, and Reset is also provided.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Entitas;

namespace TorreDor
{
    public interface IBoost
    {
        event Action onSelectionChange;
        /// <summary>
        /// info is write-only.
        /// </summary>
        IDictionary<BoostType, BoostInfo> info { set; }
        /// <summary>
        /// An IEnumerator&lt;int&gt; rather than a collection, so callers step it with MoveNext and
        /// cannot index or count it.
        /// </summary>
        IEnumerator<int> selectedIndices { get; }
        bool isInputComplete { get; }
        BoostInfo currentInfo { get; }
        BoostType type { get; }
        Entity item { get; set; }
        ColorId currentColor { get; set; }
        void Activate(BoostType type);
        void HandleInput(int index);

        void AddInput(int index);
        void RemoveInput(int index);

        bool IsSelected(int index);

        void AcceptAction();
        int GetSelectionAt(int index);

        void Reset();
    }

}
