/*
 * After delayBeforeDropContainers seconds, hands each listed container to the GameManager as
 * dropped at this object's position. If the array is null or empty, nothing is scheduled.
 */
using UnityEngine;

public class LevelStartPlayerTip : MonoBehaviour 
{
	public SmashContainer[] dropContainers;	
	public float delayBeforeDropContainers = 3.0f;
	
	void Start () 
	{
		if(dropContainers != null && dropContainers.Length > 0)
		{
			Invoke("DropContainers", delayBeforeDropContainers);
		}
	}

	void DropContainers()
	{
		int i = 0;
		foreach(SmashContainer container in dropContainers)
		{
			Vector3 pos = transform.position;
			pos.z += i * 0.01f;		// Offset so that meteors come down nicely in order
			i++;
			
			GameManager.Instance.OnSmashContainerDropped(pos, container);
		}
	}
}
