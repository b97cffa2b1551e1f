/*
 * Fills a level info window from GameManager data in one of two modes. On enable, UpdateWindow
 * hides every medal and badge. It then either prepares a score count-up for a just-finished level,
 * or shows the stored best score, putting a buy button in place of play for levels locked by the
 * lite version. In LevelCompleted mode, Update tweens the displayed score toward the result and
 * ActivateMedals reveals medals one at a time as the counter passes each threshold. In
 * LevelClicked mode, earned medals appear at once.
 */
using UnityEngine;

public class LevelInfoWindowController : WindowController 
{
	public enum InfoShowMode
	{
		LevelCompleted,
		LevelClicked
	}
	
	public InfoShowMode showMode;
	
	public tk2dTextMesh headerText;
	public tk2dTextMesh playButtonText;
	
	public tk2dTextMesh myScoreText;
	public tk2dTextMesh liteLevelsCompletedText;
	public tk2dTextMesh bronzeScoreText;
	
	public GameObject playButton;
	public GameObject nextLevelButton;
	
	public GameObject goldMedal;
	public GameObject silverMedal;
	public GameObject bronzeMedal;
	public GameObject personalBestBadge;
	
	public GameObject buyFullVersionButton;

	/// <summary>
	/// shownScore is the animated value, targetShowScore the value it moves toward, and
	/// lastShownScore the last rounded value written to the text.
	/// </summary>
	public float shownScore;
	public float targetShowScore;
	public int lastShownScore;
	
	/// <summary>
	/// Time of the last medal reveal, used to space animated reveals more than one second apart.
	/// </summary>
	private float lastMedalActivateTime = 0f;
	
	public void UpdateWindow()
	{
		myScoreText.gameObject.SetActive(true);
		
		playButton.SetActive(true);
		
		lastMedalActivateTime = 0f;
		goldMedal.SetActive(false);
		silverMedal.SetActive(false);
		bronzeMedal.SetActive(false);
		personalBestBadge.SetActive(false);
		buyFullVersionButton.SetActive(false);
		
		liteLevelsCompletedText.gameObject.SetActive(false);
		bronzeScoreText.gameObject.SetActive(false);
		
		int? playerScore = GameManager.Instance.GetPlayersBestScoreCurrentLevel();
		SmashLevelDefinition level = GameManager.Instance.GetCurrentLevel();
		
		headerText.text = level.levelName;
		headerText.Commit();

		if(showMode == InfoShowMode.LevelCompleted)
		{
			// -1 differs from any rounded score, so the first Update always writes the text.
			lastShownScore = -1;
			shownScore = 0f;
			targetShowScore = GameManager.Instance.GetCurrentLevelResultScore();
			// Starting at 1 keeps the first frame from rounding to 0, which Update displays as
			// Failed; a result of 0 stays at 0 and shows Failed.
			if(targetShowScore > 0.0f)
				shownScore = 1f;
			
			// The bronze hint appears only when the result falls short of bronze.
			if(targetShowScore < GameManager.Instance.GetCurrentLevel().bronzeScore)
			{
				bronzeScoreText.text = "Bronze at " + GameManager.FormatInt(GameManager.Instance.GetCurrentLevel().bronzeScore);
				bronzeScoreText.Commit();
				bronzeScoreText.gameObject.SetActive(true);
			}
			
			// Medal sounds are enabled only in this mode; the LevelClicked branch disables them.
			goldMedal.audio.enabled = true;
			silverMedal.audio.enabled = true;
			bronzeMedal.audio.enabled = true;
			personalBestBadge.audio.enabled = true;
			
			playButtonText.text = "Play Again";
			playButtonText.Commit();
			
			if(GameManager.Instance.IsNextLevelAvailable())
			{
				nextLevelButton.SetActive(true);
			}
			else
			{
				nextLevelButton.SetActive(false);		
			}

		}
		else 
		{
			if(GameManager.Instance.IsCurrentLevelLockedByLiteVersion())
			{
				playButton.SetActive(false);		// Player can't play this level yet!
				buyFullVersionButton.SetActive(true);
				liteLevelsCompletedText.gameObject.SetActive(true);
				myScoreText.gameObject.SetActive(false);
				nextLevelButton.SetActive(false);			
			}
			else
			{
				shownScore = 0f;
				targetShowScore = 0f;

				// Without a stored score both values stay 0, which also makes the bronze hint show
				// whenever bronzeScore is above 0.
				if(playerScore != null)
				{
					shownScore = playerScore.Value;
					targetShowScore = playerScore.Value;
					
					myScoreText.text = "Best Score: " + GameManager.FormatInt((int)shownScore);
					myScoreText.Commit();
				}
				else
				{
					myScoreText.text = "No Scores Yet";
					myScoreText.Commit();
				}

							
				if(targetShowScore < GameManager.Instance.GetCurrentLevel().bronzeScore)
				{
					bronzeScoreText.text = "Bronze at " + GameManager.FormatInt(GameManager.Instance.GetCurrentLevel().bronzeScore);
					bronzeScoreText.Commit();
					bronzeScoreText.gameObject.SetActive(true);
				}
					
				goldMedal.audio.enabled = false;
				silverMedal.audio.enabled = false;
				bronzeMedal.audio.enabled = false;
				personalBestBadge.audio.enabled = false;
				
				// Instant activation shows every earned medal in one call; the personal best badge
				// is skipped in this mode.
				ActivateMedals((int)shownScore, true);
				
				playButtonText.text = "Play!";
				playButtonText.Commit();
				
				nextLevelButton.SetActive(false);	
			}
		}
	}

