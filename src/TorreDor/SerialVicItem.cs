/*
 * One reward of the win streak list on the victory screen: its icon and its count.
 */
using UnityEngine;

namespace TorreDor
{
    public class SerialVicItem : MonoBehaviour
    {
        public UITexture icon;
        public UILabel num;
    }
}
