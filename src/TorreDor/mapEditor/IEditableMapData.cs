/*
 * Contract for the map the level editor works on: the item entities placed on it.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor.mapEditor
{
    public interface IEditableMapData
    {
        IList<Entity> GetItemList();
    }
}
