/*
 * Tracks the player character's score and kill count for one game, spawns smash effects when it
 * attacks, and runs its escape sequences. Attack first checks that the current level index points
 * to a usable level definition, then spawns a random smash from that level. OnCaught, the delayed
 * friend-killed path and OnLevelFinished each send the SimpleObjectMover to hover 13 units higher,
 * switch on an effect and start the escape animation. Update reports to the GameManager once the
 * character has climbed past its start height, and sets isGone. While isGone is set, attacks are
 * blocked until Reset restores the position, the effects and the counters.
 */
using UnityEngine;

/// <summary>
/// Carries the particle system for kills; instances of it are what ChangeWeapon passes to the
/// animator.
/// </summary>
public class SmashWeapon : MonoBehaviour {
	public ParticleSystem killParticleSystem;
}

public class Smasher : MonoBehaviour {
	
	
	#region configurable variables
	/// <summary>
	/// Overwritten in Start with the scene position, so any value set in the inspector is lost;
	/// Reset and the gone check in Update both measure from it.
	/// </summary>
	public Vector3 initialPosition;
	
	public Smash[] smashPrefabs;
	
	/// <summary>
	/// Index into levels; Attack logs an error and does nothing when it is out of range or points
	/// to a null entry.
	/// </summary>
	public int level = 0;
	
	public SmasherLevelDefinition[] levels;
	
	/// <summary>
	/// Summed as a float but read back truncated, so a total of 12.9 reports 12.
	/// </summary>
	private float currentGameScore = 0;
	private int currentGameKills = 0;
	
	private float[] dailyTopScores;
	private float lastLevelIncreaseCheckTime = -5;
	private int experienceCalculationDays = 14;
	
	public GameObject escapeEffect;
	
	public GameObject finishEffect;
	
	public GameObject friendKilledEffect;
	#endregion
	
	#region private/public variables
	/// <summary>
	/// Set only by Update and cleared only by Reset; while it is true, Attack is ignored.
	/// </summary>
	public bool isGone = false;
	
	public WizardAnimator animatorComponent;
	
	#endregion
	
	#region lifecycle methods
	// Use this for initialization
	void Start () {
		initialPosition = transform.position;
		dailyTopScores = new float[experienceCalculationDays];
	}
	#endregion
	
	#region public methods
	public void AddKill() {
		currentGameKills++;
	}
	
	public void AddScore(float score) {
		currentGameScore += score;
		// Pushes the running total, not the increment, so the displayed score always equals
		// currentGameScore.
		Singleton<ScoreScript>.Instance.Score = currentGameScore;
	}
	
	public void ChangeWeapon(SmashWeapon weaponPrefab = null) {
		animatorComponent.AnimateWeaponChange(weaponPrefab);
	}
	
	public int GetCurrentGameScore() {
		return (int)currentGameScore;
	}
	
	public int GetCurrentGameKills() {
		return currentGameKills;
	}
	
	private float CalculateExperience() {
		float averageDailyScore = 0;
		return averageDailyScore;
	}
	
	public void Reset() {
		transform.position = initialPosition;
		// The position must be restored before the mover updates its hover centre, or it would
		// keep hovering around the escape point.
		gameObject.GetComponent<SimpleObjectMover>().UpdateHoverCenterPosition();
		isGone = false;
		escapeEffect.SetActive(false);
		finishEffect.SetActive(false);
		friendKilledEffect.SetActive(false);
		if (gameObject.GetComponent<SimpleObjectMover>()) {
			gameObject.GetComponent<SimpleObjectMover>().Reset();
		}
		currentGameScore = 0;
		currentGameKills = 0;
	}
	
