// Stand-in for the tk2d (2D Toolkit) sprite: the toolkit is not on this machine. It keeps what it was made from, nothing is drawn.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Vector3 scale = Vector3.one;
	public Texture2D texture;
	public Rect region;
	public Vector2 anchor;
	public float pixelsPerMeter = 1f;

	// a new object "Sprite" holding a sprite of the texture's region
	public static GameObject CreateFromTexture(Texture2D texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		GameObject go = new GameObject("Sprite");
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.texture = texture;
		sprite.region = region;
		sprite.anchor = anchor;
		if (size != null) sprite.pixelsPerMeter = size.pixelsPerMeter;
		return go;
	}
}
