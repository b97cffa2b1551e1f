/*
 * Bounces a dropped body part off a floor height, and destroys it after five seconds or once it
 * leaves view.
 */
using UnityEngine;

public class SmashDroppedBodypart : MonoBehaviour
{
	public float minYPosition;
	
	void Start() 
	{
		Invoke("DestroyGameObject", 5.0f);
	}

	void DestroyGameObject()
	{
		Destroy(gameObject);
	}
	
	void Update() 
	{
		if (transform.position.y < minYPosition)
		{
			if (rigidbody.velocity.y < 0)
			{
				Vector3 velocity = rigidbody.velocity;
				// Example: a velocity of (2, -4) becomes (0.7, 2).
				velocity.y = -velocity.y / 2.0f;
				velocity.x *= 1.1f;
				velocity.x -= 1.5f;
				rigidbody.velocity = velocity;
			}
		}
	}
	
	void OnBecameInvisible()
	{
		DestroyGameObject();
	}
}