	void OnEnable()
	{
		// The window is rebuilt each time it is shown, so showMode must be set before enabling it.
		UpdateWindow();
	}
	
	/// <summary>
	/// Medals are checked in the order bronze, silver, gold. When instantActivation is false, each
	/// reveal needs more than one second since the previous one, so at most one medal appears per
	/// call and the rest follow on later frames. Example: a score that crosses silver at once
	/// reveals bronze now and silver over a second later.
	/// </summary>
	private void ActivateMedals(int score, bool instantActivation)
	{
		if(score >= GameManager.Instance.GetCurrentLevel().bronzeScore && !bronzeMedal.activeInHierarchy)
		{
			if(instantActivation || Time.time - lastMedalActivateTime > 1f)
			{
				bronzeMedal.SetActive(true);
				lastMedalActivateTime = Time.time;
			}
		}
		
		if(score >= GameManager.Instance.GetCurrentLevel().silverScore && !silverMedal.activeInHierarchy)
		{
			if(instantActivation || Time.time - lastMedalActivateTime > 1f)
			{
				silverMedal.SetActive(true);
				lastMedalActivateTime = Time.time;
			}
		}
		
		if(score >= GameManager.Instance.GetCurrentLevel().goldScore && !goldMedal.activeInHierarchy)
		{
			if(instantActivation || Time.time - lastMedalActivateTime > 1f)
			{
				goldMedal.SetActive(true);
				lastMedalActivateTime = Time.time;
			}
		}
		
		if(showMode == InfoShowMode.LevelCompleted)
		{
			// High scores
			int? playersHighScore = GameManager.Instance.GetPlayersBestScoreCurrentLevel();
			// The badge appears once the counted score reaches the player's stored best; null
			// means there is no stored best.
			if(playersHighScore != null && score >= playersHighScore && !personalBestBadge.activeInHierarchy)
			{
				if(instantActivation || Time.time - lastMedalActivateTime > 1f)
				{
					personalBestBadge.SetActive(true);
					lastMedalActivateTime = Time.time;
				}
			}
		}
	}
	
	void Update()
	{
		if(showMode == InfoShowMode.LevelCompleted)
		{
			// Eases shownScore toward targetShowScore each frame at speed 2.5.
			shownScore = iTween.FloatUpdate(shownScore, targetShowScore, 2.5f);
			int roundedScore = Mathf.RoundToInt(shownScore);
			// The text is rebuilt only when the rounded value changes, so Commit does not run
			// every frame.
			if(roundedScore != lastShownScore)
			{
				if(roundedScore != 0)
				{
					myScoreText.text = "Score: " + GameManager.FormatInt(roundedScore);
				}
				else
				{
					myScoreText.text = "Failed";
				}
				myScoreText.Commit();
				lastShownScore = roundedScore;
			}
			
			// Runs every frame with the rounded score, so medals appear as the count passes their
			// thresholds.
			ActivateMedals(roundedScore, false);
		}
	}
}
