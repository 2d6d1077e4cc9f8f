/*
 * A modal window of the common confirm popup. ButtonWidgetsState names its button layouts by the
 * popup layout number they are set as (ICommonConfirm.state): cancel on the left and confirm on
 * the right (0), or one confirm button in the middle under an icon (10).
 */
using UnityEngine;

namespace TorreDor
{
    public class ModalView : MonoBehaviour
    {
        public enum ButtonWidgetsState
        {
            LEFT_CANCLE_RIGHT_CONFIRM = 0,
            SINGLE_CONFIRM_MIDDLE = 10,
        }
    }
}
