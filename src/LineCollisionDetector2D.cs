/*
 * Sweeps a line from last frame's position to the current one for each configured offset and
 * passes each non-empty hit array to every registered handler. OnEnable builds the layer mask from
 * the layer names, and with no names the mask stays 0 and the linecast checks all layers.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineCollisionDetector2D : MonoBehaviour 
{
	public delegate void CollisionHandler(RaycastHit2D[] hitInfos);
	
	public bool endOnFirstHit = false;
	public string[] collideLayerNames;
	
	public Vector2[] testPointOffsetsFromCenter;		// Added to both test coordinates so we don't get Edge Hits

	private List<CollisionHandler> collisionHandlers = new List<CollisionHandler>();
	
	private int layerMask;
	
	private Vector2 previousWorldPosition;
	
	void OnEnable()
	{
		// Setup layer mask
		layerMask = 0;
		if(collideLayerNames != null && collideLayerNames.Length > 0)
		{
			foreach (string layerName in collideLayerNames)
			{
				layerMask = layerMask | (1 << LayerMask.NameToLayer(layerName));
			}
		}
		
		// Resetting here keeps a re-enable from sweeping across any distance moved while disabled.
		previousWorldPosition = transform.position;
	}
	
	void Update()
	{
		Vector2 currentWorldPosition = transform.position;

		RaycastHit2D[] hitInfos;
		foreach(Vector2 offset in testPointOffsetsFromCenter)
		{
			if(layerMask != 0)
				hitInfos = Physics2D.LinecastAll(previousWorldPosition + offset, currentWorldPosition + offset, layerMask);
			else
				hitInfos = Physics2D.LinecastAll(previousWorldPosition + offset, currentWorldPosition + offset);
			
			if(hitInfos != null && hitInfos.Length > 0)
			{
				foreach(CollisionHandler handler in collisionHandlers)
				{
					handler(hitInfos);
				}
				// With endOnFirstHit set, the remaining offsets are skipped after the first offset
				// that hits, so handlers run at most once per frame.
				if(endOnFirstHit)
					break;
			}
		}
		
		previousWorldPosition = transform.position;
	}
	
	public void RegisterCollisionHandler(CollisionHandler handler)
	{
		collisionHandlers.Add(handler);
	}
}
