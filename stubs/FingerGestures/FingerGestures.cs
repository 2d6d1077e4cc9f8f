// Stands in for the FingerGestures input library: a host or test feeds finger down/move/up (with the object under the
// finger, as a raycast would find it) through FingerGestures.FingerDown/FingerMove/FingerUp; every enabled recognizer
// and detector component turns them into gestures and sends OnDrag/OnTap/OnFingerDown/OnFingerUp to its GameObject.
using System.Collections.Generic;
using UnityEngine;

public enum GestureRecognitionState
{
    Ready,
    Started,
    InProgress,
    Failed,
    Ended,
    Recognized = Ended
}

public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended
}

public class Gesture
{
    public int Finger { get; internal set; }
    public GestureRecognitionState State { get; internal set; }
    public Vector2 StartPosition { get; internal set; }
    public Vector2 Position { get; internal set; }
    public GameObject StartSelection { get; internal set; }
    public GameObject Selection { get; internal set; }
}

public class DragGesture : Gesture
{
    public Vector2 DeltaMove { get; internal set; }
    public Vector2 TotalMove { get; internal set; }

    public ContinuousGesturePhase Phase
    {
        get
        {
            switch (State)
            {
                case GestureRecognitionState.Started:
                    return ContinuousGesturePhase.Started;
                case GestureRecognitionState.InProgress:
                    return ContinuousGesturePhase.Updated;
                case GestureRecognitionState.Ended:
                    return ContinuousGesturePhase.Ended;
                default:
                    return ContinuousGesturePhase.None;
            }
        }
    }
}

public class TapGesture : Gesture
{
}

public class FingerEvent
{
    public int Finger { get; internal set; }
    public Vector2 Position { get; internal set; }
    public GameObject Selection { get; internal set; }
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
}

public static class FingerGestures
{
    public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

    // When set, a touch it answers false for is ignored (a finger already down still ends normally).
    public static GlobalTouchFilterDelegate GlobalTouchFilter;

    internal static readonly List<FingerInputReceiver> receivers = new List<FingerInputReceiver>();
    static readonly HashSet<int> fingersDown = new HashSet<int>();

    public static void FingerDown(int finger, Vector2 position, GameObject selection)
    {
        if (GlobalTouchFilter != null && !GlobalTouchFilter(finger, position))
        {
            return;
        }
        fingersDown.Add(finger);
        foreach (FingerInputReceiver r in receivers.ToArray())
        {
            r.Down(finger, position, selection);
        }
    }

    public static void FingerMove(int finger, Vector2 position, GameObject selection)
    {
        if (!fingersDown.Contains(finger))
        {
            return;
        }
        foreach (FingerInputReceiver r in receivers.ToArray())
        {
            r.Move(finger, position, selection);
        }
    }

    public static void FingerUp(int finger, Vector2 position, GameObject selection)
    {
        if (!fingersDown.Remove(finger))
        {
            return;
        }
        foreach (FingerInputReceiver r in receivers.ToArray())
        {
            r.Up(finger, position, selection);
        }
    }
}

// A component that gets the fed finger input while it is enabled on an active object.
public abstract class FingerInputReceiver : MonoBehaviour
{
    void OnEnable()
    {
        FingerGestures.receivers.Add(this);
    }

    void OnDisable()
    {
        FingerGestures.receivers.Remove(this);
    }

    internal virtual void Down(int finger, Vector2 position, GameObject selection)
    {
    }

    internal virtual void Move(int finger, Vector2 position, GameObject selection)
    {
    }

    internal virtual void Up(int finger, Vector2 position, GameObject selection)
    {
    }

    protected void Send(string message, object argument)
    {
        gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
    }
}

// Keeps the gesture of each finger from the moment it goes down; the recognizers below decide what it becomes.
public abstract class GestureRecognizer<T> : FingerInputReceiver where T : Gesture, new()
{
    public float MoveTolerance = 5f;

    protected readonly Dictionary<int, T> gestures = new Dictionary<int, T>();

    internal override void Down(int finger, Vector2 position, GameObject selection)
    {
        gestures[finger] = new T
        {
            Finger = finger,
            State = GestureRecognitionState.Ready,
            StartPosition = position,
            Position = position,
            StartSelection = selection,
            Selection = selection
        };
    }
}

// Recognizes a drag once the finger has moved MoveTolerance pixels: Started, then InProgress on each move, then Ended
// when the finger lifts.
public class DragRecognizer : GestureRecognizer<DragGesture>
{
    internal override void Move(int finger, Vector2 position, GameObject selection)
    {
        DragGesture g;
        if (!gestures.TryGetValue(finger, out g))
        {
            return;
        }
        if (g.State == GestureRecognitionState.Ready)
        {
            if ((position - g.StartPosition).magnitude < MoveTolerance)
            {
                return;
            }
            g.State = GestureRecognitionState.Started;
        }
        else
        {
            g.State = GestureRecognitionState.InProgress;
        }
        Raise(g, position, selection);
    }

    internal override void Up(int finger, Vector2 position, GameObject selection)
    {
        DragGesture g;
        if (!gestures.TryGetValue(finger, out g))
        {
            return;
        }
        gestures.Remove(finger);
        if (g.State == GestureRecognitionState.Ready)
        {
            g.State = GestureRecognitionState.Failed;
            return;
        }
        g.State = GestureRecognitionState.Ended;
        Raise(g, position, selection);
    }

    void Raise(DragGesture g, Vector2 position, GameObject selection)
    {
        g.DeltaMove = position - g.Position;
        g.TotalMove = position - g.StartPosition;
        g.Position = position;
        g.Selection = selection;
        Send("OnDrag", g);
    }
}

// Recognizes a tap: the finger lifts without having moved MoveTolerance pixels. Its selection is the object the
// finger went down on.
public class TapRecognizer : GestureRecognizer<TapGesture>
{
    internal override void Move(int finger, Vector2 position, GameObject selection)
    {
        TapGesture g;
        if (gestures.TryGetValue(finger, out g) && (position - g.StartPosition).magnitude >= MoveTolerance)
        {
            g.State = GestureRecognitionState.Failed;
            gestures.Remove(finger);
        }
    }

    internal override void Up(int finger, Vector2 position, GameObject selection)
    {
        TapGesture g;
        if (!gestures.TryGetValue(finger, out g))
        {
            return;
        }
        gestures.Remove(finger);
        g.Position = position;
        g.State = GestureRecognitionState.Recognized;
        Send("OnTap", g);
    }
}

// Sends OnFingerDown for every finger that goes down.
public class FingerDownDetector : FingerInputReceiver
{
    internal override void Down(int finger, Vector2 position, GameObject selection)
    {
        Send("OnFingerDown", new FingerDownEvent { Finger = finger, Position = position, Selection = selection });
    }
}

// Sends OnFingerUp for every finger that lifts.
public class FingerUpDetector : FingerInputReceiver
{
    internal override void Up(int finger, Vector2 position, GameObject selection)
    {
        Send("OnFingerUp", new FingerUpEvent { Finger = finger, Position = position, Selection = selection });
    }
}
