/*
 * Tilts the object about Z each frame by a wind-driven lean plus Perlin noise sway and, if a
 * background loader is set, moves it over a pixel point of the loaded background image. Start
 * randomizes the noise offset and wind factors within their min/max ranges so that instances sway
 * out of step, and OnEnable hides the renderer until a coroutine has placed the object.
 */
using UnityEngine;
using System.Collections;

public class HangingPumpkinController : MonoBehaviour 
{
	private Perlin noise;
	private float noiseOffset;
	
	public float noiseSpeed = 0.1f;
	public float noiseStrength = 5f;

	public Vector2 pumpkinBGImageTargetPosition;
	public BackgroundPictureLoader backgroundPictureLoader;

	public float minWindTurnFactor = 15f;
	public float maxWindTurnFactor = 25f;
	private float windTurnFactor;
	
	public float minWindTurnAngleLimit = 80f;
	public float maxWindTurnAngleLimit = 95f;
	private float windTurnAngleLimit;

	// Use this for initialization
	void Start () 
	{
		noise = new Perlin();
		noiseOffset = Random.Range(1, 100000);

		windTurnFactor = Random.Range(minWindTurnFactor, maxWindTurnFactor);
		windTurnAngleLimit = Random.Range(minWindTurnAngleLimit, maxWindTurnAngleLimit);
	}
	
	void OnEnable()
	{
		if (backgroundPictureLoader != null)
		{
			// Disable until background image has loaded
			renderer.enabled = false;
			// The coroutine polls once per frame, and if the object is deactivated before the
			// image appears it exits with the renderer still hidden.
			StartCoroutine(SetObjectPosition());
		}
	}
	
	IEnumerator SetObjectPosition()
	{
		tk2dSprite backgroundSprite = backgroundPictureLoader.bgImage;
		while (gameObject.activeInHierarchy && backgroundSprite == null)
		{
			yield return true;	// Wait until next frame
			backgroundSprite = backgroundPictureLoader.bgImage;
		}
		
		if (!gameObject.activeInHierarchy)
		{
			yield break;
		}
		
		// Great, background image has loaded, position the object then
		Vector3 newPos = backgroundSprite.transform.position;
		newPos.z -= 0.1f;	// To bring pumpkin forward in Z
		// This is the target's pixel offset from the image centre times world units per pixel,
		// e.g. width 1024 and target x 612 is 100 pixels right of centre.
		newPos.x += (backgroundSprite.scale.x / GameManager.worldPixelsPerMeter) * 
			(pumpkinBGImageTargetPosition.x - (backgroundPictureLoader.imageWidth / 2f));
		// Y is subtracted, so a larger pixel y places the object lower.
		newPos.y -= (backgroundSprite.scale.y / GameManager.worldPixelsPerMeter) * 
			(pumpkinBGImageTargetPosition.y - (backgroundPictureLoader.imageHeight / 2f));
		
		transform.position = newPos;
		renderer.enabled = true;
	}
	
	void Update () 
	{
		float windAngle = -windTurnFactor * GameManager.Instance.GetCurrentWindStrength();
		// Only the negative side is clamped: factor 20 and strength 5 give -100, which is held at
		// -90 when the limit is 90.
		if(windAngle < -windTurnAngleLimit)
			windAngle = -windTurnAngleLimit;
	
		// Sway amplitude grows by 10 per unit of wind strength.
		float noiseAmount = (noiseStrength + 10f * GameManager.Instance.GetCurrentWindStrength()) *this.noise.Noise((Time.time + noiseOffset) * noiseSpeed);
		float finalAngle = windAngle + noiseAmount;
		
		gameObject.transform.eulerAngles = new Vector3(0, 0, finalAngle);
	}
}
