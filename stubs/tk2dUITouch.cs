// Stand-in for the tk2d (2D Toolkit) UI touch: the toolkit is not on this machine.
using UnityEngine;

public struct tk2dUITouch
{
	public Vector2 position;
	public int fingerId;

	public tk2dUITouch(Vector2 position, int fingerId) { this.position = position; this.fingerId = fingerId; }
	public tk2dUITouch(Touch touch) { position = touch.position; fingerId = touch.fingerId; }
}
