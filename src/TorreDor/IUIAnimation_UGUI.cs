/*
 * InitItems takes item ids and icons, serial ids and icons, a buff dictionary and the board.
 * onInitItem passes an Entitas Entity and an int, and onINitItemNextStep passes an int.
 */
using System;
using Alsanor.Strange.Mediators;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public interface IUIAnimation_UGUI : IMediatableView
    {
		void InitItems(List<int> itemIDs, List<string> itemIcons, List<int> serialIds, List<string> serialIcons, IBuffDic buffDic, IBoard board);
        event Action<Entity, int> onInitItem;
        event Action<int> onINitItemNextStep;
    }
}
