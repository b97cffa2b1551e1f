/*
 * Shows a message window driven by GameManager's SOME status, which Update polls every frame. A
 * change to connectFailed or purchaseCompletedThanks sets the text and opens the window. After a
 * delay counted from GameManager's last status update, HideMessage closes the window and
 * deactivates this object, which stops further Updates.
 */
using UnityEngine;

public class SomeStatusSymbolController : MonoBehaviour {

	
	public WindowController failedInfoMessageController;
	
	
	public tk2dTextMesh failedInfoMessage;
	
	GameManager.SOMEStatus previousStatus;
	// Use this for initialization
	void Start () {
		DisableSymbols();
		previousStatus = GameManager.SOMEStatus.none;
	}
	
	void DisableSymbols() {
	}
	
	/// <summary>
	/// overrideMessage replaces the default text, and extraInfo goes on a new line below it; with
	/// no arguments the default text is shown alone.
	/// </summary>
	public void SetFailedExtraInfo(string extraInfo = "", string overrideMessage = "") {
		
		string message = "Facebook Connection Failed."; 
		
		if (overrideMessage != string.Empty) {
			message = overrideMessage;
		}
		
		if (!string.IsNullOrEmpty(extraInfo)) {
			message = message + "\n" + extraInfo;
		}
		
		failedInfoMessage.text = message;
		failedInfoMessage.Commit();
	}
	
	public void HideMessage() {
		failedInfoMessageController.DeactivateWindow();
		DisableGameObject();
	}
	
	// Update is called once per frame
	void Update () {
		
		GameManager.SOMEStatus currentStatus = Singleton<GameManager>.Instance.GetCurrentSOMEStatus();
		float statusChangeTime = Singleton<GameManager>.Instance.GetLastSOMEStatusUpdateTime();
		
		if (currentStatus != previousStatus) {
			switch (currentStatus) {
			case GameManager.SOMEStatus.connectFailed:
				SetFailedExtraInfo();
				
				failedInfoMessageController.ActivateWindow();
				break;
			case GameManager.SOMEStatus.purchaseCompletedThanks:
				SetFailedExtraInfo(string.Empty, "Thank you!");
				
				failedInfoMessageController.ActivateWindow();
				break;
			}
		}
		
		
		// Real time keeps the delays running even when timeScale is zero: 4 seconds for connected
		// or connectFailed, otherwise 12, or 8 when the player is not logged in to Facebook.
		if (currentStatus == GameManager.SOMEStatus.connected || currentStatus == GameManager.SOMEStatus.connectFailed) {
			if (Time.realtimeSinceStartup - statusChangeTime > 4) {
				HideMessage();
			}
		} else {
			if (Time.realtimeSinceStartup - statusChangeTime > 12) {
				HideMessage();
			} else if (Time.realtimeSinceStartup - statusChangeTime > 8
				&& Time.realtimeSinceStartup - statusChangeTime > 5 && !Singleton<GameManager>.Instance.IsPlayerLoggedInFB()) {
				HideMessage();
			}
		}
		
		
		// Remembered so that the window opens once per status change rather than every frame.
		previousStatus = currentStatus;
	}
	
	
	void DisableGameObject() {
		gameObject.SetActive(false);	
	}
}
