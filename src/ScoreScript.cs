/*
 * Drives the in-game score display: the shown score eases toward the real score each frame, and a
 * goal line counts down enemies, seconds or friends depending on the level mode. Score targets
 * come in through SetTarget. SetTarget records the previous target as achieved when it qualifies,
 * then starts a coroutine that shows the achievement and then the new target. ShowCurrentTarget
 * and ShowAchievement share the showingTargets flag. Each one waits in 0.2 second steps while the
 * flag is set, then sets it for its own popup. Update also re-announces the current target after a
 * quiet period and closes the combo window after comboInfoShowTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScoreScript : Singleton<ScoreScript>
{
    public tk2dTextMesh scoreText;
    public tk2dTextMesh targetAchievedText;
    public tk2dTextMesh newTargetText;
    public GameObject targetAchievedEffect;
    public Transform screenCenter;

    public float targetAchievedTextActiveTime = 3.5f;
    public float newTargetTextActiveTime = 2.5f;
    public float comboInfoShowTime = 1f;
    public WindowController comboTextController;
    public tk2dTextMesh comboText;
    /// <summary>
    /// Time.time when the combo window opened. A value of 0 means no combo window is waiting to be
    /// closed, and Update checks for that before timing it out.
    /// </summary>
    private float comboInfoStartShowTime = 0f;

    public List<ScoreTarget> newAchievements = new List<ScoreTarget>();

    public WindowController levelTipTextController;
    public tk2dTextMesh levelTipText;

    public WindowController levelTargetTextController;
    public tk2dTextMesh levelTargetText;
    /// <summary>
    /// Reset sets this to -1. SetLevelTargetText compares the remaining count against it before
    /// redrawing.
    /// </summary>
    private int currentlyShownLevelTarget = -1;
    /// <summary>
    /// Whole seconds of game time at the last goal refresh. When it changes, Update refreshes the
    /// goal text, about once a second.
    /// </summary>
    private int lastElapsedFullSeconds = 0;

    /// <summary>
    /// Velocity state for Mathf.SmoothDamp. It must persist between frames for the easing to be
    /// smooth.
    /// </summary>
    private float shownScoreIncreaseSpeed;
    private float shownScore;
    private float oldShownScore;
    /// <summary>
    /// The real score. shownScore is only the animated copy of it that is drawn.
    /// </summary>
    private float score;
    private ScoreTarget target;
    /// <summary>
    /// The previous target. SetTarget may add it to newAchievements, and ShowAchievement builds its
    /// text from it.
    /// </summary>
    private ScoreTarget oldTarget;

    private bool showingTargets = false;

    private float lastTargetShowTime = 0f;
    private float lastTargetUpdateTime = 0f;
    /// <summary>
    /// Seconds of quiet after which Update re-shows the current target. The timer counts from both
    /// the last show and the last SetTarget.
    /// </summary>
    private float remindTargetTime = 22f;

    /// <summary>
    /// Returns everything to zero and clears targets and achievements so a new round starts clean.
    /// </summary>
    public void Reset()
    {
        score = 0f;
        oldShownScore = 0f;
        shownScore = 0f;
        shownScoreIncreaseSpeed = 0f;
        target = null;
        oldTarget = null;
        newAchievements.Clear();

        // Called directly because shownScore and oldShownScore are now both 0, so Update would see
        // no change and would not redraw the old value away.
        UpdateScoreText();

        currentlyShownLevelTarget = -1;
        SetLevelTargetText();
        lastElapsedFullSeconds = 0;
    }

    public float Score
    {
        get
        {
            return score;
        }
        // Setting the score also refreshes the goal line, since some goal texts are read back from
        // game state.
        set
        {
            score = value;
            SetLevelTargetText();
        }
    }

	void Start ()
	{
        score = 0f;
	}

    void Update()
    {
        // Eases the drawn value toward score with a 0.3 second smooth time, so a jump from 0 to
        // 1000 rolls up over a short moment instead of snapping.
        shownScore = Mathf.SmoothDamp(shownScore, score, ref shownScoreIncreaseSpeed, 0.3f);

        // Redraws only when the eased value moved. Once it has settled on score, no text commits
        // happen.
        if (oldShownScore != shownScore)
        {
            UpdateScoreText();
            oldShownScore = shownScore;
        }

        // Elapsed time is truncated to whole seconds. For example, 4.9 counts as 4, so the refresh
        // happens when it reaches 5.0.
        if (lastElapsedFullSeconds != (int)GameManager.Instance.ElapsedGameTime())
        {
            SetLevelTargetText();

            lastElapsedFullSeconds = (int)GameManager.Instance.ElapsedGameTime();
        }

        // Reminder: there is a target, no popup is showing, more than remindTargetTime has passed
        // since both the last show and the last change, and the game is on.
        if (target != null && !showingTargets && Time.time - lastTargetShowTime > remindTargetTime && (Time.time - lastTargetUpdateTime) > remindTargetTime && GameManager.Instance.IsGameOn())
        {
            StartCoroutine(ShowCurrentTarget());
        }

        // The combo window closes once comboInfoShowTime has passed since ShowComboKillInfo. The
        // timestamp is then zeroed so this runs once.
        if (comboInfoStartShowTime > 0f && (Time.time - comboInfoStartShowTime) > comboInfoShowTime)
        {
            comboTextController.DeactivateWindow();
            comboInfoStartShowTime = 0f;
        }
    }

    private void UpdateScoreText()
    {
        // The cast truncates, so a shown value of 1234.7 is drawn as FormatInt(1234) plus " pts".
        scoreText.text = GameManager.FormatInt((int)shownScore) + " pts";
        scoreText.Commit();
    }

    /// <summary>
    /// Turning on refreshes the goal and plays the startup texts. Turning off closes all windows
    /// and popups.
    /// </summary>
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
        scoreText.gameObject.SetActive(active);

        if (active)
        {
            SetLevelTargetText();
            StartCoroutine(StartupTextSequence());
        }
        else
        {
            comboTextController.DeactivateWindow();
            levelTargetTextController.DeactivateWindow();
            levelTipTextController.DeactivateWindow();
            targetAchievedText.gameObject.SetActive(false);
            newTargetText.gameObject.SetActive(false);
            // Deactivating the GameObject stops its running coroutines. Without this reset, a
            // popup cut off mid-show would leave the flag set and block every later popup.
            showingTargets = false;
        }
    }

    /// <summary>
    /// Shows the level tip for 6 seconds if there is one. It then waits for the close animation
    /// plus 2 seconds, then opens the goal window. In Endless mode it closes the goal window after
    /// 4 seconds, since that text never counts down.
    /// </summary>
    IEnumerator StartupTextSequence()
    {
        SmashLevelDefinition currentLevel = GameManager.Instance.GetCurrentLevel();

        if (!string.IsNullOrEmpty(currentLevel.playerTipMessage))
        {
            levelTipText.text = currentLevel.playerTipMessage;
            levelTipTextController.ActivateWindow();
            yield return new WaitForSeconds(6f);
            levelTipTextController.DeactivateWindow();
            yield return new WaitForSeconds(levelTipTextController.moveAnimationTime + 2f);
        }

        levelTargetTextController.ActivateWindow();
        if (GameManager.Instance.GetCurrentLevel().gameMode == SmashLevelDefinition.GameMode.Endless)
        {
            yield return new WaitForSeconds(4f);
            levelTargetTextController.DeactivateWindow();
        }
    }

    /// <summary>
    /// Computes what is left for the current mode. For example, enemyLimit 30 with 12 kills gives
    /// "18 enemies left". When the count reaches 0, it asks the controller to close the goal window
    /// after 1 second.
    /// </summary>
    public void SetLevelTargetText()
    {
        SmashLevelDefinition currentLevel = GameManager.Instance.GetCurrentLevel();

        int currentKills = GameManager.Instance.smasher.GetCurrentGameKills();
        int currentPassedSeconds = (int)GameManager.Instance.ElapsedGameTime();

        if (currentLevel.gameMode == SmashLevelDefinition.GameMode.Endless)
        {
            // Endless mode has no countdown, so a fixed line is written.
            levelTargetText.text = "Hold them as long as you can!";
            levelTargetText.Commit();
        }
        else if (currentLevel.gameMode == SmashLevelDefinition.GameMode.LimitedEnemies)
        {
            int enemiesLeft = currentLevel.enemyLimit - currentKills;
            if (enemiesLeft != currentlyShownLevelTarget)
            {
                levelTargetText.text = enemiesLeft + " enemies left";
                levelTargetText.Commit();

                if (enemiesLeft == 0)
                    levelTargetTextController.Invoke("DeactivateWindow", 1f);
            }
        }
        else if (currentLevel.gameMode == SmashLevelDefinition.GameMode.LimitedTime)
        {
            int timeLeft = currentLevel.timeLimit - currentPassedSeconds;
            if (timeLeft != currentlyShownLevelTarget)
            {
                levelTargetText.text = timeLeft + " seconds left";
                levelTargetText.Commit();

                if (timeLeft == 0)
                    levelTargetTextController.Invoke("DeactivateWindow", 1f);
            }
        }
        else if (currentLevel.gameMode == SmashLevelDefinition.GameMode.LimitedFriends)
        {
            int friendsLeft = currentLevel.friendLimit - GameManager.Instance.GetSavedFriends();
            if (friendsLeft != currentlyShownLevelTarget)
            {
                levelTargetText.text = friendsLeft + " friends to save";
                levelTargetText.Commit();

                if (friendsLeft == 0)
                    levelTargetTextController.Invoke("DeactivateWindow", 1f);
            }
        }
    }

    /// <summary>
    /// The score is truncated to int. The old target is recorded as achieved in two cases: no best
    /// score exists and the old target was BeatFriend or BeatGlobalEntry, or its score is at least
    /// the level best. For example, an old target of 500 with a best of 450 is added.
    /// </summary>
    public void SetTarget(float score, ScoreTarget.TargetType type, string name)
    {
        oldTarget = target;
        target = new ScoreTarget((int)score, type, name);

        lastTargetUpdateTime = Time.time;

        // Unity cannot start a coroutine on an inactive object, so the visuals are skipped when
        // hidden or when the game is not on.
        if (this.gameObject.activeInHierarchy && GameManager.Instance.IsGameOn())
            StartCoroutine(UpdateTargetVisuals());

        if (oldTarget != null)
        {
            if ((GameManager.Instance.GetPlayersBestScoreCurrentLevel() == null && (oldTarget.targetType == ScoreTarget.TargetType.BeatFriend || oldTarget.targetType == ScoreTarget.TargetType.BeatGlobalEntry))
                    || oldTarget.targetScore >= GameManager.Instance.GetPlayersBestScoreCurrentLevel())
            {
                newAchievements.Add(oldTarget);
            }
        }
    }

    /// <summary>
    /// Shows the achievement first and waits for it to finish. Then it pauses 1 second and shows
    /// the new target, so the two popups run in sequence.
    /// </summary>
    IEnumerator UpdateTargetVisuals()
    {
        if (oldTarget != null && this.gameObject.activeInHierarchy && GameManager.Instance.IsGameOn())
            yield return StartCoroutine(ShowAchievement());
        if (target != null && this.gameObject.activeInHierarchy && GameManager.Instance.IsGameOn())
        {
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(ShowCurrentTarget());
        }
    }

    /// <summary>
    /// Waits until no other popup is showing. It gives up if the game ended, the object is hidden
    /// or there is no target. Random.Range(0, 3) with ints returns 0, 1 or 2, which picks one of
    /// three phrasings.
    /// </summary>
    IEnumerator ShowCurrentTarget()
    {
        while (showingTargets && GameManager.Instance.IsGameOn())
        {
            yield return new WaitForSeconds(.2f);
        }

        if (!GameManager.Instance.IsGameOn() || !this.gameObject.activeInHierarchy || target == null)
            yield break;

        showingTargets = true;

        // A target score of 0 is what SetUnlimitedTarget sets. It gets new-record wording and the
        // achievement effect instead of a threshold.
        if (target.targetScore == 0)
        {
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    newTargetText.text = "Highscore In the Making!!";
                    break;
                case 1:
                    newTargetText.text = "Best Score, Keep On!!";
                    break;
                case 2:
                    newTargetText.text = "Record High Points!!";
                    break;
            }
            targetAchievedEffect.SetActive(true);
        }
        else if (target.targetType == ScoreTarget.TargetType.GetMedal)
        {
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    newTargetText.text = target.targetName + " Star goes for " + GameManager.FormatInt(target.targetScore) + "pts!!";
                    break;
                case 1:
                    newTargetText.text = "Go for " + target.targetName + " Star at " + GameManager.FormatInt(target.targetScore) + "pts!!";
                    break;
                case 2:
                    newTargetText.text = "Get " + target.targetName + " Star with " + GameManager.FormatInt(target.targetScore) + "pts!!";
                    break;
            }
        }
        else if (target.targetType == ScoreTarget.TargetType.BeatFriend)
        {
            // When the font cannot draw the friend's name, wording without the name is used.
            if (newTargetText.HasUnsupportedCharacters(target.targetName))
            {
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        newTargetText.text = "Beat friend at " + GameManager.FormatInt(target.targetScore) + "pts!!";
                        break;
                    case 1:
                        newTargetText.text = "Next friend at " + GameManager.FormatInt(target.targetScore) + "pts!!";
                        break;
                    case 2:
                        newTargetText.text = "Win friend with " + GameManager.FormatInt(target.targetScore) + "pts!!";
                        break;
                }
            }
            else
            {
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        newTargetText.text = "Beat " + target.targetName + " at " + GameManager.FormatInt(target.targetScore) + "pts!!";
                        break;
                    case 1:
                        newTargetText.text = "Next friend " + target.targetName + " with " + GameManager.FormatInt(target.targetScore) + "pts!!";
                        break;
                    case 2:
                        newTargetText.text = "Win " + target.targetName + " with " + GameManager.FormatInt(target.targetScore) + "pts!!";
                        break;
                }
            }
        }
        else if (target.targetType == ScoreTarget.TargetType.BeatGlobalEntry)
        {
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    newTargetText.text = "Beat Global " + target.targetName + " at " + GameManager.FormatInt(target.targetScore) + "pts!!";
                    break;
                case 1:
                    newTargetText.text = "Go For Global " + target.targetName + " at " + GameManager.FormatInt(target.targetScore) + "pts!!";
                    break;
                case 2:
                    newTargetText.text = "World " + target.targetName + " at " + GameManager.FormatInt(target.targetScore) + "pts!!";
                    break;
            }
        }
        else if (target.targetType == ScoreTarget.TargetType.BeatOwnScore)
        {
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    newTargetText.text = "Beat " + target.targetName + ". Highscore at " + GameManager.FormatInt(target.targetScore) + "pts!!";
                    break;
                case 1:
                    newTargetText.text = "Pass " + target.targetName + ". Record with over " + GameManager.FormatInt(target.targetScore) + "pts!!";
                    break;
                case 2:
                    newTargetText.text = "Beat Personal " + target.targetName + ". Rank at " + GameManager.FormatInt(target.targetScore) + "pts!!";
                    break;
            }
        }

        newTargetText.Commit();
        newTargetText.gameObject.SetActive(true);

        yield return new WaitForSeconds(newTargetTextActiveTime);

        newTargetText.gameObject.SetActive(false);
        // The reminder in Update counts its quiet period from the moment this popup hides.
        lastTargetShowTime = Time.time;

        showingTargets = false;
    }

    /// <summary>
    /// Same wait and flag handling as ShowCurrentTarget, but the text is built from oldTarget. It
    /// must only run after SetTarget has set oldTarget.
    /// </summary>
    public IEnumerator ShowAchievement()
    {
        while (showingTargets && GameManager.Instance.IsGameOn())
        {
            yield return new WaitForSeconds(.2f);
        }

        if (!GameManager.Instance.IsGameOn() || !this.gameObject.activeInHierarchy)
            yield break;

        showingTargets = true;

        if (oldTarget.targetType == ScoreTarget.TargetType.GetMedal)
        {
            targetAchievedText.text = "Got " + oldTarget.targetName + " Star!!!";
        }
        else if (oldTarget.targetType == ScoreTarget.TargetType.BeatFriend)
        {
            if (targetAchievedText.HasUnsupportedCharacters(oldTarget.targetName))
            {
                targetAchievedText.text = "Beat friend at " + GameManager.FormatInt(oldTarget.targetScore) + "pts!!!";
            }
            else
            {
                targetAchievedText.text = "Beat " + oldTarget.targetName + " at " + GameManager.FormatInt(oldTarget.targetScore) + "pts!!!";
            }
        }
        else if (oldTarget.targetType == ScoreTarget.TargetType.BeatGlobalEntry)
        {
            targetAchievedText.text = "Beat World " + oldTarget.targetName + " at " + GameManager.FormatInt(oldTarget.targetScore) + "pts!!!";
        }
        else if (oldTarget.targetScore == GameManager.Instance.GetPlayersBestScoreCurrentLevel())
        {
            targetAchievedText.text = "Beat Own Best at " + GameManager.FormatInt(oldTarget.targetScore) + "pts!!!";
        }
        else
        {
            targetAchievedText.text = "Beat Own " + oldTarget.targetName + ". rank at " + GameManager.FormatInt(oldTarget.targetScore) + "pts!!!";
        }

        targetAchievedText.Commit();
        targetAchievedEffect.SetActive(true);
        targetAchievedText.gameObject.SetActive(true);

        yield return new WaitForSeconds(targetAchievedTextActiveTime);

        targetAchievedText.gameObject.SetActive(false);

        showingTargets = false;
    }

    /// <summary>
    /// Returns -1 when no target is set, otherwise the target's point threshold.
    /// </summary>
    public float GetTargetScore()
    {
        if (target == null)
            return -1;

        return target.targetScore;
    }

    /// <summary>
    /// Sets a BeatOwnScore target of 0 points with an empty name. ShowCurrentTarget treats that 0
    /// as "keep setting a record".
    /// </summary>
    public void SetUnlimitedTarget()
    {
        SetTarget(0f, ScoreTarget.TargetType.BeatOwnScore, string.Empty);
    }

    /// <summary>
    /// For example, 4 shows "4 x Combo!". The stored time lets Update close the window after
    /// comboInfoShowTime.
    /// </summary>
    public void ShowComboKillInfo(int comboLength)
    {
        comboText.text = comboLength + " x Combo!";
        comboText.Commit();
        comboTextController.ActivateWindow();
        comboInfoStartShowTime = Time.time;

    }
}
