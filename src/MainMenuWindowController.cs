/*
 * Keeps the main menu in step with the GameManager's login state. Update compares the player id
 * and SOMEStatus with the values cached last frame and calls SetButtons only when one of them
 * changes. The version label is refreshed from isLiteVersion each time the window is enabled.
 */
using UnityEngine;

public class MainMenuWindowController : WindowController 
{
	public GameObject facebookButton;
	public GameObject settingsButton;
	public tk2dTextMesh playButtonText;
	public tk2dTextMesh versionText;
	public SimpleObjectMover playButtonMover;
	
	public GameManager.SOMEStatus lastSOMEStatus;
	public string lastPlayerId = string.Empty;
	
	void OnEnable()
	{
		UpdateVersionText();
	}
	
	public void UpdateVersionText()
	{
		if(GameManager.Instance.isLiteVersion)
		{
			versionText.text = "Lite Version";
		}
		else
		{
			versionText.text = "Full Version";
		}
		
		versionText.Commit();
	}
	
	private void SetButtons()
	{
		bool useFacebook = true;
		
		// When the player is logged in or a SOMEStatus step is in progress, the facebookButton is
		// hidden, the play button reads "Play" and its mover runs; otherwise the button shows, the
		// label reads "Play Alone" and the mover stops.
		if(!useFacebook || GameManager.Instance.IsPlayerLoggedInFB() || GameManager.Instance.GetCurrentSOMEStatus() == GameManager.SOMEStatus.initializing 
		|| GameManager.Instance.GetCurrentSOMEStatus() == GameManager.SOMEStatus.loggingIn
		|| GameManager.Instance.GetCurrentSOMEStatus() == GameManager.SOMEStatus.sendingInfo
		|| GameManager.Instance.GetCurrentSOMEStatus() == GameManager.SOMEStatus.fetchingInfo)
		{
			facebookButton.SetActive(false);
			playButtonText.text = "Play";
			playButtonText.Commit();
			playButtonMover.enabled = true;
		}
		else
		{
			facebookButton.SetActive(true);
			playButtonText.text = "Play Alone";
			playButtonText.Commit();
			playButtonMover.enabled = false;
		}
	}
	
	void Update()
	{
		if(lastPlayerId.CompareTo(GameManager.Instance.PlayerId) != 0 || 
		   lastSOMEStatus != GameManager.Instance.GetCurrentSOMEStatus())
		{
			SetButtons();
			
			lastPlayerId = GameManager.Instance.PlayerId;
			lastSOMEStatus = GameManager.Instance.GetCurrentSOMEStatus();	
		}
	}
}
