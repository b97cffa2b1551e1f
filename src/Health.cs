/*
 * Subtracts damage from health and broadcasts OnDeath once when it reaches zero, which destroys
 * the object; otherwise broadcasts OnDamageReceived.
 */
using UnityEngine;

public class Health : MonoBehaviour 
{
	public float health = 100.0f;
	
	private bool deadAlready = false;
	
	public void OnDamage (float amount)
	{
		if(deadAlready)
			return;
		
		health -= amount;

		if (health <= 0) 
		{
			gameObject.BroadcastMessage("OnDeath");
			deadAlready = true;
		}
		else
		{
			gameObject.BroadcastMessage("OnDamageReceived");
		}
			
	}

	void OnDeath()
	{
		Destroy(gameObject);
	}
}
