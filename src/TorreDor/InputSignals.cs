/*
 * Declares input signals for board locking, touch colliders, drag, tap and selection. The editor
 * variants share the payload types of the regular ones, so only the class type keeps their
 * listeners apart.
 */
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class LockBoardTapAndDrag : Signal<float>
    {
    }

    public class AddTouchColliderSignal : Signal<float, float, int>
    {
    }

    public class HandleDragInputSignal : Signal<PairData>
    {
    }

    public class HandleEditorDragInputSignal : Signal<PairData>
    {
    }

    public class HandleTapInputSignal : Signal<int>
    {
    }

    public class HandleEditorTapInputSignal : Signal<int>
    {
    }

    public class SetSelectionSignal : Signal<int, bool>
    {
    }
}
