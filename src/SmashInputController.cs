/*
 * Finds the scene object under a screen point by casting a ray from the main camera. On a tap, it
 * damages that object and spawns a tap effect where the ray hit. GetPointedGameObject writes the
 * raycast result into the shared hitInfo field, and HandleTapEnd reads hitInfo.point afterwards,
 * so the raycast must run before the effect is placed. Update returns early while the game is not
 * on or time is paused.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(TouchScreenGestureReader))]
public class SmashInputController : MonoBehaviour {
	
	#region prefabs used during runtime
	public GameObject tapSpellEffectPrefab;
	
	public GameObject swipeSpellEffectPrefab;
	#endregion
	
	#region internal variables
	TouchScreenGestureReader gestureReader;
	
	GestureInfo lastTap;
	
	GestureInfo lastMove;
	
	GestureInfo lastUiTouch;
	
	bool previousFireInput = false;
	Vector2 fireStartPos;
	bool swiping = false;
	RaycastHit hitInfo;
	#endregion
	
	void Start () {
		gestureReader = gameObject.GetComponent<TouchScreenGestureReader>();
	}
	
	void Update () {
		if (!Singleton<GameManager>.Instance.IsGameOn() || Time.timeScale == 0) { return; }
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
		}		
	}
	
	/// <summary>
	/// Casts at most 100 units and returns null when nothing is hit, so callers must null-check
	/// before relying on hitInfo.
	/// </summary>
	GameObject GetPointedGameObject(Vector2 screenPoint) {
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);
		if (Physics.Raycast(ray, out hitInfo, 100)) {
			Collider collider = hitInfo.collider;
			
			GameObject hitGameObject = collider.gameObject;
			
			return hitGameObject;
		}
		
		return null;
	}
	
	
	
	void HandleSwiping(Vector2 screenPoint) {
		
	}
	
	void HandleSwipeEnd(Vector2 screenPoint) {
		GameObject hitGameObject = GetPointedGameObject(screenPoint);
	}
	
	void HandleTapEnd(Vector2 screenPoint) {
		GameObject hitGameObject = GetPointedGameObject(screenPoint);
		if (hitGameObject != null) {
			Health health = hitGameObject.GetComponent<Health>();
			if (health != null) {
				// Damage is a random float from 50 to 150.
				health.OnDamage(UnityEngine.Random.Range(50f, 150f));
			}
			if (tapSpellEffectPrefab != null) {
				GameObject tapSpellEffect = Instantiate(tapSpellEffectPrefab) as GameObject;
				tapSpellEffect.transform.position = hitInfo.point;
			}
		}
	}
}
