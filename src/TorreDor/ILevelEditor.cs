/*
 * Contract for the level editor's state: whether it is active, the chosen brush category and
 * brush, the selected level, and the keys that pick a category.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public interface ILevelEditor
    {
        bool isActive { get; set; }
        int categoryIndex { get; set; }
        BrushCategory brushCategory { get; }
        IList<BrushCategory> brushCategories { get; }
        int brushIndex { get; set; }
        int selectedIndex { get; set; }
        BrushData currentBrush { get; }

        IList<KeyCode> GetCategoryKeys();
    }
}
