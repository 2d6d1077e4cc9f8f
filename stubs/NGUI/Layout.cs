// Stands in for NGUI's panels and layout (UIPanel, UIDrawCall, UIScrollView, SpringPanel, UIGrid, UITable): a panel
// keeps its alpha, depth, sorting order and clip region; a scroll view moves its transform and the panel's clip offset
// together; a grid lays its children out in cells; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None,
        TextureMask,
        SoftClip,
        ConstrainButDontClip
    }
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public int depth;
    public int sortingOrder;
    public UIDrawCall.Clipping clipping;
    public Vector2 clipOffset;

    // Centre x, y and width, height of the clip region, before the clip offset.
    public Vector4 baseClipRegion;

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    // The clip region's corners in world space: bottom left, top left, top right, bottom right.
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f, x1 = r.x + r.z * 0.5f, y0 = r.y - r.w * 0.5f, y1 = r.y + r.w * 0.5f;
            return new[]
            {
                transform.TransformPoint(new Vector3(x0, y0, 0f)),
                transform.TransformPoint(new Vector3(x0, y1, 0f)),
                transform.TransformPoint(new Vector3(x1, y1, 0f)),
                transform.TransformPoint(new Vector3(x1, y0, 0f))
            };
        }
    }

    public Vector4 finalClipRegion
    {
        get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, width, height); }
    }

    // An unclipped panel covers the screen.
    public float width
    {
        get { return clipping == UIDrawCall.Clipping.None ? Screen.width : baseClipRegion.z; }
    }

    public float height
    {
        get { return clipping == UIDrawCall.Clipping.None ? Screen.height : baseClipRegion.w; }
    }

    // x, y is the lower left corner.
    public void SetRect(float x, float y, float width, float height)
    {
        baseClipRegion = new Vector4(x + width * 0.5f, y + height * 0.5f, width, height);
    }
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom
    }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;

    // Raised when a drag of the view ends.
    public OnDragNotification onDragFinished;

    protected bool mCalculatedBounds;
    bool started;
    Vector3 startPosition;
    Vector2 startOffset;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
    }

    void Awake()
    {
        Remember();
    }

    void Remember()
    {
        if (!started)
        {
            started = true;
            startPosition = transform.localPosition;
            startOffset = panel != null ? panel.clipOffset : Vector2.zero;
        }
    }

    // Moves the content by relative, keeping the clip region over the same place.
    public void MoveRelative(Vector3 relative)
    {
        Remember();
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null)
        {
            p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
        }
    }

    // Puts the content back where it started.
    public void ResetPosition()
    {
        Remember();
        transform.localPosition = startPosition;
        if (panel != null)
        {
            panel.clipOffset = startOffset;
        }
        mCalculatedBounds = false;
    }

    // Scrolls by delta along the view's axis (a wheel step or a page key).
    public void Scroll(float delta)
    {
        MoveRelative(canMoveVertically ? new Vector3(0f, delta, 0f) : new Vector3(delta, 0f, 0f));
    }

    public void UpdateScrollbars()
    {
        UpdateScrollbars(true);
    }

    public void UpdateScrollbars(bool recalculateBounds)
    {
        if (recalculateBounds)
        {
            mCalculatedBounds = false;
        }
    }
}

// Moves a panel's content to a position; it arrives at once.
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        UIScrollView view = go.GetComponent<UIScrollView>();
        Vector3 relative = pos - go.transform.localPosition;
        if (view != null)
        {
            view.MoveRelative(relative);
        }
        else
        {
            go.transform.localPosition = pos;
        }
        return sp;
    }
}

// Lays its children out in cells of cellWidth x cellHeight, left to right, maxPerLine a row (0: one row).
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public bool hideInactive;

    // Set to lay the children out on the next Update.
    public bool repositionNow;

    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
            {
                list.Add(child);
            }
        }
        return list;
    }

    public void AddChild(Transform trans)
    {
        if (trans != null)
        {
            trans.SetParent(transform, false);
            Reposition();
        }
    }

    public void Reposition()
    {
        repositionNow = false;
        List<Transform> children = GetChildList();
        for (int i = 0; i < children.Count; i++)
        {
            int x = maxPerLine > 0 ? i % maxPerLine : i;
            int y = maxPerLine > 0 ? i / maxPerLine : 0;
            Transform t = children[i];
            t.localPosition = new Vector3(x * cellWidth, -y * cellHeight, t.localPosition.z);
        }
    }

    void Update()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }
}

// A table sizes rows to their content, which there is none of here: Reposition keeps the call and moves nothing.
public class UITable : MonoBehaviour
{
    public bool repositionNow;

    public void Reposition()
    {
        repositionNow = false;
    }

    void Update()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }
}
