/*
 * One row of the victory screen's treasure-box award list: the box sprite, the reward icon and
 * its count, with the base-box mark shown only for the level's base box.
 */
using UnityEngine;

namespace TorreDor
{
    public class VictoryTreasureLevelitem : MonoBehaviour
    {
        public UISprite treasureBoxSprite;
        public UISprite treasureIconSprite;
        public UILabel numLabel;
        public GameObject baseMark;

        public void SetTreasure(string treasureBox, string treasureIcon, string num, bool isBase)
        {
            treasureBoxSprite.spriteName = treasureBox;
            treasureIconSprite.spriteName = treasureIcon;
            numLabel.text = num;
            if (baseMark != null)
            {
                baseMark.SetActive(isBase);
            }
        }
    }
}
