/*
 * Applies one damage event at the Smash's position and can keep applying damage for a set time
 * afterwards. Start does the one-time work: it spawns the effect, damages the target directly,
 * deals area damage, can send a message to GameManager and can enable swipe attacks. It then
 * either destroys the Smash at once or keeps it alive for the longest of its timed windows. During
 * that time Update deals continuous area damage and random distributed strikes, each at most once
 * per 0.2 s. Every hit goes through ApplyDamage, which can spawn a follow-up Smash or effect at an
 * enemy the hit will kill.
 */
using UnityEngine;
using System.Collections.Generic;

public class Smash : MonoBehaviour
{
	/// <summary>
	/// Each Smash adds itself in Start and removes itself in OnDestroy, so this holds the Smashes
	/// that are currently live for DestroyAll.
	/// </summary>
	static List<Smash> activeSmashes = new List<Smash>();

	public float maxDirectDamage;
	public float minDirectDamage;
	public float maxExplosiveDamage;
	public float minExplosiveDamage;
	public float explosiveDamageRadius;
	public AnimationCurve explosionDamageDampening;
	public float continuousDamageWindIncreaseFactor = 0.0f;
	public float continuousDamageAddTime;
	public float maxContinuousDamage;
	public float minContinuousDamage;
	public float continuousDamageRadius;
	public AnimationCurve continuousDamageDampening;
	/// <summary>
	/// Set to Time.time in Start, so the first continuous tick is scaled by the time since start.
	/// </summary>
	float lastContinuousDamageApplyTime = 0.0f;
	public float distributedStrikesAddTime;
	public float distributedStrikeMinProbability;
	public float distributedStrikeMaxProbability;
	public float distributedStrikeMaxDistance;
	public AnimationCurve distributedStrikeProbabilityDampening;
	public SmashEffect distributedStrikeEffectPrefab = null;
	/// <summary>
	/// Rolled once in Start between the min and max probabilities, then used by every strike tick
	/// of this Smash.
	/// </summary>
	float distributedStrikeBaseProbability;
	float lastDistributedStrikesApplyTime = 0.0f;
	public float swipeAttackAllowTime = 0.0f;
	public SmashWeapon swipeWeaponPrefab = null;
	public SwipeEffect swipeEffectPrefab = null;
	SwipeEffect swipeEffect = null;
	public string onStartSendMessage = null;
	public Smash enemyDeadCreateSmash = null;
	public SmashEffect enemyDeadCreateEffect = null;

	float startTime = 0.0f;
	public SmashEffect effectPrefab = null;
	GameObject target = null;
	SmashEffect effect = null;
	GameInputController inputController;

	/// <summary>
	/// The target is read only in Start, so this call counts only if made before the first frame,
	/// as SmashContainer does right after Instantiate.
	/// </summary>
	public void SetTarget(GameObject target)
	{
		this.target = target;
	}
	
	public static void DestroyAll()
	{
		// Destroy is deferred, and each instance removes itself from the list in its own
		// OnDestroy.
		foreach (Smash smash in activeSmashes)
		{
			smash.DestroyGameObject();
		}
	}

