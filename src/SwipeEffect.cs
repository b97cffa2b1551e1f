/*
 * Plays a short flickering light on spawn and draws one trail per active swipe gesture, with swipe
 * and hit sounds. HandleSwipe records each gesture's last activity time, and on first use it
 * creates a trail along with a ManageTrail coroutine. The coroutine plays swipe sounds while the
 * gesture stays active, then destroys the trail and clears both dictionaries, so the next swipe
 * with that gesture gets a fresh trail. A static list of live instances lets DestroyAll remove
 * them all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwipeEffect : MonoBehaviour {
	
	public float lightIntensityStartMin = 2;
	
	public float lightIntensityStartMax = 4;
	
	private float lightIntensityStart;
	
	public float lightAnimationTimeMin = 0.1f;
	
	public float lightAnimationTimeMax = 0.2f;
	
	private float lightAnimationTime;
	
	private float lightAnimationStartTime;
	
	private Light managedLight = null;
	
	private bool hasLightOn = false;
	
	public TrailRenderer trailPrefab;
	
	
	public float frameIntensityFactorMin = 0.5f;
	
	public float frameIntensityFactorMax = 1.5f;
	
	public AudioClip[] swipeSounds;
	
	public AudioClip[] hitSounds;
	
	private float lastHitSoundPlayTime;
	
	private Dictionary<GestureInfo, TrailRenderer> currentTrails = new Dictionary<GestureInfo, TrailRenderer>();
	
	private Dictionary<GestureInfo, float> lastGestureActivity = new Dictionary<GestureInfo, float>();
	
	/// <summary>
	/// Filled in Start and emptied in OnDestroy; Destroy is deferred until later in the frame, so
	/// DestroyAll's loop does not see the list change.
	/// </summary>
	private static List<SwipeEffect> activeObjects = new List<SwipeEffect>();
	
	public static void DestroyAll() {
		foreach (SwipeEffect obj in activeObjects) {
			UnityEngine.Object.Destroy(obj.gameObject);
		}
	}
	
	void Start() {
		activeObjects.Add(this);
		
		if (gameObject.GetComponentInChildren<Light>()) {
			managedLight = gameObject.GetComponentInChildren<Light>();
			
			lightIntensityStart = UnityEngine.Random.Range(lightIntensityStartMin, lightIntensityStartMax);
			lightAnimationTime = UnityEngine.Random.Range(lightAnimationTimeMin, lightAnimationTimeMax);
			
			lightAnimationStartTime = Time.time;
			hasLightOn = true;
		}
	}
	
	void Update() {
		if (Time.timeScale == 0) {
			return;	
		}
		
		if (managedLight != null) {
			float elapsedTime = Time.time - lightAnimationStartTime;
			
			if (elapsedTime > lightAnimationTime) {
				managedLight.intensity = 0;
				managedLight.enabled = false;
				hasLightOn = false;
				managedLight = null;
				return;
			}
			
			// Fades linearly to zero over lightAnimationTime, with a random factor each frame; for
			// example, a start of 3, a time of 0.2 and 0.1 elapsed give 1.5, which is then scaled
			// to between 0.75 and 2.25.
			float intensity = Mathf.Lerp(lightIntensityStart, 0, elapsedTime / lightAnimationTime);
			
			intensity *= UnityEngine.Random.Range(frameIntensityFactorMin, frameIntensityFactorMax);
			
			managedLight.intensity = intensity;
		}			
	}
	
	public void HandleSwipe(GestureInfo gesture, RaycastHit2D[] hitInfos) {
		if (lastGestureActivity.ContainsKey(gesture)) {
			lastGestureActivity.Remove(gesture);
		}
		
		// Remove then Add overwrites the timestamp, which ManageTrail reads to decide whether the
		// gesture is still active.
		lastGestureActivity.Add(gesture, Time.realtimeSinceStartup);
		
		TrailRenderer trail = null;
		
		if (currentTrails.ContainsKey(gesture)) {
			trail = currentTrails[gesture];	
		}
		
		// A trail whose object was destroyed compares equal to null, so a new one replaces it.
		if (trail == null) {
			trail = Instantiate(trailPrefab) as TrailRenderer;
			
			if (currentTrails.ContainsKey(gesture)) {
				currentTrails.Remove(gesture);
			}
			currentTrails.Add(gesture, trail);
			
			StartCoroutine(ManageTrail(gesture, trail));
		}
		
		Vector2 position = gesture.LastTouch.position;
		Ray ray = Camera.main.ScreenPointToRay(position);
		// The trail follows the touch at 10 units in front of the camera along its ray.
		Vector3 trailPosition = ray.GetPoint(10);
		
		// Set the position of the trail
		trail.transform.position = trailPosition;
		
		if (hitInfos != null && hitInfos.Length > 0) {
			trail.gameObject.particleSystem.Emit(5);
			
			// Only hits whose Health is at or below zero are counted; when there are none, a hit
			// sound plays, at most once per 0.1 seconds of real time.
			int enemyHitCount = 0;
			
			foreach (RaycastHit2D hitInfo in hitInfos) {
				GameObject hitGameObject = hitInfo.collider.gameObject;
				// Check if we hit sliceable object
				Health health = hitGameObject.GetComponent<Health>();
				if (health != null && health.health <= 0) {
					enemyHitCount++;
				}
			}
			
			// if we didn't hit any sliceable element, but hit something, play hit sound
			if (enemyHitCount == 0 && Time.realtimeSinceStartup - lastHitSoundPlayTime > 0.1f) {
				trail.audio.PlayOneShot(hitSounds[UnityEngine.Random.Range(0, hitSounds.Length)]);
				lastHitSoundPlayTime = Time.realtimeSinceStartup;
			}
		}
	}
	
	IEnumerator ManageTrail(GestureInfo gesture, TrailRenderer trail) {
		// The gesture counts as active if it was refreshed within the last 0.1 seconds at the time
		// of the check; each pass waits the clip length plus 0.1 seconds before checking again.
		while (lastGestureActivity.ContainsKey(gesture) && (Time.realtimeSinceStartup - lastGestureActivity[gesture]) < 0.1f) {
			AudioClip playClip = swipeSounds[UnityEngine.Random.Range(0, swipeSounds.Length)];
			trail.gameObject.audio.PlayOneShot(playClip);
			yield return new WaitForSeconds(playClip.length + 0.1F);
		}
		
		Destroy(trail.gameObject);
		currentTrails.Remove(gesture);
		lastGestureActivity.Remove(gesture);
	}
	
	void OnDestroy() {
		foreach (TrailRenderer trail in currentTrails.Values) {
			if (trail.gameObject != null) {
				Destroy(trail.gameObject);
			}
		}
		activeObjects.Remove(this);
	}
}
