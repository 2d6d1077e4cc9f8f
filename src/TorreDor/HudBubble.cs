/*
 * The pop-up bubble of the top HUD (coins, diamonds, lives). Its layouts are layouts of the common
 * confirm popup (ICommonConfirm.state, same numbering as CommonConfirmState): a message with one
 * button, the shop's buy confirmation with the price and two buttons, and the "not enough"
 * notice with the currency icon and a button to the shop.
 */
using UnityEngine;

namespace TorreDor
{
    public class HudBubble : MonoBehaviour
    {
        public static class State
        {
            public const int OneBtn_simple = 5;
            public const int TwoBtn_Need = 2;
            public const int TwoBtn_Shop = 13;
        }
    }
}
