/*
 * Drives an enemy, or a friend when isFriend is set. Releasing a click on it sends the smasher to
 * attack the touched point. Large damage can knock off a body part. On death it may drop a
 * container, drops all its body parts, spawns a death effect and informs GameManager. Each frame
 * it reports once when it reaches the smasher and slows or speeds its motor by the wind. A friend
 * that leaves the screen past the smasher counts as saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmashEnemy : MonoBehaviour
{
	public float smashContainerDropProbability = 0.1f;
	public float pointsForKill = 1.0f;
	public GameObject dropPoint;
	public GameObject escapeEffect;
	public GameObject deathEffectPrefab;
	public SmashContainer[] droppableContainers;
	public bool isFriend;

	float initialHealth = 100.0f;
	/// <summary>
	/// The health at the last damage message, used to measure how much damage arrived since then.
	/// </summary>
	float lastHealth = 100.0f;
	bool caughtSmasher = false;
	tk2dUIItem uiItem;
	Vector2 originalMoveSpeed;
	SimpleObjectMover motor;

	void Awake()
	{
		uiItem = gameObject.GetComponent<tk2dUIItem>();
		if (uiItem == null)
		{
			Debug.LogError("SmashEnemy::Awake - to tk2DUIItem found from " + this.name + ".");
		}

		initialHealth = gameObject.GetComponent<Health>().health;
		lastHealth = initialHealth;
	}

	void Start()
	{
		if (uiItem != null)
		{
			uiItem.OnRelease += OnButtonRelease;
		}
		motor = gameObject.GetComponent<SimpleObjectMover>();
		if (motor)
		{
			originalMoveSpeed = gameObject.GetComponent<SimpleObjectMover>().speed;
		}
	}

	void OnButtonRelease()
	{
		if (GameManager.Instance.smasher == null)
		{
			Debug.LogError("SmashEnemy - " + this.name + " at " + transform.position + " was clicked but GameManager.smasher is null!");
			return;
		}

		Smasher smasher = GameManager.Instance.smasher;
		Vector2 touchPosition = uiItem.Touch.position;
		Ray ray = Camera.main.ScreenPointToRay(touchPosition);
		// The ray distance puts the attack point one unit short of the enemy's depth. For example,
		// a camera at z −10 and an enemy at z 0 give a distance of 9.
		Vector3 attackPos = ray.GetPoint(transform.position.z - Camera.main.transform.position.z - 1.0f);
		smasher.Attack(this, attackPos);
	}

	void OnDamageReceived()
	{
		float health = gameObject.GetComponent<Health>().health;
		// Hits under 20 health only update the baseline.
		if (lastHealth - health < 20.0f)
		{
			// Smallish deal - kind of ignore
			lastHealth = health;
			return;
		}

		// 30% of the larger hits also drop nothing.
		if (Random.Range(0.0f, 1.0f) < 0.3)
		{
			// Use less bodyparts
			lastHealth = health;
			return;
		}
		float damage = lastHealth - health;
		lastHealth = health;

		DroppableSmashBodypart[] bodyparts = gameObject.GetComponentsInChildren<DroppableSmashBodypart>();
		if (bodyparts != null && bodyparts.Length > 0)
		{
			// Make some parts droppable!
			List<DroppableSmashBodypart> droppables = new List<DroppableSmashBodypart>();
			foreach (DroppableSmashBodypart bodypart in bodyparts)
			{
				if (bodypart.droppableBeforeDeath) droppables.Add(bodypart);
			}

			if (droppables.Count > 0)
			{
				int randomIndex = Random.Range(0, droppables.Count);
				// The drop force grows with the hit's share of the starting health. For example,
				// 40 damage from 100 gives 0.9.
				droppables[randomIndex].Drop(0.5f + damage / initialHealth, transform.position.y);
			}
		}
	}
	
	void OnDeath()
	{
		SmashLevelDefinition currentLevel = GameManager.Instance.GetCurrentLevel();
		// The level's drop multiplier falls linearly over time. For example, 1.5 minus 2 minutes ×
		// 0.3 gives 0.9, so a 0.1 drop probability becomes 9%. Once the multiplier reaches zero or
		// below, a container can no longer drop.
		float actualDropRateMultiplier = currentLevel.enemyDropRateMultiplier
									   - (GameManager.Instance.ElapsedGameTime() / 60.0f * currentLevel.enemyDropRateMultiplierDecreasePerMinute);
		float distanceToSmasher = Mathf.Abs(transform.position.x - GameManager.Instance.smasher.transform.position.x);

		bool dropSomething = false;

		// A container also needs the enemy to lie within the smasher's visible distance.
		if (droppableContainers.Length > 0
		 && Random.Range(0.0f, 1.0f) < smashContainerDropProbability * actualDropRateMultiplier
		 && distanceToSmasher < GameManager.Instance.GetVisibleDistanceToSmasher())
		{
			int droppableIndex = Random.Range(0, droppableContainers.Length);
			SmashContainer container = droppableContainers[droppableIndex];

			if (container != null) {
				GameManager.Instance.OnSmashContainerDropped(this, container);
				dropSomething = true;
			}
			else {
				Debug.LogError("SmashEnemy::OnDeath - " + this.name + "'s droppable container at " + droppableIndex + " is null!");
			}
		}

		DroppableSmashBodypart[] bodyparts = gameObject.GetComponentsInChildren<DroppableSmashBodypart>();
		if (bodyparts != null && bodyparts.Length > 0)
		{
			// Drop everything!
			foreach (DroppableSmashBodypart bodypart in bodyparts)
			{
				float health = gameObject.GetComponent<Health>().health;
				float damage = lastHealth - health;
				// The force is the damage since the last message divided by 150, capped at 1. For
				// example, 75 damage gives 0.5.
				float removalForce = damage / 150.0f < 1.0f ? damage / 150.0f : 1.0f;

				bodypart.Drop(removalForce, transform.position.y);
			}
		}

		if (deathEffectPrefab != null)
		{
			GameObject deathEffect = Instantiate(deathEffectPrefab) as GameObject;
			deathEffect.transform.position = transform.position;
			deathEffect.SetActive(true);
		}

		GameManager.Instance.OnEnemyDeath(this, dropSomething);
	}

	void Update() 
	{
		if (!caughtSmasher && !isFriend)
		{
			// This is reported once, for non-friends only, when the enemy's x passes 0.5 short of
			// the smasher while the game is on.
			if (transform.position.x > GameManager.Instance.smasher.transform.position.x - 0.5f
			 && GameManager.Instance.IsGameOn())
			{
				GameManager.Instance.OnSmasherCaught(this);
				caughtSmasher = true;
			}
		}
		
		if (motor)
		{
			float windStrength = GameManager.Instance.GetCurrentWindStrength();
			// The wind is subtracted from the x speed the motor had at Start.
			motor.speed.x = originalMoveSpeed.x - windStrength;
		}
	}
	
	void OnBecameInvisible()
	{
		// A friend counts as saved only if it leaves view at an x beyond the smasher.
		if (transform.position.x > GameManager.Instance.smasher.transform.position.x && isFriend)
		{
			GameManager.Instance.OnFriendSaved(this);
			
			// Victory dance for our friend
			if (escapeEffect != null)
			{
				escapeEffect.SetActive(true);
			}
		}
	}

	void DestroyGameObject()
	{
		Destroy(gameObject);
	}
}
