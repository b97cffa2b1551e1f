// Stand-in for the tk2d (2D Toolkit) UI manager: the toolkit is not on this machine. The host puts one in the scene.
using System.Collections.Generic;
using UnityEngine;

// Turns Input.touches into presses of the tk2dUIItem under each finger (a ray from Camera.main into the 3D colliders).
public class tk2dUIManager : MonoBehaviour
{
	readonly Dictionary<int, tk2dUIItem> pressed = new Dictionary<int, tk2dUIItem>();

	void Update()
	{
		foreach (Touch touch in Input.touches)
		{
			tk2dUITouch t = new tk2dUITouch(touch);
			tk2dUIItem item;
			pressed.TryGetValue(touch.fingerId, out item);
			switch (touch.phase)
			{
				case TouchPhase.Began:
					if (item != null) { item.Drop(); pressed.Remove(touch.fingerId); }
					item = ItemAt(touch.position);
					if (item == null) break;
					pressed[touch.fingerId] = item;
					item.Press(t);
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					if (item != null) item.Move(t);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					if (!pressed.Remove(touch.fingerId)) break;
					if (item == null) break; // destroyed while held
					if (!item.CanReact) { item.Drop(); break; }
					bool click = touch.phase == TouchPhase.Ended && ItemAt(touch.position) == item;
					item.Release(t, click);
					break;
			}
		}
	}

	// the enabled, active item on the nearest collider hit (or on the collider's parents)
	static tk2dUIItem ItemAt(Vector2 screenPosition)
	{
		Camera cam = Camera.main;
		if (cam == null) return null;
		RaycastHit hit;
		if (!Physics.Raycast(cam.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity) || hit.collider == null) return null;
		for (Transform tr = hit.collider.transform; tr != null; tr = tr.parent)
		{
			tk2dUIItem item = tr.GetComponent<tk2dUIItem>();
			if (item != null) return item.CanReact ? item : null;
		}
		return null;
	}
}
