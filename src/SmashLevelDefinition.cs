/*
 * Holds the inspector-set tuning for one level: enemy speed, spawn rate, score and drop
 * multipliers, medal thresholds, mode limits and player tip. Start checks the data once, and the
 * two lookup methods find where this level sits in GameManager's phase list.
 */
using UnityEngine;

public class SmashLevelDefinition : MonoBehaviour {
	public string phaseName;
	public string levelName;
	public string levelId;
	public float initialEnemySpeedMultiplier;
	public float enemySpeedMultiplierIncreasePerMinute;
	public float speedRandomFactorMax = 1.0f;
	public float speedRandomFactorMin = 0.8f;
	public float initialEnemyAddRatePerMinute;
	public float enemyAddRateIncreasePerMinute;
	public float initialScoreMultiplier = 1;
	public float scoreMultiplierIncreasePerMinute = 2;
	public float startDelay;
	public float enemyDropRateMultiplier;
	public float enemyDropRateMultiplierDecreasePerMinute = 0.05f;
	public int goldScore;
	public int silverScore;
	public int bronzeScore;
	public SmashEnemy[] presentEnemies;
	/// <summary>
	/// Paired by index with presentEnemies; Start only logs a length mismatch and leaves both
	/// arrays as they are.
	/// </summary>
	public float[] enemyStartAppearTimes;
	
	public enum GameMode {
		Endless = 0,
		LimitedTime = 1,
		LimitedEnemies = 2,
		LimitedFriends = 3
	};
	
	public GameMode gameMode;
	public int timeLimit;
	public int enemyLimit;
	public int friendLimit;
	public string playerTipMessage;
	public GameObject playerTipGameObject;
	public Vector3 playerTipGameObjectInstantiatePosition;
	
	/// <summary>
	/// Each limited mode needs a positive limit or it falls back to Endless; for example,
	/// LimitedTime with timeLimit 0 logs an error and the level then plays as Endless.
	/// </summary>
	void Start() {
		if (presentEnemies.Length != enemyStartAppearTimes.Length) {
			Debug.LogError("SmashLevelDefinition::Start - count of enemy prefabs and appear start times don't match in " + levelName + "!");
		}
		if (gameMode == GameMode.LimitedTime && timeLimit <= 0) {
			Debug.LogError("SmashLevelDefinition::Start - mode of " + name + " is " + gameMode + " but timelimit is " + timeLimit);
			gameMode = GameMode.Endless;
		}
		if (gameMode == GameMode.LimitedEnemies && enemyLimit <= 0) {
			Debug.LogError("SmashLevelDefinition::Start - mode of " + name + " is " + gameMode + " but enemylimit is " + enemyLimit);
			gameMode = GameMode.Endless;
		}
		if (gameMode == GameMode.LimitedFriends && friendLimit <= 0) {
			Debug.LogError("SmashLevelDefinition::Start - mode of " + name + " is " + gameMode + " but friendlimit is " + friendLimit);
			gameMode = GameMode.Endless;
		}
	}
	
	/// <summary>
	/// Scans every phase's levels by reference and returns the phase index of the first match, or
	/// -1 if this level is not listed; a level at phases[1].levels[2] gives 1.
	/// </summary>
	public int GetPhaseNumber() {
		GameManager gameManager = Singleton<GameManager>.Instance;
		for (int i = 0; i < gameManager.phases.Length; ++i) {
			for (int j = 0; j < gameManager.phases[i].levels.Length; ++j) {
				if (gameManager.phases[i].levels[j] == this) {
					return i;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Same scan but returns the index within the phase, so the example above gives 2; it
	/// identifies a level only together with GetPhaseNumber.
	/// </summary>
	public int GetLevelNumber() {
		GameManager gameManager = Singleton<GameManager>.Instance;
		for (int i = 0; i < gameManager.phases.Length; ++i) {
			for (int j = 0; j < gameManager.phases[i].levels.Length; ++j) {
				if (gameManager.phases[i].levels[j] == this) {
					return j;
				}
			}
		}
		return -1;
	}
}
