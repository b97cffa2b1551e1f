/*
 * Turns Unity touch input into per-finger gestures and passes them to registered callbacks. Each
 * frame, Update walks Input.touches. A Began touch creates a GestureInfo keyed by fingerId and
 * fires press handlers. Moves past tapMoveLimit, a pixel distance converted from millimetres in
 * Start, mark the gesture as a move and fire move handlers. When the touch ends, tap handlers fire
 * if Unity reports taps, move handlers fire again if the total displacement passed the limit, and
 * release handlers fire before the finger is forgotten. Canceled touches are dropped without any
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchScreenGestureReader : MonoBehaviour
{

    /// <summary>
    /// The limit in pixels; it is 0 until Start has converted it.
    /// </summary>
    private float tapMoveLimit;
    public float tapMoveLimitInMM = 3; // Limit in millimeters
    public float singleTapTimeLimit = 0.2f;
    public float doubleTapTimeLimit = 0.25f;

    /// <summary>
    /// Holds one entry per finger, from its Began phase until Ended or Canceled.
    /// </summary>
    private Dictionary<int, GestureInfo> activeGestures = new Dictionary<int, GestureInfo> ();

    public delegate void PressHandler (int fingerId, GestureInfo gestureInfo);
    /// <summary>
    /// Handlers run in the order they were registered; a handler added twice runs twice, and there
    /// is no way to remove one.
    /// </summary>
    private List<PressHandler> pressHandlers = new List<PressHandler> ();
    public void RegisterPressHandler (PressHandler handler)
    {
        pressHandlers.Add (handler);
    }

    public delegate void ReleaseHandler (int fingerId, GestureInfo gestureInfo);
    private List<ReleaseHandler> releaseHandlers = new List<ReleaseHandler> ();
    public void RegisterReleaseHandler (ReleaseHandler handler)
    {
        releaseHandlers.Add (handler);
    }

    public delegate void MoveHandler (int fingerId, GestureInfo gestureInfo);
    private List<MoveHandler> moveHandlers = new List<MoveHandler> ();
    public void RegisterMoveHandler (MoveHandler handler)
    {
        moveHandlers.Add (handler);
    }

    public delegate void TapHandler (int fingerId, int tapCount, GestureInfo gestureInfo);
    private List<TapHandler> tapHandlers = new List<TapHandler> ();
    public void RegisterTapHandler (TapHandler handler)
    {
        tapHandlers.Add (handler);
    }

    // Use this for initialization
    void Start ()
    {
        // calculate actual distance
        float dpi = Screen.dpi;
        if (dpi == 0) { //dpi can be received as 0
            dpi = 219; //applying the iPhone 5 dpi as default
        }
        float mmPerInch = 25.4f;
        // Example: at 219 dpi there are 219 / 25.4 ≈ 8.62 pixels per mm, so a 3 mm limit is about
        // 25.9 pixels.
        float pixelsPerMm = dpi / mmPerInch;
        tapMoveLimit = pixelsPerMm * this.tapMoveLimitInMM;
    }
    
    // Update is called once per frame
    void Update ()
    {
        foreach (Touch touch in Input.touches) {
            switch (touch.phase) {
            case TouchPhase.Began:
                // A second Began for a finger that is already tracked is ignored; continue moves
                // on to the next touch.
                if (activeGestures.ContainsKey (touch.fingerId))
                    continue;
                GestureInfo gi = new GestureInfo ();
                gi.AddTouch (touch);
                activeGestures.Add (touch.fingerId, gi);
                HandleTouchPressed (touch, gi);
                break;
            case TouchPhase.Moved:
                HandleMove (touch);
                break;
            case TouchPhase.Stationary:
                HandleStationary (touch);
                break;
            case TouchPhase.Ended:
                HandleTouchEnded (touch);
                break;
            case TouchPhase.Canceled:
                HandleTouchCanceled (touch);
                break;
            }
        }
    }

    private void HandleTouchPressed (Touch touch, GestureInfo gesture)
    {
        foreach (PressHandler ph in this.pressHandlers) {
            ph (touch.fingerId, gesture);
        }
    }

    private void HandleMove (Touch touch)
    {
        if (!activeGestures.ContainsKey (touch.fingerId)) {
            return;
        }

        GestureInfo gestureInfo = activeGestures [touch.fingerId];

        // Once a gesture counts as a move it stays one. Otherwise the frame delta or the distance
        // from the last recorded touch must exceed the limit. Small moves are not recorded, so a
        // slow drag is measured from its start: with a 26 px limit and 5 px per frame, it becomes
        // a move on the sixth frame at 30 px.
        if (gestureInfo.isMoveGesture || touch.deltaPosition.magnitude > tapMoveLimit ||
            (gestureInfo.LastTouch.position - touch.position).magnitude > tapMoveLimit) {
            
            gestureInfo.isMoveGesture = true;
            // Only moving touches are added after Began, so small jitter never enters the touch
            // history.
            gestureInfo.AddTouch (touch);
            gestureInfo.moveCount++;
            foreach (MoveHandler mh in this.moveHandlers) {
                mh (touch.fingerId, gestureInfo);
            }
        }
    }

    private void HandleStationary (Touch touch)
    {
    }

    private void HandleTouchEnded (Touch touch)
    {
        if (!activeGestures.ContainsKey (touch.fingerId)) {
            return;
        }

        GestureInfo gestureInfo = activeGestures [touch.fingerId];
        // The end touch is added before the total delta is taken.
        gestureInfo.AddTouch (touch);

        Vector2 positionDelta = gestureInfo.GetTotalDeltaPosition ();
        float distance = positionDelta.magnitude;

        // One end can fire tap, then move, then release handlers, in that order.
        if    (touch.tapCount > 0) { // TouchPhase.Ended, tapcount for this finger.
                foreach (TapHandler th in this.tapHandlers) {
                    th (touch.fingerId, touch.tapCount, gestureInfo);
                }
        }

        if (distance > this.tapMoveLimit) {
            foreach (MoveHandler mh in this.moveHandlers) {
                mh (touch.fingerId, gestureInfo);
            }
        }

        foreach (ReleaseHandler rh in this.releaseHandlers) {
            rh (touch.fingerId, gestureInfo);
        }
        
        // Removed only after every handler has seen the gesture; a later Began for the same
        // fingerId starts a fresh gesture.
        activeGestures.Remove (touch.fingerId);
    }


    private void HandleTouchCanceled (Touch touch)
    {
        if (!activeGestures.ContainsKey (touch.fingerId)) {
            return;
        }
        // No handler is told, so a listener that saw the press never gets a release for this
        // finger.
        activeGestures.Remove (touch.fingerId);
    }

    public float GetTapMoveLimit() {
        return this.tapMoveLimit;
    }
}
