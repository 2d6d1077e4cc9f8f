/*
 * Contract for the editor's level list: the levels are listed and selected, and its buttons raise
 * events to add, delete, move, open or act on a level.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ILevelListView : IWireableView, IMediatableView
    {
        event Action<int> onSelected;
        event Action onDelete;
        event Action onNew;
        event Action onUp;
        event Action onDown;
        event Action<int> onGoTo;
        event Action onTriggerLevelAction;

        void AddItemLoop(IList<ILevel> list);
        void CleanUp();
        void SetSelectedItem(int index, bool isSelected);
    }
}