	void Start()
	{
		activeSmashes.Add(this);

		startTime = Time.time;

		if (effectPrefab != null)
		{
			effect = Instantiate(effectPrefab) as SmashEffect;
			effect.transform.position = transform.position;
			effect.target = target;
		}

		if (target != null)
		{
			Health health = target.GetComponent<Health>();
			if (health != null) health.OnDamage(Random.Range(minDirectDamage, maxDirectDamage));
		}
		
		// Area damage needs both a positive radius and a positive maximum damage.
		if (explosiveDamageRadius > 0.0f && maxExplosiveDamage > 0.0f)
		{
			ApplyDamageToRange(minExplosiveDamage, maxExplosiveDamage, explosiveDamageRadius, explosionDamageDampening);
		}

		if (!string.IsNullOrEmpty(onStartSendMessage))
		{
			GameManager.Instance.SendMessage(onStartSendMessage);
		}

		// While swipes are allowed, SwipeHandler receives gestures for the whole life of this
		// Smash, and OnDestroy unregisters it.
		if (swipeAttackAllowTime > 0f)
		{
			// listen input
			inputController = Singleton<GameInputController>.Instance;
			inputController.RegisterSwipeHandler(SwipeHandler);

			swipeEffect = Instantiate(swipeEffectPrefab) as SwipeEffect;
			
			// change weapon
			if (swipeWeaponPrefab != null)
			{
				GameManager.Instance.smasher.ChangeWeapon(swipeWeaponPrefab);
				// The weapon is swapped back by ResetWeapon before this Smash is destroyed.
				Invoke("ResetWeapon", Mathf.Max(swipeAttackAllowTime - 0.5f));
			}
		}

		// The Smash lives for the longest window. For example, 3 s of continuous damage and 5 s of
		// strikes with no swipe gives a lifetime of 5 s. If all three windows are zero, the Smash
		// deals its one-time damage and is destroyed at once.
		if (continuousDamageAddTime > 0.0f || distributedStrikesAddTime > 0f || swipeAttackAllowTime > 0f)
		{
			distributedStrikeBaseProbability = Random.Range(distributedStrikeMinProbability, distributedStrikeMaxProbability);
			lastContinuousDamageApplyTime = Time.time;
			lastDistributedStrikesApplyTime = Time.time;
			Invoke("DestroyGameObject", Mathf.Max(continuousDamageAddTime, distributedStrikesAddTime, swipeAttackAllowTime));
		}
		else
		{
			DestroyGameObject();
		}
	}

	/// <summary>
	/// Maps the previous and last touch screen positions to ray origins and asks GameManager for
	/// the enemies along that segment, which are then damaged. The smasher and the swipe effect are
	/// told about the swipe even when nothing was hit. Nothing happens while time is paused.
	/// </summary>
	public void SwipeHandler(GestureInfo gesture)
	{
		if (Time.timeScale == 0f) return;

		Vector2 lastPos = gesture.LastTouch.position;
		Vector2 prevPos = gesture.PreviousTouch.position;
		Ray lastPosRay = Camera.main.ScreenPointToRay(lastPos);
		Vector3 lastPoint = lastPosRay.GetPoint(0.0f);
		Ray prevPosRay = Camera.main.ScreenPointToRay(prevPos);
		Vector3 prevPoint = prevPosRay.GetPoint(0.0f);
		RaycastHit2D[] hitInfos = GameManager.Instance.GetHitEnemies(prevPoint, lastPoint);
		if (hitInfos != null && hitInfos.Length > 0)
		{
			SwipeAttack(hitInfos);
		}

		// Smasher swipe attack again!
		GameManager.Instance.smasher.OnSwipe(lastPoint);

		swipeEffect.HandleSwipe(gesture, hitInfos);
	}
	
	void SwipeAttack(RaycastHit2D[] hitInfos)
	{
		// Each enemy hit gets its own roll in the direct damage range, and hits without Health are
		// skipped.
		foreach (RaycastHit2D hitInfo in hitInfos)
		{
			GameObject go = hitInfo.collider.gameObject;
			Health health = go.GetComponent<Health>();
				
			if (health == null) continue;

			float damage = Random.Range(minDirectDamage, maxDirectDamage);
			ApplyDamage(health, damage);
		}
	}
	
	void ResetWeapon()
	{
		// The weapon is reverted only while the game is still running.
		if (swipeWeaponPrefab != null && GameManager.Instance.IsGameOn())
		{
			GameManager.Instance.smasher.ChangeWeapon(null);
		}
	}

