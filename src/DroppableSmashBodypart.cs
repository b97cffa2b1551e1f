/*
 * Swaps a live body part for a physics copy. Drop spawns the prefab at this part's world pose,
 * knocks it with a random explosion force and spin, passes on the floor height, and then hides the
 * original.
 */
using UnityEngine;

public class DroppableSmashBodypart : MonoBehaviour {
	public SmashDroppedBodypart droppedBodypartPrefab;
	public bool droppableBeforeDeath;
	
	private float minBodypartY = 0;
	
	public void Drop(float removalForce, float minBodypartY)
	{
		SmashDroppedBodypart bodypart = Instantiate(droppedBodypartPrefab) as SmashDroppedBodypart;
		bodypart.transform.position = transform.position;
		bodypart.transform.rotation = transform.rotation;
		// lossyScale is the world scale, which matches because the spawned copy has no parent.
		bodypart.transform.localScale = transform.lossyScale;
		
		Vector3 explosionPoint = transform.position;
		explosionPoint.y -= 1.0f;
		explosionPoint.x += Random.Range(0.5f, 1.0f);
		
		// For removalForce 1 the random 50–500 base is multiplied by 1.75, giving 87.5–875; at 0
		// it is multiplied by 0.25. The blast point sits below and to the right, so the part is
		// pushed up and to the left.
		bodypart.rigidbody.AddExplosionForce(Random.Range(50.0f, 500.0f) * (0.25f + 1.5f*removalForce), explosionPoint, 10.0f);
		bodypart.rigidbody.AddTorque(0.0f, 0.0f, Random.Range(-350.0f, 350.0f));
		
		bodypart.minYPosition = minBodypartY;
		
		gameObject.SetActive(false);
	}
}
