// Stand-in for the tk2d (2D Toolkit) UI drag item: the toolkit is not on this machine.
using UnityEngine;

// While its item is held, the object follows the touch in the world, keeping the grab offset and its own z.
public class tk2dUIDragItem : MonoBehaviour
{
	public tk2dUIItem uiItem;

	bool dragging;
	Vector3 grabOffset;

	void Awake()
	{
		if (uiItem == null) uiItem = GetComponent<tk2dUIItem>();
	}

	// after every Update, so the manager has already read this frame's touch
	void LateUpdate()
	{
		if (uiItem == null || !uiItem.IsPressed || Camera.main == null) { dragging = false; return; }
		Vector3 touchPoint = Camera.main.ScreenPointToRay(uiItem.Touch.position).GetPoint(0f);
		Vector3 p = transform.position;
		if (!dragging)
		{
			dragging = true;
			grabOffset = new Vector3(p.x - touchPoint.x, p.y - touchPoint.y, 0f);
			return;
		}
		transform.position = new Vector3(touchPoint.x + grabOffset.x, touchPoint.y + grabOffset.y, p.z);
	}
}
