// Stands in for NGUI's input controls (UIButtonColor, UIButton, UIToggle, UIInput, UICamera, UIDragDropItem,
// UIDragScrollView). They get NGUI's event messages by SendMessage (OnClick, OnDragStart, OnDrag, OnDragEnd) and run
// their delegate lists; UIButton.Click() sends OnClick to the button's object as a touch would.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled
    }

    public State state;

    public virtual void SetState(State state, bool immediate)
    {
        this.state = state;
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField]
    bool clickable = true;

    public bool isEnabled
    {
        get { return enabled && clickable; }
        set
        {
            clickable = value;
            SetState(value ? State.Normal : State.Disabled, true);
        }
    }

    // Sends OnClick to this button's object (this button and any other receiver there), as a tap on it does;
    // a disabled or hidden button takes no tap.
    public void Click()
    {
        if (isEnabled && gameObject.activeInHierarchy)
        {
            gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            try
            {
                EventDelegate.Execute(onClick);
            }
            finally
            {
                current = null;
            }
        }
    }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    bool isChecked;

    // Setting a different value runs onChange, with current set to this toggle.
    public bool value
    {
        get { return isChecked; }
        set
        {
            if (isChecked == value)
            {
                return;
            }
            isChecked = value;
            UIToggle previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }

    void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}

public class UIInput : MonoBehaviour
{
    public string value = "";
    public string defaultText = "";
}

public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> list = new List<UICamera>();

    // Whether the touch is over a UI element; the host sets it when it simulates one.
    public static bool isOverUI { get; set; }

    // The camera of the first enabled UICamera.
    public static Camera mainCamera
    {
        get { return list.Count > 0 ? list[0].GetComponent<Camera>() : null; }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}

// A dragged object follows the drag deltas it is sent and is told where it was released.
public class UIDragDropItem : MonoBehaviour
{
    protected virtual void Start()
    {
    }

    public virtual void StartDragging()
    {
    }

    protected virtual void OnDragDropMove(Vector2 delta)
    {
        transform.localPosition += (Vector3)delta;
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
    }

    void OnDragStart()
    {
        if (enabled)
        {
            StartDragging();
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled)
        {
            OnDragDropMove(delta);
        }
    }

    void OnDragEnd()
    {
        if (enabled)
        {
            OnDragDropRelease(null);
        }
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
