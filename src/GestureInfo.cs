/*
 * Tracks one touch gesture from touches fed in order through AddTouch. It keeps the first,
 * previous and latest touch, and times the gesture with Time.realtimeSinceStartup, so callers can
 * read position deltas and elapsed time.
 */
using UnityEngine;

public class GestureInfo
{
    private float startTime;
    private float? endTime;

    private bool firstTouchSet = false;
    private MyTouch firstTouch;
    private MyTouch previousTouch;
    private MyTouch lastTouch;

    public bool isMoveGesture = false;
    public int moveCount = 0;

    public GestureInfo ()
    {
    }

    public void AddTouch (Touch touch)
    {
        AddTouch (new MyTouch (touch));
    }



    public void AddTouch (MyTouch touch)
    {
        // The first touch also becomes previousTouch, so GetLatestDeltaPosition returns zero until
        // a second touch arrives.
        if (!firstTouchSet) {
            firstTouch = touch;
            previousTouch = touch;
            startTime = Time.realtimeSinceStartup;
            firstTouchSet = true;
        } else {
            previousTouch = lastTouch;
        }

        if (touch.phase == TouchPhase.Ended) {
            // An Ended touch fixes the gesture's duration.
            endTime = Time.realtimeSinceStartup;
        }

        lastTouch = touch;

    }

    public MyTouch FirstTouch {
        get {
            return this.firstTouch;
        }
    }
    
    public MyTouch PreviousTouch {
        get {
            return this.previousTouch;
        }
    }


    public MyTouch LastTouch {
        get {
            return this.lastTouch;
        }
    }

    public Vector2 GetLatestDeltaPosition ()
    {
        return lastTouch.position - previousTouch.position;
    }

    public Vector2 GetTotalDeltaPosition ()
    {
        return lastTouch.position - firstTouch.position;
    }

    public float GetTotalDeltaTime ()
    {
        // Until an Ended touch arrives, the duration keeps growing with real time.
        if (endTime != null) {
            return (float)endTime - startTime;
        }

        return Time.realtimeSinceStartup - startTime;
    }
}
