// Stand-in for the tk2d (2D Toolkit) scrollable area: the toolkit is not on this machine. The values are kept, nothing scrolls.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float ContentLength { get; set; }
	public float Value { get; set; }
}
