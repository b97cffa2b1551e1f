/*
 * Holds an editable copy of a Unity Touch's fields, so gesture code can store touches or build
 * them by hand; the empty constructor leaves every field at its default.
 */
using UnityEngine;

// Simple copy of a Touch object.
public class MyTouch
{
    public Vector2 deltaPosition;
    public float deltaTime;
    public int fingerId;
    public TouchPhase phase;
    public Vector2 position;
    public Vector2 rawPosition;
    public int tapCount;

    public MyTouch ()
    {
    }

    public MyTouch (Touch touch)
    {
        this.deltaPosition = touch.deltaPosition;
        this.deltaTime = touch.deltaTime;
        this.fingerId = touch.fingerId;
        this.phase = touch.phase;
        this.position = touch.position;
        this.rawPosition = touch.rawPosition;
        this.tapCount = touch.tapCount;
    }
}
