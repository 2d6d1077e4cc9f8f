/*
 * Color table for ColorId values. It converts between ids and color code strings, gives a sprite
 * id and a Unity Color per id, lists ids from a start id, and offers two random color methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public interface IColors
    {
        IList<ColorId> allColors { get; }

        string GetColorCode(ColorId id);
        ColorId GetColorId(string colorCode);
        string GetSpriteId(ColorId id);
        Color GetColor(ColorId id);
        IList<ColorId> GetColorIds(ColorId startId);
        ColorId GetRandColor();
        ColorId GetRandomColor();
    }
}
