/*
 * Fills one reward preview row with a count, independently toggled silvery and gold boxes, and one
 * to three icon sprites laid out by how many icons there are.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class SerialVicRePreItem : MonoBehaviour
    {
        public UILabel serialCount;
        public GameObject goldBox;
        public GameObject sliveryBox;
        public UISprite[] itemsOne;
        public UISprite[] itemsTwo;
        public UISprite[] itemsThree;

        public void Init(int num, bool isSlivery, bool isGold, List<string> icons)
        {
            serialCount.text = num.ToString();
            sliveryBox.SetActive(isSlivery);
            goldBox.SetActive(isGold);
            // Each count has its own row of sprites, and only the matching row is shown, by
            // activating the parent of its first sprite. With two icons, for example, itemsTwo[0]
            // and itemsTwo[1] get the names and their shared parent is turned on. Any other count
            // changes no sprites.
            switch (icons.Count)
            {
                case 1:
                    itemsOne[0].spriteName = icons[0];
                    itemsOne[0].transform.parent.gameObject.SetActive(true);
                    break;
                case 2:
                    itemsTwo[0].spriteName = icons[0];
                    itemsTwo[1].spriteName = icons[1];
                    itemsTwo[0].transform.parent.gameObject.SetActive(true);
                    break;
                case 3:
                    itemsThree[0].spriteName = icons[0];
                    itemsThree[1].spriteName = icons[1];
                    itemsThree[2].spriteName = icons[2];
                    itemsThree[0].transform.parent.gameObject.SetActive(true);
                    break;
            }
        }

        void OnDisable()
        {
        }
    }
}
