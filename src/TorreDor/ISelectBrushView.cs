/*
 * Brush picker with no access modifier, so internal to its assembly. It receives brushes by index
 * and sprite id and raises onSelect with an int.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    interface ISelectBrushView : IWireableView, IMediatableView
    {
        event Action onClose;
        event Action<int> onSelect;
        void AddBrush(int index,string spriteId);
    }
}
