// Stand-in for the tk2d (2D Toolkit) UI item (a button): the toolkit is not on this machine. tk2dUIManager presses it.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	// on click, sendMessageTarget gets this message, with this item as its argument (it must have the method)
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	[field: NonSerialized] public event Action OnDown;
	[field: NonSerialized] public event Action OnRelease;
	[field: NonSerialized] public event Action OnClick;

	tk2dUITouch touch;
	bool pressed;

	// the current touch, or the last one
	public tk2dUITouch Touch { get { return touch; } }
	public bool IsPressed { get { return pressed; } }

	// a disabled item, or one on an inactive object, does not react
	internal bool CanReact { get { return this != null && enabled && gameObject.activeInHierarchy; } }

	// down, release and click at once, the touch at the item's place on screen
	public void SimulateClick()
	{
		if (!CanReact) return;
		Camera cam = Camera.main;
		Vector2 at = cam != null ? (Vector2)cam.WorldToScreenPoint(transform.position) : touch.position;
		tk2dUITouch t = new tk2dUITouch(at, touch.fingerId);
		Press(t);
		Release(t, true);
	}

	internal void Press(tk2dUITouch t)
	{
		touch = t;
		pressed = true;
		if (OnDown != null) OnDown();
	}

	internal void Move(tk2dUITouch t) { touch = t; }

	internal void Release(tk2dUITouch t, bool click)
	{
		touch = t;
		pressed = false;
		if (OnRelease != null) OnRelease();
		if (!click) return;
		if (OnClick != null) OnClick();
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.RequireReceiver);
	}

	// a press that ends without release or click (the item went away)
	internal void Drop() { pressed = false; }
}
