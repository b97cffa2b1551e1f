// The scene that Unity would load, built in code: one object per role, only the fields the scripts
// read, blank placeholders for art and sound. Screen 1280x720, an orthographic camera 10 units high:
// the wizard stands at the right, zombies come from the left along the ground.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds every object the game's scripts use and sets their fields by hand; after construction,
/// gameManager holds the references the host reads.
/// </summary>
public class GameScene
{
	/// <summary>
	/// Layer index for enemies: the constructor names it "Enemies", the spell's collision detector
	/// looks that name up, and Enemy puts every enemy on this index, so all three must agree.
	/// </summary>
	public const int EnemiesLayer = 8;
	public GameManager gameManager;
	/// <summary>
	/// Default target for button clicks; it must exist before any Button call, which is why the
	/// constructor creates it before BuildMenus.
	/// </summary>
	private GameObject managerObject;
	/// <summary>
	/// Top-level objects created inactive by Obj and switched on at the end of the constructor.
	/// </summary>
	private List<GameObject> roots = new List<GameObject>();

	private GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		// A root starts inactive and is recorded, so nothing at the top level is active until
		// every reference is wired; children follow the state of their root.
		if (parent == null)
		{
			go.SetActive(false);
			roots.Add(go);
		}
		else
		{
			go.transform.parent = parent.transform;
		}
		// The position is local: for a child it is an offset from the parent, for a root it is a
		// world position.
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	private GameObject Prefab(string name, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		// Prefabs are kept out of roots, so the activation pass at the end of the constructor
		// leaves them as they are; their position is set in world space.
		Host.MakePrefab(go);
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	private T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	private tk2dTextMesh Text(string name, GameObject parent, float x, float y, string text = "")
	{
		tk2dTextMesh mesh = Add<tk2dTextMesh>(Obj(name, parent, x, y));
		mesh.text = text;
		return mesh;
	}

	private GameObject Button(string name, GameObject parent, float x, float y, string method, GameObject target = null)
	{
		GameObject go = Obj(name, parent, x, y);
		// The box is the clickable area, 2.5 by 0.8 units.
		Add<BoxCollider>(go).size = new Vector3(2.5f, 0.8f, 0.2f);
		tk2dUIItem item = Add<tk2dUIItem>(go);
		// Without an explicit target the click message goes to the GameManager object, naming the
		// method to call there.
		item.sendMessageTarget = target ?? managerObject;
		item.SendMessageOnClickMethodName = method;
		return go;
	}

	private T Window<T>(string name) where T : WindowController
	{
		// Windows start at y 12, above the visible band from y -5 to 5, and are given y 0 as their
		// open position with a 0.3 s move; being roots with a WindowController, they are left
		// inactive by the constructor.
		GameObject go = Obj(name, null, 0, 12, -5);
		T window = Add<T>(go);
		window.inactivatedTargetPosition = new Vector3(0, 12, -5);
		window.activatedTargetPosition = new Vector3(0, 0, -5);
		window.moveAnimationTime = 0.3f;
		return window;
	}

	private static AnimationCurve Flat(float value)
	{
		// Two keys with the same value give a curve that stays at that value from 0 to 1.
		return new AnimationCurve(new Keyframe(0, value), new Keyframe(1, value));
	}

	private static AudioClip Sound(string name)
	{
		return new AudioClip(name, 0.3f);
	}

	private GameObject Effect(string name, float lifeTime)
	{
		GameObject go = Prefab(name);
		Add<ParticleSystem>(go);
		// lifeTime becomes the destroy time of every copy of this effect.
		Add<EffectObjectDestroyer>(go).destroyTime = lifeTime;
		return go;
	}

	public GameScene(HostSettings settings)
	{
		// Layer 8 is named before any object is placed on it.
		Host.SetLayerName(EnemiesLayer, "Enemies");
		GameObject cameraObject = Obj("Main Camera", null, 0, 0, -10);
		// An orthographic size of 5 makes the view 10 units high; at 1280x720 that is 72 pixels
		// per unit and about 17.8 units wide, x from about -8.9 to 8.9.
		Add<Camera>(cameraObject).orthographicSize = 5;
		Add<tk2dUIManager>(Obj("UI Manager", null));

		// Created before any button, since Button falls back to this object as its click target.
		managerObject = Obj("GameManager", null);
		gameManager = Add<GameManager>(managerObject);
		gameManager.isLiteVersion = settings.lite;
		gameManager.gameVersion = "1.0";
		SelsarenScoresApi scoresApi = Add<SelsarenScoresApi>(Obj("Scores Api", null));
		scoresApi.appId = "mzs";
		scoresApi.appKey = "devkey";
		scoresApi.appVersion = "1.0";
		// The score server comes from the settings, so the environment or --score-server decides
		// where scores go.
		scoresApi.serverEndPoint = settings.scoreServerUrl;
		Add<AdManager>(Obj("Ad Manager", null));
		GameObject input = Obj("Input", null);
		Add<TouchScreenGestureReader>(input);
		Add<GameInputController>(input);

		// background picture with the pumpkin hanging in the wind
		GameObject background = Obj("Background", null, 0, 0, 5);
		BackgroundPictureLoader loader = Add<BackgroundPictureLoader>(background);
		loader.imageWidth = 1920;
		loader.imageHeight = 1080;
		loader.imageResourceName = "background";
		// The anchor is half the image size in each direction, 960 of 1920 and 540 of 1080.
		loader.spriteAnchorPoint = new Vector2(960, 540);
		GameObject pumpkin = Obj("Pumpkin", null, 0, 0, 4);
		Add<MeshRenderer>(pumpkin);
		HangingPumpkinController pumpkinController = Add<HangingPumpkinController>(pumpkin);
		pumpkinController.backgroundPictureLoader = loader;
		pumpkinController.pumpkinBGImageTargetPosition = new Vector2(1500, 200);

		// smashes and their effects
		GameObject lightningEffect = Effect("Lightning Effect", 0.6f);
		SmashEffect lightning = Add<SmashEffect>(lightningEffect);
		Add<Light>(Obj("Flash", lightningEffect));
		GameObject bolt = Obj("Bolt", lightningEffect);
		Add<ParticleSystem>(bolt);
		Add<LightningBolt>(bolt).zigs = 20;

		Smash lightningSmash = Add<Smash>(Prefab("Lightning Smash"));
		// Direct damage of 120 to 150 lies above the 100 health that Enemy gives every enemy; the
		// sword's 110 to 150 below does too.
		lightningSmash.minDirectDamage = 120;
		lightningSmash.maxDirectDamage = 150;
		lightningSmash.effectPrefab = lightning;

		SmashWeapon wand = Add<SmashWeapon>(Prefab("Wand"));
		GameObject swordObject = Prefab("Sword");
		SmashWeapon sword = Add<SmashWeapon>(swordObject);
		sword.killParticleSystem = Add<ParticleSystem>(swordObject);
		Add<Light>(swordObject).intensity = 1;
		WeaponLightController weaponLight = Add<WeaponLightController>(swordObject);
		weaponLight.timeToLive = 5;
		weaponLight.fadePeriod = 0.5f;

		GameObject trail = Prefab("Sword Trail");
		Add<TrailRenderer>(trail);
		Add<ParticleSystem>(trail);
		Add<AudioSource>(trail);
		GameObject swipeObject = Prefab("Swipe Effect");
		SwipeEffect swipeEffect = Add<SwipeEffect>(swipeObject);
		swipeEffect.trailPrefab = trail.GetComponent<TrailRenderer>();
		swipeEffect.swipeSounds = new[] { Sound("swish") };
		swipeEffect.hitSounds = new[] { Sound("clang") };
		Add<Light>(Obj("Swipe Light", swipeObject));
		Smash swordSmash = Add<Smash>(Prefab("Sword Smash"));
		swordSmash.minDirectDamage = 110;
		swordSmash.maxDirectDamage = 150;
		swordSmash.swipeAttackAllowTime = 6;
		swordSmash.swipeWeaponPrefab = sword;
		swordSmash.swipeEffectPrefab = swipeEffect;

		GameObject fireObject = Effect("Fire Effect", 4.5f);
		SmashEffect fire = Add<SmashEffect>(fireObject);
		Add<SmashFireParticleController>(fireObject).directlyFollowWind = true;
		Smash windSmash = Add<Smash>(Prefab("Wind Smash"));
		windSmash.onStartSendMessage = "StartWindGust";
		windSmash.continuousDamageAddTime = 4;
		windSmash.minContinuousDamage = 5;
		windSmash.maxContinuousDamage = 10;
		windSmash.continuousDamageRadius = 30;
		// Flat(1) gives the same dampening factor all along the curve.
		windSmash.continuousDamageDampening = Flat(1);
		windSmash.continuousDamageWindIncreaseFactor = 0.2f;
		windSmash.effectPrefab = fire;

		// spell containers: a thrown spell, a click-to-use sword and wind
		GameObject spellObject = Prefab("Spell");
		SmashContainer spell = Add<SmashContainer>(spellObject);
		spell.containedSmash = lightningSmash;
		// The spell is thrown, while the sword and wind containers below are used by clicking.
		spell.usage = SmashContainer.UsageType.ThrowEnemy;
		Add<SimpleObjectMover>(spellObject);
		GameObject flingItem = Obj("Spell Fling", spellObject);
		GameObject flingObject = Obj("Spell Orb", spellObject);
		Rigidbody orbBody = Add<Rigidbody>(flingObject);
		// The orb floats without gravity and slows under drag 2; its trigger box is what the
		// EventBroadcaster reports trigger entries from.
		orbBody.useGravity = false;
		orbBody.drag = 2;
		BoxCollider orbBox = Add<BoxCollider>(flingObject);
		orbBox.isTrigger = true;
		orbBox.size = new Vector3(0.6f, 0.6f, 1);
		Add<MeshRenderer>(flingObject);
		LineCollisionDetector2D detector = Add<LineCollisionDetector2D>(flingObject);
		// The detector tests only the orb's centre against the Enemies layer and stops at the
		// first hit; it starts disabled.
		detector.collideLayerNames = new[] { "Enemies" };
		detector.testPointOffsetsFromCenter = new[] { Vector2.zero };
		detector.endOnFirstHit = true;
		detector.enabled = false;
		EventBroadcaster broadcaster = Add<EventBroadcaster>(flingObject);
		broadcaster.onTriggerEnter = true;
		broadcaster.viaRootGameobject = true;
		Add<BoxCollider>(flingItem).size = new Vector3(1.2f, 1.2f, 1);
		// The fling item's rigidbody is kinematic, so physics does not move the anchor of the
		// spring joint.
		Add<Rigidbody>(flingItem).isKinematic = true;
		SpringJoint spring = Add<SpringJoint>(flingItem);
		spring.spring = 60;
		spring.damper = 2;
		// The controller is handed its touch item, drag item, the orb and the spring, all built
		// just above.
		FlingController fling = Add<FlingController>(flingItem);
		fling.uiItem = Add<tk2dUIItem>(flingItem);
		fling.dragItem = Add<tk2dUIDragItem>(flingItem);
		fling.flingObject = flingObject;
		fling.springJoint = spring;

		SmashContainer swordContainer = ClickToUse("Sword Spell", swordSmash);
		SmashContainer windContainer = ClickToUse("Wind Spell", windSmash);
		gameManager.rewardSwordPrefab = swordContainer;
		// Order here is the order of the collections array; they sit at the bottom right beside
		// the wizard, each with a count text offset below and to the right.
		gameManager.smashContainerCollections = new[]
		{
			Collection("Spell Collection", 7.8f, -3.5f, spell),
			Collection("Sword Collection", 6.6f, -4.6f, swordContainer),
			Collection("Wind Collection", 5.4f, -4.6f, windContainer)
		};

		// zombies and a friend
		GameObject armObject = Prefab("Dropped Arm");
		Add<Rigidbody>(armObject);
		Add<MeshRenderer>(armObject);
		SmashDroppedBodypart droppedArm = Add<SmashDroppedBodypart>(armObject);
		GameObject deathObject = Effect("Death Effect", 2);
		Add<AudioSource>(deathObject);
		Add<EffectEnabler>(deathObject).effectObjectDeactivateTime = 1;
		// Zombie and friend share one dropped-arm prefab and one death effect.
		SmashEnemy zombie = Enemy("Zombie", false, droppedArm, deathObject);
		zombie.droppableContainers = new[] { spell, swordContainer, windContainer };
		// Zombies can drop any of the three containers with probability 0.5; the friend keeps the
		// empty list Enemy gives it.
		zombie.smashContainerDropProbability = 0.5f;
		SmashEnemy friend = Enemy("Friend", true, droppedArm, deathObject);
		// Set after Enemy returns, overriding the 10 points Enemy gives every enemy.
		friend.pointsForKill = 20;
		friend.escapeEffect = Obj("Victory Dance", friend.gameObject, 0, 1);
		// The dance child starts inactive under the friend prefab.
		friend.escapeEffect.SetActive(false);

		// the wizard
		GameObject smasherObject = Obj("Smasher", null, 6, -1.5f);
		Smasher smasher = Add<Smasher>(smasherObject);
		gameManager.smasher = smasher;
		SmasherLevelDefinition smasherLevel = Add<SmasherLevelDefinition>(Obj("Smasher Level", smasherObject));
		// One wizard level, whose only smash is lightning.
		smasherLevel.smashes = new[] { lightningSmash };
		smasher.levels = new[] { smasherLevel };
		smasher.escapeEffect = Obj("Escape Effect", smasherObject);
		smasher.finishEffect = Obj("Finish Effect", smasherObject);
		smasher.friendKilledEffect = Obj("Friend Killed Effect", smasherObject);
		WizardAnimator wizard = Add<WizardAnimator>(smasherObject);
		smasher.animatorComponent = wizard;
		// Body parts are local offsets: the head 1 unit above the torso, the hands half a unit to
		// each side.
		wizard.torso = Obj("Torso", smasherObject, 0, 0.5f);
		wizard.head = Obj("Head", wizard.torso, 0, 1);
		wizard.beard = Obj("Beard", wizard.head, 0, -0.3f);
		wizard.rightHand = Obj("Right Hand", wizard.torso, -0.5f, 0.2f);
		wizard.leftHand = Obj("Left Hand", wizard.torso, 0.5f, 0.2f);
		wizard.leftHandAttackParticleSystem = Add<ParticleSystem>(wizard.leftHand);
		wizard.rhWeaponAttachPoint = Obj("Weapon Point", wizard.rightHand, -0.3f, 0).transform;
		wizard.defaultWeaponPrefab = wand;
		wizard.leftHandMovementMax = 0.3f;
		Add<SimpleObjectMover>(smasherObject);

		// tutorials: a hand that shows the sword and the thrown spell
		GameObject swordTip = Tutorial("Sword Tutorial", swordContainer, 1);
		SwordUsageAnimation swordLesson = Add<SwordUsageAnimation>(swordTip);
		swordLesson.learningSwordPrefab = swordContainer;
		// The out parameters fill the lesson's hand and sound fields directly.
		Hands(swordTip, out swordLesson.handNotPressing, out swordLesson.handPressing, out swordLesson.clickAudio, out swordLesson.slurpAudio);
		GameObject throwTip = Tutorial("Throw Tutorial", spell, 6);
		ThrowSpellAnimation throwLesson = Add<ThrowSpellAnimation>(throwTip);
		throwLesson.thrownSpellPrefab = spell;
		Hands(throwTip, out throwLesson.handNotPressing, out throwLesson.handPressing, out throwLesson.clickAudio, out throwLesson.slurpAudio);

		// Menus come last because the levels need the zombie, the friend and both tutorial tips.
		BuildMenus(zombie, friend, swordTip, throwTip);
		// Every root except the windows is switched on here, once all references are in place;
		// windows stay off.
		foreach (GameObject root in roots)
		{
			if (root.GetComponent<WindowController>() == null)
			{
				root.SetActive(true);
			}
		}
	}

	private SmashContainer ClickToUse(string name, Smash smash)
	{
		GameObject go = Prefab(name);
		SmashContainer container = Add<SmashContainer>(go);
		container.containedSmash = smash;
		container.usage = SmashContainer.UsageType.ClickToUse;
		Add<SimpleObjectMover>(go);
		// The box gives the container a 1x1 click area.
		Add<BoxCollider>(go).size = new Vector3(1, 1, 1);
		tk2dUIItem item = Add<tk2dUIItem>(go);
		// The click goes to the container's own object, not to the GameManager.
		item.sendMessageTarget = go;
		item.SendMessageOnClickMethodName = "OnClicked";
		return container;
	}

	private SmashContainerCollection Collection(string name, float x, float y, SmashContainer prefab)
	{
		GameObject go = Obj(name, null, x, y);
		SmashContainerCollection collection = Add<SmashContainerCollection>(go);
		collection.containerPrefab = prefab;
		collection.counter = Text("Count", go, 0.4f, -0.4f);
		return collection;
	}

	private SmashEnemy Enemy(string name, bool isFriend, SmashDroppedBodypart droppedArm, GameObject deathEffect)
	{
		// Placed at y -2.5 with a 4.4-unit box, an enemy spans about y -4.75 to 0.35, just above
		// the bottom of the view.
		GameObject go = Prefab(name, 0, -2.5f);
		go.layer = EnemiesLayer;
		Add<Health>(go).health = 100;
		Add<BoxCollider>(go).size = new Vector3(1.2f, 4.4f, 1);
		// The 3D and 2D boxes share one footprint; the host reads the 2D one for screen positions.
		Add<BoxCollider2D>(go).size = new Vector2(1.2f, 4.4f);
		// The touch item makes the enemy touchable, and is why the host drops enemies from its
		// button list.
		Add<tk2dUIItem>(go);
		// Friends walk faster than zombies, 2.0 against 1.2 along x.
		Add<SimpleObjectMover>(go).speed = new Vector2(isFriend ? 2.0f : 1.2f, 0);
		Animation animation = Add<Animation>(go);
		// The clip name must match controlledAnimationName below.
		animation.AddClip(new AnimationClip(), "walk");
		AnimationSpeedController animationSpeed = Add<AnimationSpeedController>(go);
		animationSpeed.controlledAnimationName = "walk";
		animationSpeed.animationMoveSpeed = 1;
		// Empty arrays rather than null, both here and for droppableContainers.
		animationSpeed.animationMixingTransforms = new Transform[0];
		GameObject body = Obj("Body", go);
		Add<MeshRenderer>(body);
		Add<SendVisibilityMessagesToParent>(body);
		DroppableSmashBodypart arm = Add<DroppableSmashBodypart>(Obj("Arm", go, 0.4f, 0.3f));
		arm.droppedBodypartPrefab = droppedArm;
		arm.droppableBeforeDeath = true;
		SmashEnemy enemy = Add<SmashEnemy>(go);
		enemy.isFriend = isFriend;
		enemy.pointsForKill = 10;
		enemy.dropPoint = Obj("Drop Point", go, 0, 1);
		enemy.deathEffectPrefab = deathEffect;
		enemy.droppableContainers = new SmashContainer[0];
		return enemy;
	}

	private GameObject Tutorial(string name, SmashContainer container, float delay)
	{
		GameObject go = Prefab(name);
		Add<AudioSource>(go);
		LevelStartPlayerTip tip = Add<LevelStartPlayerTip>(go);
		// The same container is listed twice.
		tip.dropContainers = new[] { container, container };
		// The sword tip waits 1 s and the throw tip 6 s before dropping containers.
		tip.delayBeforeDropContainers = delay;
		return go;
	}

	private void Hands(GameObject tip, out GameObject handNotPressing, out GameObject handPressing, out AudioClip click, out AudioClip slurp)
	{
		handNotPressing = Obj("Open Hand", tip);
		handPressing = Obj("Pressing Hand", tip);
		Add<MeshRenderer>(handNotPressing);
		Add<MeshRenderer>(handPressing);
		click = Sound("click");
		slurp = Sound("slurp");
	}

	private SmashLevelDefinition Level(GameObject levels, int number, string name, SmashLevelDefinition.GameMode mode, SmashEnemy[] enemies, float[] appearTimes)
	{
		// Five buttons a row, 2.5 units apart and 1.5 down per row: level 5 sits at (4, 2) and
		// level 6 starts the next row at (-6, 0.5).
		GameObject button = Button("Level 1." + number, levels, -6 + 2.5f * ((number - 1) % 5), 2 - 1.5f * ((number - 1) / 5), "LevelClicked");
		Text("Name", button, 0, -0.5f, name);
		SmashLevelDefinition level = Add<SmashLevelDefinition>(button);
		level.phaseName = "Graveyard";
		level.levelName = name;
		// The id follows the level number, so level 3 is "graveyard-3".
		level.levelId = "graveyard-" + number;
		level.gameMode = mode;
		level.presentEnemies = enemies;
		level.enemyStartAppearTimes = appearTimes;
		level.startDelay = 2;
		level.initialEnemySpeedMultiplier = 1;
		level.enemySpeedMultiplierIncreasePerMinute = 0.5f;
		level.initialEnemyAddRatePerMinute = 20;
		level.enemyAddRateIncreasePerMinute = 10;
		level.enemyDropRateMultiplier = 1;
		// At 10 points a zombie, 30, 60 and 100 equal 3, 6 and 10 kills' worth of points.
		level.bronzeScore = 30;
		level.silverScore = 60;
		level.goldScore = 100;
		return level;
	}

	private void BuildMenus(SmashEnemy zombie, SmashEnemy friend, GameObject swordTip, GameObject throwTip)
	{
		// score HUD
		GameObject hud = Obj("HUD", null, 0, 0, -4);
		ScoreScript score = Add<ScoreScript>(hud);
		gameManager.scoreScript = score;
		score.scoreText = Text("Score", hud, -6, 4.5f);
		score.targetAchievedText = Text("Achievement", hud, 0, 1);
		// Achievement and target texts start hidden, as does the achievement effect.
		score.targetAchievedText.gameObject.SetActive(false);
		score.newTargetText = Text("Target", hud, 0, 2);
		score.newTargetText.gameObject.SetActive(false);
		score.targetAchievedEffect = Obj("Achievement Effect", hud);
		Add<EffectEnabler>(score.targetAchievedEffect).effectObjectDeactivateTime = 2;
		score.targetAchievedEffect.SetActive(false);
		score.screenCenter = Obj("Screen Center", hud).transform;
		// Each HUD window's text is returned through the out parameter straight into the score
		// script.
		score.comboTextController = HudWindow(hud, "Combo", 3, out score.comboText);
		score.levelTipTextController = HudWindow(hud, "Level Tip", 0, out score.levelTipText);
		score.levelTargetTextController = HudWindow(hud, "Level Target", 4, out score.levelTargetText);

		MainMenuWindowController mainMenu = Window<MainMenuWindowController>("Main Menu");
		GameObject menu = mainMenu.gameObject;
		gameManager.mainMenuWindow = mainMenu;
		GameObject play = Button("Play", menu, 0, 0, "PlayClicked");
		mainMenu.playButtonText = Text("Label", play, 0, 0);
		mainMenu.playButtonMover = Add<SimpleObjectMover>(play);
		mainMenu.facebookButton = Button("Facebook", menu, 0, -1.5f, "FacebookLoginClicked");
		mainMenu.settingsButton = Button("Settings", menu, 6, -4, "SettingsClicked");
		Button("Info", menu, -6, -4, "GameInfoClicked");
		mainMenu.versionText = Text("Version", menu, 6, 4.5f);

		LevelsWindowController levelsWindow = Window<LevelsWindowController>("Levels");
		gameManager.levelsWindow = levelsWindow;
		GameObject levels = levelsWindow.gameObject;
		gameManager.menuButton = Button("Menu", levels, -6, -4, "MenuClicked");
		SmashEnemy[] zombies = new[] { zombie };
		SmashLevelDefinition endless = Level(levels, 1, "Night Falls", SmashLevelDefinition.GameMode.Endless, zombies, new[] { 0f });
		SmashLevelDefinition limitedEnemies = Level(levels, 2, "Five Zombies", SmashLevelDefinition.GameMode.LimitedEnemies, zombies, new[] { 0f });
		limitedEnemies.enemyLimit = 5;
		SmashLevelDefinition limitedTime = Level(levels, 3, "Hold Out", SmashLevelDefinition.GameMode.LimitedTime, zombies, new[] { 0f });
		limitedTime.timeLimit = 20;
		// Appear times pair with presentEnemies by index: the friend at 0 s, the zombie at 6 s.
		SmashLevelDefinition limitedFriends = Level(levels, 4, "Friends in Need", SmashLevelDefinition.GameMode.LimitedFriends, new[] { friend, zombie }, new[] { 0f, 6f });
		limitedFriends.friendLimit = 2;
		limitedFriends.initialEnemyAddRatePerMinute = 30;
		SmashLevelDefinition swordLesson = Level(levels, 5, "Sword Lesson", SmashLevelDefinition.GameMode.LimitedEnemies, zombies, new[] { 0f });
		swordLesson.enemyLimit = 6;
		swordLesson.playerTipMessage = "Click the sword and swipe!";
		swordLesson.playerTipGameObject = swordTip;
		// Both lessons place their tip at (2, 2, 0).
		swordLesson.playerTipGameObjectInstantiatePosition = new Vector3(2, 2, 0);
		SmashLevelDefinition throwLesson = Level(levels, 6, "Spell Lesson", SmashLevelDefinition.GameMode.LimitedEnemies, zombies, new[] { 0f });
		throwLesson.enemyLimit = 6;
		throwLesson.playerTipMessage = "Drag the spell and throw it!";
		throwLesson.playerTipGameObject = throwTip;
		throwLesson.playerTipGameObjectInstantiatePosition = new Vector3(2, 2, 0);
		SmashPhaseDefinition phase = Add<SmashPhaseDefinition>(Obj("Graveyard", null));
		phase.phaseName = "Graveyard";
		// Array order matches level numbers 1 to 6.
		phase.levels = new[] { endless, limitedEnemies, limitedTime, limitedFriends, swordLesson, throwLesson };
		gameManager.phases = new[] { phase };

		gameManager.levelInfoWindow = LevelInfo("Level Info", LevelInfoWindowController.InfoShowMode.LevelClicked);
		gameManager.levelCompletedWindow = LevelInfo("Level Completed", LevelInfoWindowController.InfoShowMode.LevelCompleted);

		ScoresWindowController scores = Window<ScoresWindowController>("Scores");
		gameManager.scoresWindow = scores;
		GameObject scoresObject = scores.gameObject;
		scores.headerText = Text("Header", scoresObject, 0, 4.5f);
		// Both info texts share one position.
		scores.loginFacebookInfoText = Text("Login Info", scoresObject, 0, -2.5f, "Log in to see your friends' scores!");
		scores.inviteFriendsInfoText = Text("Invite Info", scoresObject, 0, -2.5f, "Invite friends to get more free levels!");
		scores.inviteFriendsButton = Button("Invite Friends", scoresObject, 3, -4, "InviteFriendsClicked");
		scores.loginFacebookButton = Button("Log In", scoresObject, 0, -4, "FacebookLoginClicked");
		// The list buttons send to the scores window itself rather than to the GameManager.
		scores.nextHighScoreListButton = Button("Next List", scoresObject, 7, 0, "ToggleHighscoreListForward", scoresObject);
		scores.prevHighScoreListButton = Button("Previous List", scoresObject, -7, 0, "ToggleHighscoreListBackward", scoresObject);
		Button("Close Scores", scoresObject, -6, -4, "CloseClicked");
		GameObject listObject = Obj("List", scoresObject, 0, 3);
		scores.highScoreList = Add<MenuHighScoreList>(listObject);
		scores.highScoreList.scrollableArea = Add<tk2dUIScrollableArea>(Obj("Scroll Area", scoresObject));
		// The entry texts are children of the entry, which lets the host gather each row and skip
		// them as separate texts.
		GameObject entryObject = Prefab("Score Entry");
		MenuHighScoreListEntry entry = Add<MenuHighScoreListEntry>(entryObject);
		entry.rankingText = Text("Rank", entryObject, -4, 0);
		entry.nameText = Text("Name", entryObject, -2, 0);
		entry.scoreText = Text("Points", entryObject, 3, 0);
		scores.highScoreList.entryPrefab = entry;

		SettingsWindowController settingsWindow = Window<SettingsWindowController>("Settings Window");
		gameManager.settingsWindow = settingsWindow;
		settingsWindow.facebookLogoutButton = Button("Log Out", settingsWindow.gameObject, 0, 0, "FacebookLogoutClicked");
		settingsWindow.buyFullVersionButton = Button("Buy Full Version", settingsWindow.gameObject, 0, -1.5f, "BuyFullVersionClicked");
		// Active only in the lite version.
		settingsWindow.buyFullVersionButton.SetActive(gameManager.isLiteVersion);
		settingsWindow.toggleMusicText = Text("Music", settingsWindow.gameObject, 0, 1.5f, "Music On");
		Button("Close Settings", settingsWindow.gameObject, -6, -4, "CloseClicked");

		GameInfoWindowController gameInfo = Window<GameInfoWindowController>("Game Info");
		gameManager.gameInfoWindow = gameInfo;
		gameInfo.headerText = Text("Header", gameInfo.gameObject, 0, 4.5f);
		Button("Close Info", gameInfo.gameObject, -6, -4, "CloseClicked");

		FriendJoinedInfoWindowController friendJoined = Window<FriendJoinedInfoWindowController>("Friend Joined");
		gameManager.friendJoinedWindow = friendJoined;
		friendJoined.infoText = Text("Info", friendJoined.gameObject, 0, 0);
		Button("Close Friend Info", friendJoined.gameObject, -6, -4, "CloseClicked");

		GameObject status = Obj("Facebook Status", null, 0, 0, -6);
		SomeStatusSymbolController statusSymbol = Add<SomeStatusSymbolController>(status);
		gameManager.someStatusSymbol = statusSymbol;
		GameObject message = Obj("Status Message", status, 0, 12);
		// The status message starts inactive at y 12.
		message.SetActive(false);
		statusSymbol.failedInfoMessageController = Add<WindowController>(message);
		statusSymbol.failedInfoMessageController.inactivatedTargetPosition = new Vector3(0, 12, 0);
		statusSymbol.failedInfoMessageController.moveAnimationTime = 0.3f;
		statusSymbol.failedInfoMessage = Text("Message", message, 0, 0);
	}

	private WindowController HudWindow(GameObject hud, string name, float y, out tk2dTextMesh text)
	{
		GameObject go = Obj(name, hud, 0, 12);
		// HUD windows are children, not roots, so they are hidden here explicitly; the final
		// activation pass does not reach them.
		go.SetActive(false);
		WindowController window = Add<WindowController>(go);
		window.inactivatedTargetPosition = new Vector3(0, 12, 0);
		window.activatedTargetPosition = new Vector3(0, y, 0);
		window.moveAnimationTime = 0.3f;
		text = Text("Text", go, 0, 0);
		return window;
	}

	private LevelInfoWindowController LevelInfo(string name, LevelInfoWindowController.InfoShowMode mode)
	{
		LevelInfoWindowController info = Window<LevelInfoWindowController>(name);
		GameObject go = info.gameObject;
		info.showMode = mode;
		info.headerText = Text("Header", go, 0, 4.5f);
		info.myScoreText = Text("My Score", go, 0, 2);
		info.bronzeScoreText = Text("Bronze Score", go, 0, 1);
		info.liteLevelsCompletedText = Text("Lite Info", go, 0, 0, "All free levels played! Buy the full version or invite friends for more.");
		bool completed = mode == LevelInfoWindowController.InfoShowMode.LevelCompleted;
		// Button names differ by mode, so Click, which takes the first name match, reaches the
		// intended window's button.
		info.playButton = Button(completed ? "Play Again" : "Play Level", go, 0, -2, "PlayLevelClicked");
		info.playButtonText = Text("Label", info.playButton, 0, 0);
		info.nextLevelButton = Button(completed ? "Next Level" : "Skip Level", go, 4, -2, "NextLevelClicked");
		info.buyFullVersionButton = Button(completed ? "Buy" : "Buy Level", go, 0, -3.5f, "BuyFullVersionClicked");
		Button(completed ? "Scores" : "Level Scores", go, -4, -2, "ScoresClicked");
		Button(completed ? "Back to Menu" : "Back", go, -6, -4, "MenuClicked");
		// Medals sit in a row at y 3: bronze -2, silver 0, gold 2, personal best 4.
		info.goldMedal = Medal("Gold Medal", go, 2);
		info.silverMedal = Medal("Silver Medal", go, 0);
		info.bronzeMedal = Medal("Bronze Medal", go, -2);
		info.personalBestBadge = Medal("Personal Best", go, 4);
		return info;
	}

	private GameObject Medal(string name, GameObject window, float x)
	{
		GameObject medal = Obj(name, window, x, 3);
		Add<AudioSource>(medal);
		// Medals start hidden; the host lists only active ones.
		medal.SetActive(false);
		return medal;
	}
}
