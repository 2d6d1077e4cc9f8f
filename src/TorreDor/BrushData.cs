using UnityEngine;

namespace TorreDor
{
    /*
     * Simple data structure for level item/field/cover brushes.
     */
    public class BrushData
    {
        public LayerId layerId;
        public string typeId;
        public string spriteId;
        public string editor_spriteId; //This is only used in the editor, to dynamically load better assets and animations
        public char hitpoints = '1';
        public char color = '-';
        public char options = '-';
        public bool editForBlockEdge;
        public bool elementBottleEdit;

        public override string ToString()
        {
            return string.Format("[BrushData: layerId={0} typeId={1} spriteId={2}", layerId, typeId, spriteId);
        }
    }

    public class BrushCategory
    {
        public string name;
        public KeyCode key;
        public string spriteId;
        public BrushData[] types;
        public int startIndex = 1;
    }
}
