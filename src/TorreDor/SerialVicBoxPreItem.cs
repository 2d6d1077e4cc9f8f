/*
 * Fills one reward preview row with a count, either a gold or a silvery box, and a grid of icon
 * textures loaded from mail_texture.
 */
using System.Collections.Generic;
using UnityEngine;
using calmefen;

namespace TorreDor
{
    public class SerialVicBoxPreItem : MonoBehaviour
    {
        public UILabel serialCount;
        public GameObject goldBox;
        public GameObject sliveryBox;
        public UIScrollView scrollview;
        public UIGrid grid;
        public GameObject itemPrefab;

        public void Init(int num, bool isGold, List<string> icons)
        {
            serialCount.text = num.ToString();
            sliveryBox.SetActive(!isGold);
            goldBox.SetActive(isGold);
            // Old icons are destroyed first so a reused row does not keep a previous set.
            NGUITools.DestroyChildren(grid.transform);
            // Fewer than five icons are laid out two per line; otherwise the grid keeps its
            // current maxPerLine.
            if (icons.Count < 5)
            {
                grid.maxPerLine = 2;
            }
            for (int i = 0; i < icons.Count; i++)
            {
                NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<UITexture>().mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("mail_texture/" + icons[i]);
            }
            // Repositioning lays out the newly added icons, and the scroll view is then reset to
            // the new layout.
            grid.Reposition();
            scrollview.ResetPosition();
        }

        void OnDisable()
        {
        }
    }
}
