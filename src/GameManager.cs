/*
 * Runs one Unity game scene: Start sets up a high-score list for each level, loads the saved game
 * and opens the main menu, and the button handlers pick a phase and level and call StartLevel.
 * While gameOn is true, Update spawns enemies, and the enemy and smasher callbacks add score, move
 * the score target and end the level through FinishLevel or EndGame. OnSmasherGone then records
 * the result, saves and shows the completed window. The Facebook callbacks swap the player
 * identity, load friends, reward invited friends who joined and pull friend and global scores into
 * the lists, which are all keyed as levelId plus a suffix.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// Connection and purchase status that someStatusSymbol shows; SetSOMEStatus stamps each change
	/// with a real-time clock value.
	/// </summary>
	public enum SOMEStatus
	{
		none,
		initializing,
		loggingIn,
		sendingInfo,
		fetchingInfo,
		connected,
		connectFailed,
		purchaseCompletedThanks
	}

	public static float worldPixelsPerMeter = 100.0f;

	#region scene references
	public Smasher smasher;
	public ScoreScript scoreScript;
	public SmashPhaseDefinition[] phases;
	public SmashContainerCollection[] smashContainerCollections;
	public SmashContainer rewardSwordPrefab;

	public MainMenuWindowController mainMenuWindow;
	public LevelsWindowController levelsWindow;
	public LevelInfoWindowController levelInfoWindow;
	public LevelInfoWindowController levelCompletedWindow;
	public ScoresWindowController scoresWindow;
	public SettingsWindowController settingsWindow;
	public GameInfoWindowController gameInfoWindow;
	public FriendJoinedInfoWindowController friendJoinedWindow;
	public SomeStatusSymbolController someStatusSymbol;
	public GameObject menuButton;
	#endregion

	#region configurable variables
	public string gameVersion = "1.0";
	public bool isLiteVersion = false;
	/// <summary>
	/// In the lite version, levels whose overall index is below freeLevels + localRewardPoints are
	/// playable; with 3 and 2, indexes 0 to 4 are open.
	/// </summary>
	public int freeLevels = 3;
	public int rewardPointsPerJoinedPlayer = 1;
	/// <summary>
	/// Seconds allowed after the previous kill for a kill to extend the combo in OnEnemyDeath.
	/// </summary>
	public float comboMaxKillInterval = 0.6f;
	/// <summary>
	/// A gust rises to this strength halfway through windGustDuration and falls back to 0 (see
	/// GetCurrentWindStrength).
	/// </summary>
	public float windGustStrength = 4.0f;
	public float windGustDuration = 4.0f;
	/// <summary>
	/// World units left of the visible screen edge where Update places new enemies.
	/// </summary>
	public float enemySpawnMarginX = 1.0f;
	public string fullVersionProductId = "full_version";
	#endregion

	#region saved state
	/// <summary>
	/// Spawned enemies still in play; OnEnemyDeath and OnFriendSaved remove them and ClearField
	/// empties the list.
	/// </summary>
	public List<SmashEnemy> activeEnemies = new List<SmashEnemy>();
	/// <summary>
	/// localRewardPoints only grows and widens the lite unlock, while newRewardPoints counts swords
	/// not yet handed out and is zeroed by StartLevel.
	/// </summary>
	public int localRewardPoints = 0;
	public int newRewardPoints = 0;
	public List<string> joinedInvitedFriends = new List<string>();
	/// <summary>
	/// Friend id to the app request ids sent to that friend; OnFacebookFriends moves a friend to
	/// joinedInvitedFriends once the app shows as installed.
	/// </summary>
	public Dictionary<string, List<string>> pendingInvites = new Dictionary<string, List<string>>();
	public bool askRating = true;
	public int gameStartCount = 0;
	/// <summary>
	/// Unix seconds, set only when Start has to generate a local player id.
	/// </summary>
	public int installTime = 0;
	public DateTime lastLevelCompletionDate;

	public string PlayerId { get; set; }
	public string PlayerName { get; set; }
	#endregion

	#region private variables
	/// <summary>
	/// Indexes into phases and that phase's levels; only SetCurrentLevel changes them, and only
	/// after checking that the level exists.
	/// </summary>
	private int currentPhaseNumber = 0;
	private int currentLevelNumber = 0;
	/// <summary>
	/// gameOn is true from StartLevel to EndGame, levelPlayed stays true after the first start so
	/// ElapsedGameTime can report the last duration, and levelFinished means the level goal was
	/// reached, which EndGame needs in order to keep the score.
	/// </summary>
	private bool gameOn = false;
	private bool levelPlayed = false;
	private bool levelFinished = false;
	private float levelStartTime = 0f;
	private float levelEndTime = 0f;
	/// <summary>
	/// Update spawns nothing before this Time.time; StartLevel sets it to 0 so the first spawn can
	/// come as soon as startDelay has passed.
	/// </summary>
	private float nextEnemySpawnTime = 0f;
	private int savedFriends = 0;
	private int levelResultScore = 0;
	/// <summary>
	/// The starting value lies far enough in the past that the first kill cannot fall within
	/// comboMaxKillInterval.
	/// </summary>
	private float lastKillTime = -10f;
	private int comboLength = 0;
	/// <summary>
	/// Set when no score target above the current score remains, so UpdateTarget stops searching.
	/// </summary>
	private bool unlimitedTarget = false;
	/// <summary>
	/// The starting value keeps GetCurrentWindStrength at 0 until StartWindGust is called, as long
	/// as windGustDuration is under 100 s.
	/// </summary>
	private float windGustStartTime = -100f;
	private GameObject playerTip;
	/// <summary>
	/// Containers created by OnSmashContainerDropped and not yet smashed; ClearField keeps only the
	/// persistent ones.
	/// </summary>
	private List<SmashContainer> droppedContainers = new List<SmashContainer>();
	/// <summary>
	/// Filled lazily by GetHighScoreListInternal under names such as levelId + ".weekly".
	/// </summary>
	private Dictionary<string, HighScoreList> highScoreLists = new Dictionary<string, HighScoreList>();
	private Dictionary<string, FacebookFriendInfo> friends = new Dictionary<string, FacebookFriendInfo>();
	private SOMEStatus someStatus = SOMEStatus.none;
	private float someStatusUpdateTime = 0f;
	#endregion

	#region static helpers
	/// <summary>
	/// Groups digits with commas and drops decimals whatever the device culture is; 1234567 becomes
	/// "1,234,567".
	/// </summary>
	public static string FormatInt(int value)
	{
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Unity reports a dpi of 0 when it is unknown, so 219 dpi is used instead; 219 pixels at 219
	/// dpi give 219 / (219 / 25.4) = 25.4 mm.
	/// </summary>
	public static float ScreenLengthToMillimeters(float pixels)
	{
		float dpi = Screen.dpi;
		if (dpi == 0)
		{
			dpi = 219;
		}
		return pixels / (dpi / 25.4f);
	}

	public static string GetVersion()
	{
		return Instance.gameVersion;
	}
	#endregion

	#region lifecycle methods
	/// <summary>
	/// Every level's four lists are created with their type and keep-days before SaveLoad.LoadGame
	/// runs; AddFetchedScores later accepts server scores only for levels that have an ".alltime"
	/// list.
	/// </summary>
	void Start()
	{
		PlayerName = "Me";
		for (int phase = 0; phase < phases.Length; phase++)
		{
			for (int level = 0; level < phases[phase].levels.Length; level++)
			{
				GetPlayersHighScoreList(phase, level);
				GetPlayersWeeklyHighScoreList(phase, level).MaxScoreKeepDays = 7;
				GetFriendHighScoreList(phase, level).ListType = HighScoreList.HighScoreListType.RankingList;
				HighScoreList globalList = GetGlobalHighScoreList(phase, level);
				globalList.ListType = HighScoreList.HighScoreListType.RankingList;
				globalList.MaxScoreKeepDays = 7;
				globalList.mapsToTopListOnServer = true;
			}
		}

		SaveLoad.LoadGame();
		// If loading leaves no player id, a random "local_" id is made and the install time is
		// recorded.
		if (string.IsNullOrEmpty(PlayerId))
		{
			PlayerId = "local_" + Guid.NewGuid().ToString("N");
			installTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
		gameStartCount++;
		// Owning the full version in billing can only clear isLiteVersion, never set it.
		if (Billing.IsFullVersionOwned())
		{
			isLiteVersion = false;
		}
		SaveLoad.SaveConfig();

		scoreScript.SetActive(false);
		if (isLiteVersion)
		{
			AdManager.Instance.ShowAds();
		}
		mainMenuWindow.ActivateWindow();
	}

	/// <summary>
	/// Ends a limited-time level once its time is up, and spawns nothing before startDelay or
	/// nextEnemySpawnTime. After that it spawns one enemy type whose appear time has passed, at a
	/// rate that grows linearly; 30 per minute plus 10 per minute per minute gives 50 per minute at
	/// 2 minutes, so the next spawn comes 1.2 s later.
	/// </summary>
	void Update()
	{
		if (!gameOn)
		{
			return;
		}

		SmashLevelDefinition level = GetCurrentLevel();
		float elapsed = ElapsedGameTime();
		if (level.gameMode == SmashLevelDefinition.GameMode.LimitedTime && elapsed >= level.timeLimit)
		{
			FinishLevel();
			return;
		}
		if (elapsed < level.startDelay || Time.time < nextEnemySpawnTime)
		{
			return;
		}

		float minutes = elapsed / 60.0f;
		List<SmashEnemy> appeared = new List<SmashEnemy>();
		// Only indexes present in both arrays count; extra entries in the longer array are
		// ignored.
		for (int i = 0; i < level.presentEnemies.Length && i < level.enemyStartAppearTimes.Length; i++)
		{
			if (level.enemyStartAppearTimes[i] <= elapsed)
			{
				appeared.Add(level.presentEnemies[i]);
			}
		}
		float addRate = level.initialEnemyAddRatePerMinute + level.enemyAddRateIncreasePerMinute * minutes;
		// With nothing available or a rate of zero or less, nextEnemySpawnTime stays unchanged and
		// the check repeats every frame.
		if (appeared.Count == 0 || addRate <= 0)
		{
			return;
		}
		nextEnemySpawnTime = Time.time + 60.0f / addRate;

		// The int overload of Random.Range excludes its maximum, so any index from 0 to Count - 1
		// can be picked.
		SmashEnemy enemy = Instantiate(appeared[UnityEngine.Random.Range(0, appeared.Count)]) as SmashEnemy;
		Vector3 position = enemy.transform.position;
		// Only x changes; y and z stay as they are in the prefab.
		position.x = GetScreenLeftEdge() - enemySpawnMarginX;
		enemy.transform.position = position;
		SimpleObjectMover mover = enemy.GetComponent<SimpleObjectMover>();
		if (mover != null)
		{
			float speedMultiplier = level.initialEnemySpeedMultiplier + level.enemySpeedMultiplierIncreasePerMinute * minutes;
			// The speed multiplier grows per minute and is scaled by a random factor that includes
			// both ends; 1.0 + 0.5 × 2 minutes = 2.0, times a factor of 0.9, multiplies the speed
			// by 1.8.
			mover.speed *= speedMultiplier * UnityEngine.Random.Range(level.speedRandomFactorMin, level.speedRandomFactorMax);
		}
		activeEnemies.Add(enemy);
	}
	#endregion

	#region levels
	public int GetLevelCount()
	{
		int count = 0;
		foreach (SmashPhaseDefinition phase in phases)
		{
			count += phase.levels.Length;
		}
		return count;
	}

	public void SetCurrentLevel(int phaseNumber, int levelNumber)
	{
		if (phaseNumber < 0 || phaseNumber >= phases.Length || !phases[phaseNumber].HasLevel(levelNumber))
		{
			Debug.LogError("GameManager::SetCurrentLevel - there is no level " + levelNumber + " in phase " + phaseNumber);
			return;
		}
		currentPhaseNumber = phaseNumber;
		currentLevelNumber = levelNumber;
	}

	public SmashLevelDefinition GetCurrentLevel()
	{
		return phases[currentPhaseNumber].GetLevel(currentLevelNumber);
	}

	public int GetCurrentPhaseNumber()
	{
		return currentPhaseNumber;
	}

	public int GetCurrentLevelNumber()
	{
		return currentLevelNumber;
	}

	/// <summary>
	/// Flat index across phases: with phases of 5 and 4 levels, phase 1 level 2 gives 5 + 2 = 7.
	/// </summary>
	private int GetCurrentLevelIndex()
	{
		int index = currentLevelNumber;
		for (int phase = 0; phase < currentPhaseNumber; phase++)
		{
			index += phases[phase].levels.Length;
		}
		return index;
	}

	public bool IsCurrentLevelLockedByLiteVersion()
	{
		return isLiteVersion && GetCurrentLevelIndex() >= freeLevels + localRewardPoints;
	}

	public bool IsNextLevelAvailable()
	{
		// True if this phase has another level or any later phase exists; NextLevelClicked moves
		// in the same order.
		return phases[currentPhaseNumber].HasLevel(currentLevelNumber + 1) || currentPhaseNumber + 1 < phases.Length;
	}

	public bool IsGameOn()
	{
		return gameOn;
	}

	/// <summary>
	/// Returns the time since the start while playing, the frozen duration of the last level
	/// afterwards, and 0 before any level.
	/// </summary>
	public float ElapsedGameTime()
	{
		if (gameOn)
		{
			return Time.time - levelStartTime;
		}
		return levelPlayed ? levelEndTime - levelStartTime : 0f;
	}

	public int GetSavedFriends()
	{
		return savedFriends;
	}

	public int GetCurrentLevelResultScore()
	{
		return levelResultScore;
	}

	private float GetScreenLeftEdge()
	{
		Camera camera = Camera.main;
		// Left edge of an orthographic view in world units: a camera at x 0 with size 5 and aspect
		// 1.6 gives -8.
		return camera.transform.position.x - camera.orthographicSize * camera.aspect;
	}

	public float GetVisibleDistanceToSmasher()
	{
		return smasher.transform.position.x - GetScreenLeftEdge();
	}

	public RaycastHit2D[] GetHitEnemies(Vector3 start, Vector3 end)
	{
		// 1 << layer turns the layer number into a mask, so only colliders on the Enemies layer
		// are hit.
		return Physics2D.LinecastAll(start, end, 1 << LayerMask.NameToLayer("Enemies"));
	}

	/// <summary>
	/// Refuses lite-locked levels, hides the menus, then resets all per-level state.
	/// SetNextTarget(0) comes after scoreScript.Reset so the first target is chosen from a score of
	/// 0. Then it drops one reward sword for each pending reward point and shows the level's tip
	/// object, if it has one.
	/// </summary>
	private void StartLevel()
	{
		if (IsCurrentLevelLockedByLiteVersion())
		{
			Debug.LogError("GameManager::StartLevel - level " + GetCurrentLevel().levelName + " is locked in the lite version");
			return;
		}
		SmashLevelDefinition level = GetCurrentLevel();
		levelInfoWindow.DeactivateWindow();
		levelCompletedWindow.DeactivateWindow();
		if (isLiteVersion)
		{
			AdManager.Instance.HideAds();
		}

		smasher.Reset();
		gameOn = true;
		levelPlayed = true;
		levelFinished = false;
		levelStartTime = Time.time;
		nextEnemySpawnTime = 0f;
		savedFriends = 0;
		levelResultScore = 0;
		comboLength = 0;
		unlimitedTarget = false;
		scoreScript.Reset();
		scoreScript.SetActive(true);
		SetNextTarget(0);

		for (int i = 0; i < newRewardPoints; i++)
		{
			Vector3 pos = smasher.transform.position;
			// Each sword is offset 0.01 in z so swords dropped at the same spot do not share a
			// depth.
			pos.z += i * 0.01f;
			// Marked persistent so that ClearField keeps it for later levels.
			OnSmashContainerDropped(pos, rewardSwordPrefab).isPersistentBetweenLevels = true;
		}
		// Pending points are spent once and saved right away, so the zeroed count is stored.
		if (newRewardPoints > 0)
		{
			newRewardPoints = 0;
			SaveLoad.SaveGame();
		}

		if (level.playerTipGameObject != null)
		{
			playerTip = Instantiate(level.playerTipGameObject) as GameObject;
			playerTip.transform.position = level.playerTipGameObjectInstantiatePosition;
			playerTip.SetActive(true);
		}
	}

	/// <summary>
	/// levelFinished must be set before EndGame, or EndGame would give a score of 0 outside endless
	/// mode.
	/// </summary>
	private void FinishLevel()
	{
		levelFinished = true;
		EndGame();
		smasher.OnLevelFinished();
	}

	/// <summary>
	/// Does nothing once the game has ended, so repeated calls from OnSmasherGone and others are
	/// harmless. The score is kept only if the goal was reached or the mode is Endless; killing a
	/// friend in a limited-time level leaves 0.
	/// </summary>
	private void EndGame()
	{
		if (!gameOn)
		{
			return;
		}
		levelEndTime = Time.time;
		gameOn = false;
		bool scored = levelFinished || GetCurrentLevel().gameMode == SmashLevelDefinition.GameMode.Endless;
		levelResultScore = scored ? smasher.GetCurrentGameScore() : 0;
	}
	#endregion

	#region game events
	public void OnEnemyDeath(SmashEnemy enemy, bool droppedSomething)
	{
		// Removal happens even after the game has ended, so the list stays in step with the scene.
		activeEnemies.Remove(enemy);
		if (!gameOn)
		{
			return;
		}
		// Killing a friend ends the game without finishing the level, which gives a result of 0
		// unless the mode is Endless.
		if (enemy.isFriend)
		{
			smasher.OnFriendKilled(enemy);
			EndGame();
			return;
		}

		smasher.AddKill();
		SmashLevelDefinition level = GetCurrentLevel();
		AddScoreFor(enemy);
		smasher.OnEnemyKilled(enemy);

		// Kills at 10.0, 10.5 and 11.2 s with a 0.6 s window give combos of 1, 2 and then 1 again.
		comboLength = Time.time - lastKillTime <= comboMaxKillInterval ? comboLength + 1 : 1;
		lastKillTime = Time.time;
		if (comboLength > 1)
		{
			scoreScript.ShowComboKillInfo(comboLength);
		}
		UpdateTarget();

		if (level.gameMode == SmashLevelDefinition.GameMode.LimitedEnemies && smasher.GetCurrentGameKills() >= level.enemyLimit)
		{
			FinishLevel();
		}
	}

	// points times the level's score multiplier, which grows per minute
	private void AddScoreFor(SmashEnemy enemy)
	{
		SmashLevelDefinition level = GetCurrentLevel();
		// An initial multiplier of 1 plus 0.5 per minute gives 1.75 at 90 s, so a 100-point enemy
		// scores 175.
		float scoreMultiplier = level.initialScoreMultiplier + level.scoreMultiplierIncreasePerMinute * ElapsedGameTime() / 60.0f;
		smasher.AddScore(enemy.pointsForKill * scoreMultiplier);
	}

	public void OnFriendSaved(SmashEnemy friend)
	{
		// Remove returns false for a friend that is not in the list, so a second save of the same
		// friend does nothing.
		if (!gameOn || !activeEnemies.Remove(friend))
		{
			return;
		}
		savedFriends++;
		AddScoreFor(friend);
		UpdateTarget();
		// Saved friends score like kills and are destroyed 2 s later.
		Destroy(friend.gameObject, 2.0f);

		SmashLevelDefinition level = GetCurrentLevel();
		if (level.gameMode == SmashLevelDefinition.GameMode.LimitedFriends && savedFriends >= level.friendLimit)
		{
			FinishLevel();
		}
	}

	public void OnSmasherCaught(SmashEnemy enemy)
	{
		if (!gameOn)
		{
			return;
		}
		smasher.OnCaught(enemy);
	}

	/// <summary>
	/// Only freezes the result; OnSmasherGone later clears the field and records the score.
	/// </summary>
	public void OnSmasherEscaping()
	{
		EndGame();
	}

	/// <summary>
	/// EndGame does nothing here if it already ran. Only a positive result goes into both own lists
	/// and to the server, but the game is saved either way.
	/// </summary>
	public void OnSmasherGone()
	{
		EndGame();
		ClearField();

		SmashLevelDefinition level = GetCurrentLevel();
		if (levelResultScore > 0)
		{
			GetPlayersHighScoreList(currentPhaseNumber, currentLevelNumber).Add(PlayerId, PlayerName, levelResultScore);
			GetPlayersWeeklyHighScoreList(currentPhaseNumber, currentLevelNumber).Add(PlayerId, PlayerName, levelResultScore);
			lastLevelCompletionDate = DateTime.Now;
			SubmitScore(level.levelId, levelResultScore);
		}
		SaveLoad.SaveGame();

		scoreScript.SetActive(false);
		if (isLiteVersion)
		{
			AdManager.Instance.ShowAds();
			AdManager.Instance.ShowFullscreenAd();
		}
		levelCompletedWindow.ActivateWindow();
	}

	/// <summary>
	/// Destroys every SmashEnemy in the scene, the effects and the tip, and empties all
	/// collections. Destroyed or non-persistent containers are dropped, and persistent ones still
	/// parented to their collection are reactivated and pushed back after the Clear.
	/// </summary>
	private void ClearField()
	{
		foreach (SmashEnemy enemy in FindObjectsOfType(typeof(SmashEnemy)))
		{
			Destroy(enemy.gameObject);
		}
		activeEnemies.Clear();
		Smash.DestroyAll();
		SmashEffect.DestroyAll();
		SwipeEffect.DestroyAll();
		if (playerTip != null)
		{
			Destroy(playerTip);
		}

		foreach (SmashContainerCollection collection in smashContainerCollections)
		{
			collection.representative = null;
			collection.Clear();
		}
		// Iterates over a copy because the loop removes items from droppedContainers.
		foreach (SmashContainer container in droppedContainers.ToArray())
		{
			// Unity's == also treats destroyed objects as null, so containers destroyed elsewhere
			// are removed here.
			if (container == null || !container.isPersistentBetweenLevels)
			{
				droppedContainers.Remove(container);
				if (container != null)
				{
					Destroy(container.gameObject);
				}
			}
			else if (container.targetCollection != null && container.transform.parent == container.targetCollection.transform)
			{
				container.gameObject.SetActive(true);
				container.targetCollection.Push(container);
			}
		}
	}

	/// <summary>
	/// Once the score reaches the shown target, picks the next target above the current score.
	/// </summary>
	private void UpdateTarget()
	{
		if (!unlimitedTarget && smasher.GetCurrentGameScore() >= scoreScript.GetTargetScore())
		{
			SetNextTarget(smasher.GetCurrentGameScore());
		}
	}

	/// <summary>
	/// Chooses the lowest candidate strictly above score among the three medals, the player's own
	/// list entries and the friend and global entries of other players. With no candidate left, the
	/// target becomes unlimited.
	/// </summary>
	private void SetNextTarget(float score)
	{
		SmashLevelDefinition level = GetCurrentLevel();
		ScoreTarget next = null;
		next = BetterTarget(next, score, level.bronzeScore, ScoreTarget.TargetType.GetMedal, "Bronze");
		next = BetterTarget(next, score, level.silverScore, ScoreTarget.TargetType.GetMedal, "Silver");
		next = BetterTarget(next, score, level.goldScore, ScoreTarget.TargetType.GetMedal, "Gold");
		List<HighScoreListEntry> ownEntries = GetPlayersHighScoreList(currentPhaseNumber, currentLevelNumber).GetEntries();
		for (int i = 0; i < ownEntries.Count; i++)
		{
			// The name is the 1-based rank in the player's own list.
			next = BetterTarget(next, score, ownEntries[i].score, ScoreTarget.TargetType.BeatOwnScore, (i + 1).ToString());
		}
		foreach (HighScoreListEntry entry in GetFriendHighScoreList(currentPhaseNumber, currentLevelNumber).GetEntries())
		{
			if (entry.playerId != PlayerId)
			{
				next = BetterTarget(next, score, entry.score, ScoreTarget.TargetType.BeatFriend, entry.playerName);
			}
		}
		foreach (HighScoreListEntry entry in GetGlobalHighScoreList(currentPhaseNumber, currentLevelNumber).GetEntries())
		{
			if (entry.playerId != PlayerId)
			{
				next = BetterTarget(next, score, entry.score, ScoreTarget.TargetType.BeatGlobalEntry, entry.playerName);
			}
		}

		if (next == null)
		{
			unlimitedTarget = true;
			scoreScript.SetUnlimitedTarget();
		}
		else
		{
			scoreScript.SetTarget(next.targetScore, next.targetType, next.targetName);
		}
	}

	/// <summary>
	/// Keeps best unless targetScore is above score and below best's score, so on a tie the earlier
	/// candidate wins and a medal beats an equal friend score. At score 120 with Silver 200 as
	/// best, a friend at 150 replaces it and a global entry at 150 does not; the cast drops
	/// fractions.
	/// </summary>
	private ScoreTarget BetterTarget(ScoreTarget best, float score, float targetScore, ScoreTarget.TargetType type, string name)
	{
		if (targetScore <= score || (best != null && best.targetScore <= targetScore))
		{
			return best;
		}
		return new ScoreTarget((int)targetScore, type, name);
	}
	#endregion

	#region smash containers and wind
	public void OnSmashContainerDropped(SmashEnemy enemy, SmashContainer containerPrefab)
	{
		OnSmashContainerDropped(enemy.dropPoint.transform.position, containerPrefab);
	}

	/// <summary>
	/// Instantiates the container at position and links it to the collection whose prefab matches;
	/// if several match, the last one wins. It aims the mover's hover at that collection and tracks
	/// the container until it is smashed or cleared.
	/// </summary>
	public SmashContainer OnSmashContainerDropped(Vector3 position, SmashContainer containerPrefab)
	{
		SmashContainer container = Instantiate(containerPrefab) as SmashContainer;
		container.transform.position = position;
		container.gameObject.SetActive(true);
		foreach (SmashContainerCollection collection in smashContainerCollections)
		{
			if (collection.containerPrefab == containerPrefab)
			{
				container.targetCollection = collection;
			}
		}
		SimpleObjectMover mover = container.GetComponent<SimpleObjectMover>();
		if (mover != null && container.targetCollection != null)
		{
			mover.UpdateHoverCenterPosition();
			mover.hoverTargetPosition = container.targetCollection.transform.position;
		}
		droppedContainers.Add(container);
		return container;
	}

	public void OnSmashContainerSmashed(SmashContainer container)
	{
		droppedContainers.Remove(container);
	}

	public void StartWindGust()
	{
		windGustStartTime = Time.time;
	}

	/// <summary>
	/// Half a sine wave over the gust: strength 4 and duration 4 give about 2.83 at 1 s, 4 at 2 s
	/// and 0 outside the gust.
	/// </summary>
	public float GetCurrentWindStrength()
	{
		float gustTime = Time.time - windGustStartTime;
		if (gustTime < 0 || gustTime > windGustDuration)
		{
			return 0f;
		}
		return windGustStrength * Mathf.Sin(Mathf.PI * gustTime / windGustDuration);
	}
	#endregion

	#region high score lists
	/// <summary>
	/// The first request for a name adds a HighScoreList component to this GameObject and caches
	/// it; later calls return that same list.
	/// </summary>
	public HighScoreList GetHighScoreListInternal(string listName)
	{
		HighScoreList list;
		if (!highScoreLists.TryGetValue(listName, out list))
		{
			list = gameObject.AddComponent<HighScoreList>();
			list.listName = listName;
			highScoreLists[listName] = list;
		}
		return list;
	}

	public HighScoreList GetPlayersHighScoreList(int phase, int level)
	{
		return GetHighScoreListInternal(phases[phase].levels[level].levelId + ".alltime");
	}

	public HighScoreList GetPlayersWeeklyHighScoreList(int phase, int level)
	{
		return GetHighScoreListInternal(phases[phase].levels[level].levelId + ".weekly");
	}

	public HighScoreList GetFriendHighScoreList(int phase, int level)
	{
		return GetHighScoreListInternal(phases[phase].levels[level].levelId + ".friends");
	}

	public HighScoreList GetGlobalHighScoreList(int phase, int level)
	{
		return GetHighScoreListInternal(phases[phase].levels[level].levelId + ".global");
	}

	/// <summary>
	/// Null when the player has no entry; otherwise the best score with its fraction dropped.
	/// </summary>
	public int? GetPlayersBestScoreCurrentLevel()
	{
		float? best = GetPlayersHighScoreList(currentPhaseNumber, currentLevelNumber).GetHighestScore(PlayerId);
		return best == null ? (int?)null : (int)best.Value;
	}
	#endregion

	#region score server
	/// <summary>
	/// A null request means nothing was sent and nothing is awaited.
	/// </summary>
	private void SubmitScore(string levelId, int score)
	{
		SelsarenScoresUpdateRequest request = SelsarenScoresApi.Instance.UpdateScore(levelId, PlayerId, score, PlayerName);
		if (request != null)
		{
			StartCoroutine(WaitForScoreSubmit(request));
		}
	}

	/// <summary>
	/// Waits for the web request. On error it logs; otherwise it refreshes server scores, but only
	/// while logged in to Facebook.
	/// </summary>
	IEnumerator WaitForScoreSubmit(SelsarenScoresUpdateRequest request)
	{
		yield return request.GetWWWRequest();
		if (!string.IsNullOrEmpty(request.GetWWWRequest().error))
		{
			Debug.LogWarning("GameManager::WaitForScoreSubmit - score was not sent: " + request.GetWWWRequest().error);
		}
		else if (IsPlayerLoggedInFB())
		{
			StartCoroutine(FetchScores());
		}
	}

	/// <summary>
	/// The friends filter holds the player's own id and every known friend id, and the world filter
	/// asks for global top scores. Nothing is fetched if either request is null; it waits for the
	/// friends request, then the world request.
	/// </summary>
	IEnumerator FetchScores()
	{
		SelsarenScoresRequestFilter friendsFilter = new SelsarenScoresRequestFilter();
		friendsFilter.AddPlayerIdConstraint(PlayerId);
		foreach (string friendId in friends.Keys)
		{
			friendsFilter.AddPlayerIdConstraint(friendId);
		}
		SelsarenScoresRequestFilter worldFilter = new SelsarenScoresRequestFilter();
		worldFilter.searchGlobalTopScoresOnly = true;

		SelsarenScoresFetchRequest friendsRequest = SelsarenScoresApi.Instance.GetScores(new List<SelsarenScoresRequestFilter> { friendsFilter });
		SelsarenScoresFetchRequest worldRequest = SelsarenScoresApi.Instance.GetScores(new List<SelsarenScoresRequestFilter> { worldFilter });
		if (friendsRequest == null || worldRequest == null)
		{
			yield break;
		}
		yield return friendsRequest.GetWWWRequest();
		yield return worldRequest.GetWWWRequest();
		AddFetchedScores(friendsRequest, ".friends");
		AddFetchedScores(worldRequest, ".global");
	}

	/// <summary>
	/// scoreType names a level id; scores for levels without an ".alltime" list are skipped. The
	/// shown name is the friend's name, then the player's own name, then appData, then the id.
	/// </summary>
	private void AddFetchedScores(SelsarenScoresFetchRequest request, string listSuffix)
	{
		List<SelsarenScoreInfo> scores = request.GetScores();
		if (scores == null)
		{
			Debug.LogWarning("GameManager::AddFetchedScores - no " + listSuffix + " scores from the server" + (request.IsRequestIgnored() ? ": " + request.GetServerIgnoreMessage() : string.Empty));
			return;
		}
		foreach (SelsarenScoreInfo info in scores)
		{
			if (!highScoreLists.ContainsKey(info.scoreType + ".alltime"))
			{
				continue;
			}
			FacebookFriendInfo friend = GetFriend(info.playerId);
			string playerName = friend != null ? friend.name : (info.playerId == PlayerId ? PlayerName : info.appData);
			GetHighScoreListInternal(info.scoreType + listSuffix).Add(info.playerId, playerName ?? info.playerId, info.performedAt, info.score);
		}
	}
	#endregion

	#region social
	public SOMEStatus GetCurrentSOMEStatus()
	{
		return someStatus;
	}

	public float GetLastSOMEStatusUpdateTime()
	{
		return someStatusUpdateTime;
	}

	/// <summary>
	/// realtimeSinceStartup keeps counting even when Time.timeScale is 0.
	/// </summary>
	private void SetSOMEStatus(SOMEStatus status)
	{
		someStatus = status;
		someStatusUpdateTime = Time.realtimeSinceStartup;
		if (someStatusSymbol != null)
		{
			someStatusSymbol.gameObject.SetActive(true);
		}
	}

	public bool IsPlayerLoggedInFB()
	{
		return FB.IsLoggedIn;
	}

	public FacebookFriendInfo GetFriend(string id)
	{
		FacebookFriendInfo friend;
		return friends.TryGetValue(id, out friend) ? friend : null;
	}

	/// <summary>
	/// Changes the player id in every list so scores saved under the local id carry over to the
	/// Facebook player, then loads friends.
	/// </summary>
	private void OnFacebookLogin(FBResult result)
	{
		if (result.Error != null)
		{
			Debug.LogWarning("GameManager::OnFacebookLogin - " + result.Error);
			SetSOMEStatus(SOMEStatus.connectFailed);
			return;
		}
		string oldPlayerId = PlayerId;
		PlayerId = FB.UserId;
		PlayerName = FB.UserName;
		foreach (HighScoreList list in highScoreLists.Values)
		{
			list.ChangePlayerIdentity(oldPlayerId, PlayerId, PlayerName);
		}
		SetSOMEStatus(SOMEStatus.fetchingInfo);
		FB.GetFriends(OnFacebookFriends);
	}

	/// <summary>
	/// Replaces the friend table. Pending invitees who now have the app are moved to
	/// joinedInvitedFriends, and each adds rewardPointsPerJoinedPlayer to both point counters; two
	/// joiners at 1 point add 2. The keys are copied because entries are removed during the loop.
	/// </summary>
	private void OnFacebookFriends(FBResult result)
	{
		if (result.Error != null)
		{
			Debug.LogWarning("GameManager::OnFacebookFriends - " + result.Error);
			SetSOMEStatus(SOMEStatus.connectFailed);
			return;
		}
		friends.Clear();
		foreach (FBFriend friend in result.Friends)
		{
			friends[friend.id] = new FacebookFriendInfo(friend.id, friend.name, friend.installed);
		}

		foreach (string friendId in new List<string>(pendingInvites.Keys))
		{
			FacebookFriendInfo friend = GetFriend(friendId);
			if (friend != null && friend.appInstalled)
			{
				pendingInvites.Remove(friendId);
				joinedInvitedFriends.Add(friendId);
				localRewardPoints += rewardPointsPerJoinedPlayer;
				newRewardPoints += rewardPointsPerJoinedPlayer;
			}
		}
		SaveLoad.SaveGame();
		SetSOMEStatus(SOMEStatus.connected);
		// joinedInvitedFriends holds every joined friend so far, not only those from this call.
		if (joinedInvitedFriends.Count > 0)
		{
			friendJoinedWindow.ActivateWindow();
		}
		StartCoroutine(FetchScores());
	}

	/// <summary>
	/// Each recipient's entry collects every request id sent to them, and the config is saved.
	/// </summary>
	private void OnInvitesSent(FBResult result)
	{
		if (result.Error != null)
		{
			Debug.LogWarning("GameManager::OnInvitesSent - " + result.Error);
			return;
		}
		foreach (string friendId in result.To)
		{
			if (!pendingInvites.ContainsKey(friendId))
			{
				pendingInvites[friendId] = new List<string>();
			}
			pendingInvites[friendId].Add(result.RequestId);
		}
		SaveLoad.SaveConfig();
	}

	/// <summary>
	/// An unpaid answer changes nothing; otherwise ads go away and an open level info window is
	/// redrawn.
	/// </summary>
	private void OnPurchase(bool paid)
	{
		if (!paid)
		{
			return;
		}
		isLiteVersion = false;
		AdManager.Instance.HideAds();
		SetSOMEStatus(SOMEStatus.purchaseCompletedThanks);
		mainMenuWindow.UpdateVersionText();
		if (levelInfoWindow.gameObject.activeInHierarchy)
		{
			levelInfoWindow.UpdateWindow();
		}
	}
	#endregion

	#region buttons
	public void EnableMenuButton()
	{
		if (menuButton != null)
		{
			menuButton.SetActive(true);
		}
	}

	public void PlayClicked()
	{
		mainMenuWindow.DeactivateWindow();
		levelsWindow.ActivateWindow();
	}

	public void LevelClicked(tk2dUIItem item)
	{
		// The clicked button carries the SmashLevelDefinition that gives the phase and level
		// numbers.
		SmashLevelDefinition level = item.GetComponent<SmashLevelDefinition>();
		SetCurrentLevel(level.GetPhaseNumber(), level.GetLevelNumber());
		SaveLoad.SaveConfig();
		levelsWindow.DeactivateWindow();
		ShowWindow(levelInfoWindow);
	}

	public void PlayLevelClicked()
	{
		StartLevel();
	}

	/// <summary>
	/// Moves to the next level in this phase, else to level 0 of the next phase; on the last level
	/// it stays put and shows that level again.
	/// </summary>
	public void NextLevelClicked()
	{
		if (phases[currentPhaseNumber].HasLevel(currentLevelNumber + 1))
		{
			SetCurrentLevel(currentPhaseNumber, currentLevelNumber + 1);
		}
		else if (currentPhaseNumber + 1 < phases.Length)
		{
			SetCurrentLevel(currentPhaseNumber + 1, 0);
		}
		SaveLoad.SaveConfig();
		levelCompletedWindow.DeactivateWindow();
		ShowWindow(levelInfoWindow);
	}

	public void MenuClicked()
	{
		levelsWindow.DeactivateWindow();
		levelInfoWindow.DeactivateWindow();
		levelCompletedWindow.DeactivateWindow();
		scoresWindow.DeactivateWindow();
		mainMenuWindow.ActivateWindow();
	}

	public void ScoresClicked()
	{
		ShowWindow(scoresWindow);
	}

	public void SettingsClicked()
	{
		ShowWindow(settingsWindow);
	}

	public void GameInfoClicked()
	{
		ShowWindow(gameInfoWindow);
	}

	public void CloseClicked(tk2dUIItem item)
	{
		// Walks up from the button itself to the nearest transform that has a WindowController.
		Transform parent = item.transform;
		while (parent != null && parent.GetComponent<WindowController>() == null)
		{
			parent = parent.parent;
		}
		if (parent != null)
		{
			parent.GetComponent<WindowController>().DeactivateWindow();
		}
	}

	public void FacebookLoginClicked()
	{
		SetSOMEStatus(SOMEStatus.loggingIn);
		FB.Login(OnFacebookLogin);
	}

	public void FacebookLogoutClicked()
	{
		FB.Logout();
		friends.Clear();
		SetSOMEStatus(SOMEStatus.none);
	}

	public void InviteFriendsClicked()
	{
		// Only friends without the app installed are invited.
		List<string> invited = new List<string>();
		foreach (FacebookFriendInfo friend in friends.Values)
		{
			if (!friend.appInstalled)
			{
				invited.Add(friend.id);
			}
		}
		FB.AppRequest("Come and smash zombies with me!", invited.ToArray(), OnInvitesSent);
	}

	public void BuyFullVersionClicked()
	{
		Billing.Purchase(fullVersionProductId, OnPurchase);
	}

	/// <summary>
	/// A window that is already open gets UpdateWindow through SendMessage so it refreshes before
	/// ActivateWindow.
	/// </summary>
	private void ShowWindow(WindowController window)
	{
		if (window.gameObject.activeInHierarchy)
		{
			window.SendMessage("UpdateWindow", SendMessageOptions.DontRequireReceiver);
		}
		window.ActivateWindow();
	}
	#endregion
}
