/*
 * Turns gestures from the sibling TouchScreenGestureReader into game actions. Start registers this
 * class's handlers with the reader. Taps are cast into the scene as a point, and the nearest enemy
 * hit is attacked through the GameManager's smasher. Every move gesture is forwarded to the
 * registered swipe handlers.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(TouchScreenGestureReader))]
public class GameInputController : Singleton<GameInputController> {
	private TouchScreenGestureReader gestureReader;
	private GestureInfo currentMouseGesture;

	public delegate void SwipeHandler(GestureInfo gestureInfo);
	
	/// <summary>
	/// Handlers run in registration order; registering the same one twice makes it run twice, and
	/// UnRegisterSwipeHandler removes one occurrence.
	/// </summary>
	private List<SwipeHandler> swipeHandlers = new List<SwipeHandler>();
	
	private void Start()
	{
		gestureReader = gameObject.GetComponent<TouchScreenGestureReader>();
		if (gestureReader == null)
		{
			Debug.LogWarning("GameInputController - gameobject doesn't contain gesture reader.");
			return;
		}
		gestureReader.RegisterMoveHandler(MoveHandler);
		gestureReader.RegisterTapHandler(TapHandler);
		gestureReader.RegisterReleaseHandler(ReleaseHandler);
		gestureReader.RegisterPressHandler(PressHandler);
	}

	private void Update()
	{
	}
	
	public void RegisterSwipeHandler(SwipeHandler handler)
	{
		swipeHandlers.Add(handler);
	}
	
	public void UnRegisterSwipeHandler(SwipeHandler handler)
	{
		swipeHandlers.Remove(handler);
	}
	
	public int CountSwipeHandlers()
	{
		return swipeHandlers.Count;
	}
	
	/// <summary>
	/// Builds a synthetic touch with fingerId -1 from the mouse position, measures its delta from
	/// the gesture's last touch, and appends it to the gesture.
	/// </summary>
	private void AddMouseTouch(GestureInfo gesture, TouchPhase phase)
	{
		MyTouch lastTouch = gesture.LastTouch;
		
		MyTouch touch = new MyTouch();
		touch.fingerId = -1;
		touch.phase = phase;
		touch.position = Input.mousePosition;
		touch.deltaPosition = touch.position - lastTouch.position;
		
		gesture.AddTouch(touch);
	}
	
	private void TapAttack(RaycastHit2D[] hitInfos)
	{		
		RaycastHit2D closestHit = hitInfos[0];
		GameObject closestEnemy = hitInfos[0].collider.gameObject;
		
		// pick the hit object closest to the camera
		if (hitInfos.Length > 0)
		{
			foreach (RaycastHit2D hit in hitInfos)
			{
				GameObject go = hit.collider.gameObject;
				
				// The hit with the lowest z wins; on equal z the earlier hit in the array is kept.
				if (go.transform.position.z < closestEnemy.transform.position.z)
				{
					closestHit = hit;
					closestEnemy = go;
				}
			}
		}
		
		
		SmashEnemy enemy = closestEnemy.GetComponent<SmashEnemy>();
		if (enemy == null)
		{
			Debug.LogError("GameInputController::TapAttack - no SmashEnemy component to attack in '" + closestEnemy.name + "' at " + closestEnemy.transform.position);
			return;
		}

		Smasher smasher = Singleton<GameManager>.Instance.smasher;
		smasher.Attack(enemy, closestHit.point);
	}
			
	public void TapHandler(int fingerId, int tapCount, GestureInfo gesture) 
	{
		// Taps are ignored while time is stopped.
		if (Time.timeScale == 0)
			return;
		
		Vector2 pos = gesture.LastTouch.position;
		Ray ray = Camera.main.ScreenPointToRay(pos);
		
		// Distance 0 is the ray's origin, so the tap is tested as a single world point passed as
		// both arguments.
		Vector3 point = ray.GetPoint(0.0f);
		
		RaycastHit2D[] hitInfos = Singleton<GameManager>.Instance.GetHitEnemies(point, point);
		
		if (hitInfos != null && hitInfos.Length > 0)
		{
			TapAttack(hitInfos);
		}
	}
	
	public void MoveHandler(int fingerId, GestureInfo gesture) 
	{
		foreach (SwipeHandler handler in swipeHandlers)
		{
			handler(gesture);
		}
	}
	
	public void ReleaseHandler(int fingerId, GestureInfo gesture) 
	{
	}
	public void PressHandler(int fingerId, GestureInfo gesture) 
	{
	}
}
