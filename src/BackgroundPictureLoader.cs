/*
 * Loads a background texture and turns it into a tk2d sprite parented at this object's origin. The
 * texture comes from a URL when one is set, or otherwise from a bytes TextAsset in Resources. The
 * download coroutine falls back to the resource when the request errors or returns no texture, but
 * only if a resource name exists. CreateSprite scales the sprite to cover a 1920x1080 reference
 * frame at the current screen aspect.
 */
using UnityEngine;
using System.Collections;

public class BackgroundPictureLoader : MonoBehaviour {
	public int imageWidth;
	public int imageHeight;
	public string imageResourceName = string.Empty;
	
	public string bgImageURL = string.Empty;
	
	public tk2dSprite bgImage;
	
	public bool mipmap;
	
	public Vector2 spriteAnchorPoint;
	
	private bool fillWindow = true;
	
	private void Awake()
	{
		// Nothing loads unless both dimensions are positive and at least one source is given.
		if (imageWidth <= 0 || imageHeight <= 0)
			return;
		
		if (string.IsNullOrEmpty(imageResourceName) && string.IsNullOrEmpty(bgImageURL))
			return;
		
		if (!string.IsNullOrEmpty(bgImageURL))
		{
			StartCoroutine(LoadBGImageWWW());
		}
		else
		{
			LoadBGImageResource();
		}
	}
	
	private void LoadBGImageResource()
	{
		TextAsset asset = Resources.Load(imageResourceName) as TextAsset;
		Texture2D texture = new Texture2D(imageWidth, imageHeight, TextureFormat.RGB565, mipmap);
		texture.name = "BackgroundImage-" + imageResourceName;
		texture.LoadImage(asset.bytes);
		
		CreateSprite(texture);
	}
	
	private IEnumerator LoadBGImageWWW()
	{
		WWW bgImageLoader = new WWW(bgImageURL);
		yield return bgImageLoader;
		
		if (bgImageLoader.error != null || bgImageLoader.texture == null)
		{
			if (string.IsNullOrEmpty(imageResourceName))
			{
				Debug.LogError("BackgroundPictureLoader::LoadBGImageWWW - " + name + " could not load background image from " + bgImageURL + ": " + bgImageLoader.error);
				yield break;
			}
				
			LoadBGImageResource();
			yield break;
		}
		
		Texture2D texture = bgImageLoader.texture;
		
		CreateSprite(texture);
	}
	
	private void CreateSprite(Texture2D texture)
	{
		float scaleX = 1;
		float scaleY = 1;
		
		if (fillWindow)
		{
			float targetAspect = 16.0f / 9.0f;
			
			float screenAspect = (float)Screen.width / Screen.height;
			
			float normalizedScreenAspect = screenAspect / targetAspect;
			
			float screenScaleX = 1920.0f / imageWidth;
			float screenScaleY = 1080.0f / imageHeight;
			
			float aspectScaleX = screenScaleX * normalizedScreenAspect;
			float aspectScaleY = screenScaleY * ( 1 / normalizedScreenAspect);
			
			// Example: a 1280x720 image on a 1024x768 screen gives normalized aspect 0.75, screen
			// scales of 1.5, and aspect scales of 1.125 and 2, so both axes use 2. Taking the same
			// maximum for X and Y keeps the scaling uniform.
			scaleX = Mathf.Max(aspectScaleX, aspectScaleY, screenScaleX, screenScaleY);
			scaleY = Mathf.Max(aspectScaleX, aspectScaleY, screenScaleX, screenScaleY);
		}
		
		float worldPixelsPerMeter = GameManager.worldPixelsPerMeter;
		
		GameObject go = tk2dSprite.CreateFromTexture(texture, tk2dSpriteCollectionSize.PixelsPerMeter(worldPixelsPerMeter), new Rect(0, 0, texture.width, texture.height), spriteAnchorPoint);
		
		bgImage = go.GetComponent<tk2dSprite>();
		if (bgImage != null)
		{
			// The z component reuses scaleY.
			bgImage.scale = new Vector3(scaleX, scaleY, scaleY);
			bgImage.transform.parent = transform;
			bgImage.transform.localPosition = Vector3.zero;
			bgImage.name = name;
		}
		else
		{
			Debug.LogError("BackgroundPictureLoader::CreateSprite - could not create sprite from texture " + texture);
		}
	}
}