	public void Attack(SmashEnemy enemy, Vector3 attackPosition) {
		if (!isGone) {
			if (levels.Length == 0) {
				Debug.LogError("Smasher::Attack - " + name + " does not have any smasher levels defined!");
				return;
			}
			// Guards the indexing below, e.g. with 3 levels any level of 3 or more is rejected.
			if (levels.Length <= level) {
				Debug.LogError("Smasher::Attack - " + name + " has " + levels.Length + " defined levels but current level is " + level + "!");
				return;
			}
			if (levels[level] == null) {
				Debug.LogError("Smasher::Attack - " + name + " is at level " + level + " but its definition is null!");
				return;
			}
			SmasherLevelDefinition levelDefinition = levels[level];
			if (levelDefinition.smashes.Length == 0) {
				Debug.LogError("Smasher::Attack - " + name + " is at level " + level + " but its definition has no smashes!");
				return;
			}
			// The int overload of Random.Range excludes the upper bound, so 3 smashes give an
			// index of 0, 1 or 2.
			Smash smashPrefab = levelDefinition.smashes[UnityEngine.Random.Range(0, levelDefinition.smashes.Length)];
			Smash smash = Instantiate(smashPrefab) as Smash;
			smash.SetTarget(enemy.gameObject);
			smash.transform.position = attackPosition;
	
			animatorComponent.AnimateKill(enemy.dropPoint.transform.position);
			
			animatorComponent.AnimateAttack(enemy.dropPoint.transform.position);
		}
	
	}
	
	public void OnSwipe(Vector3 worldPosition) {
		
		animatorComponent.AnimateSwipe(worldPosition);
	}
	
	public void OnSmashContainerThrown(GameObject thrownObject) {
		animatorComponent.AnimateThrow(thrownObject);
	}
	
	public void OnDragSmashContainerStarted(GameObject gameObject) {
		animatorComponent.AnimateThrow(gameObject);
	}
	
	public void OnDragSmashContainerEnded(GameObject gameObject) {
		// Clears the animator's thrown object only if it is still this one, so a newer throw is
		// not dropped.
		if (animatorComponent.thrownObject == gameObject) {
			animatorComponent.thrownObject = null;	
		}
	}
	
	public void OnEnemyKilled(SmashEnemy enemy) {
	}
	
	public void OnCaught(SmashEnemy enemy) {
		SimpleObjectMover moveController = gameObject.GetComponent<SimpleObjectMover>();
		if (moveController == null) {
			Debug.LogError("Smasher::OnCaught - SimpleObjectMover was not found from the gameobject, can't get away!");
			return;
		}
		// Starting from initialPosition, a target 13 units up lies past the 12.5 threshold in
		// Update, so the escape ends with OnSmasherGone.
		moveController.hoverTargetPosition = new Vector2(transform.position.x, transform.position.y + 13);
		moveController.targetHoverTime = 5;
		if (escapeEffect != null) {
			escapeEffect.SetActive(true);
		}
		animatorComponent.AnimateEscaping();
		Singleton<GameManager>.Instance.OnSmasherEscaping();
	}
	
	public void OnFriendKilled(SmashEnemy enemy) {
		// Invoke looks the method up by name, so renaming EscapeFriendKilled would silently break
		// the 0.25 s delayed escape.
		Invoke("EscapeFriendKilled", 0.25f);
	}
	
	private void EscapeFriendKilled() {
		SimpleObjectMover moveController = gameObject.GetComponent<SimpleObjectMover>();
		if (moveController == null) {
			Debug.LogError("Smasher::EscapeFriendKilled - SimpleObjectMover was not found from the gameobject, can't get away!");
			return;
		}
		moveController.hoverTargetPosition = new Vector2(transform.position.x, transform.position.y + 13);
		moveController.targetHoverTime = 6;
		if (friendKilledEffect != null) {
			friendKilledEffect.SetActive(true);
		}
		Singleton<GameManager>.Instance.OnSmasherEscaping();
		animatorComponent.AnimateEscaping();
	}
	
	public void OnLevelFinished() {
		SimpleObjectMover moveController = gameObject.GetComponent<SimpleObjectMover>();
		if (moveController == null) {
			Debug.LogError("Smasher::OnLevelFinished - SimpleObjectMover was not found from the gameobject, can't get away!");
			return;
		}
		moveController.hoverTargetPosition = new Vector2(transform.position.x, transform.position.y + 13);
		moveController.targetHoverTime = 6;
		if (finishEffect != null) {
			finishEffect.SetActive(true);
		}
		animatorComponent.AnimateEscaping();
	}
	#endregion
	
	#region internal methods
	// Update is called once per frame
	void Update () {
		// isGone makes this fire once per escape rather than every frame above the line.
		if (!isGone && transform.position.y > initialPosition.y + 12.5f) {
			Singleton<GameManager>.Instance.OnSmasherGone();
			isGone = true;
		}
	}
	#endregion
}