	void DestroyGameObject()
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		// inputController is set only in the swipe branch of Start, so this unregisters only a
		// handler that was registered.
		if (swipeAttackAllowTime > 0f && inputController != null)
		{
			// stop listening input
			inputController.UnRegisterSwipeHandler(SwipeHandler);
		}
		activeSmashes.Remove(this);
	}

	void Update() 
	{
		// Continuous damage is scaled by the time since the last tick and by the wind. For
		// example, 0.25 s elapsed with wind 2 and factor 0.5 gives 0.25 × (1 + 1) = 0.5, which
		// turns a 10–20 range into 5–10.
		if (Time.time - startTime < continuousDamageAddTime && Time.time - lastContinuousDamageApplyTime > 0.2f)
		{	
			float damageMultiplier = (Time.time - lastContinuousDamageApplyTime) * (1 + GameManager.Instance.GetCurrentWindStrength() * continuousDamageWindIncreaseFactor);
			ApplyDamageToRange(minContinuousDamage * damageMultiplier, maxContinuousDamage * damageMultiplier, continuousDamageRadius,continuousDamageDampening);
			lastContinuousDamageApplyTime = Time.time;
		}

		// Strikes run only inside their window, and at most once per 0.2 s.
		if (Time.time - startTime < distributedStrikesAddTime && Time.time - lastDistributedStrikesApplyTime > 0.2f)
		{
			MakeDistributedStrikes();
			lastDistributedStrikesApplyTime = Time.time;
		}
	}

	/// <summary>
	/// Makes one damage roll that is shared by every enemy in range. Each enemy's share is scaled
	/// by the curve at distance divided by maxRange. For example, an enemy at distance 3 with
	/// radius 6 gets curve(0.5) times the roll. Friends and objects without Health are skipped.
	/// </summary>
	void ApplyDamageToRange(float minDamage, float maxDamage, float maxRange, AnimationCurve dampeningCurve)
	{
		float damage = Random.Range(minDamage, maxDamage);

		// The loop runs over a snapshot, so it is unaffected if damage changes
		// GameManager.activeEnemies.
		List<SmashEnemy> enemies = new List<SmashEnemy>(GameManager.Instance.activeEnemies);
		foreach (SmashEnemy enemy in enemies)
		{
			GameObject go = enemy.gameObject;

			Vector3 vectorToEnemy = go.transform.position - transform.position;
			float distance = vectorToEnemy.magnitude;
			Health health = go.GetComponent<Health>();
			
			if (distance > maxRange) continue;
			if (health == null) continue;
			if (enemy.isFriend) continue;
			
			float normalizedDistance = distance / maxRange;
			float dampeningFactor = dampeningCurve.Evaluate(normalizedDistance);
			float dampenedDamage = dampeningFactor * damage;

			ApplyDamage(health, dampenedDamage);
		}
	}

	void MakeDistributedStrikes()
	{
		// No strikes while time stands still.
		if (Time.deltaTime == 0f) return;

		List<SmashEnemy> enemies = new List<SmashEnemy>(GameManager.Instance.activeEnemies);
		foreach (SmashEnemy enemy in enemies)
		{
			GameObject go = enemy.gameObject;

			Vector3 vectorToEnemy = go.transform.position - transform.position;
			float distance = vectorToEnemy.magnitude;
			Health health = go.GetComponent<Health>();
			
			if (distance > distributedStrikeMaxDistance) continue;
			if (health == null) continue;
			if (enemy.isFriend) continue;
			
			float normalizedDistance = distance / distributedStrikeMaxDistance;
			float dampeningFactor = distributedStrikeProbabilityDampening.Evaluate(normalizedDistance);
			// The chance per enemy grows with the time since the last tick. For example, base 0.8
			// with curve 0.5 and 0.25 s elapsed gives a 0.1 chance for that enemy this tick.
			float probability = distributedStrikeBaseProbability * dampeningFactor * (Time.time - lastDistributedStrikesApplyTime);

			if (Random.Range(0.0f, 1.0f) < probability)
			{
				float damage = Random.Range(minDirectDamage, maxDirectDamage);

				if (distributedStrikeEffectPrefab != null)
				{
					SmashEffect strikeEffect = Instantiate(distributedStrikeEffectPrefab) as SmashEffect;
					strikeEffect.transform.position = go.transform.position;
					strikeEffect.target = go;
				}

				ApplyDamage(health, damage);
			}
		}
	}
	
	/// <summary>
	/// Checks for a kill before the damage lands. For example, 30 health hit for 40 spawns the
	/// follow-ups. Damage exactly equal to the health does not, because the comparison is strict.
	/// </summary>
	void ApplyDamage(Health health, float damage)
	{
		if (health.health < damage)
		{
			if (enemyDeadCreateSmash != null)
			{
				Smash secondarySmash = Instantiate(enemyDeadCreateSmash) as Smash;
				secondarySmash.transform.position = health.gameObject.transform.position;
			}
			if (enemyDeadCreateEffect != null)
			{
				SmashEffect secondaryEffect = Instantiate(enemyDeadCreateEffect) as SmashEffect;
				secondaryEffect.transform.position = health.gameObject.transform.position;
			}
		}

		health.OnDamage(damage);
	}
}
