/*
 * Settings window that shows the Facebook logout button only while the player is logged in to
 * Facebook, checking whenever the window is enabled.
 */
using UnityEngine;

public class SettingsWindowController : WindowController
{
    public GameObject facebookLogoutButton;
    public GameObject buyFullVersionButton;
    public tk2dTextMesh toggleMusicText;

    void OnEnable()
    {
        SetButtons();
    }

    void SetButtons()
    {
        if (GameManager.Instance.IsPlayerLoggedInFB())
            facebookLogoutButton.SetActive(true);
        else
            facebookLogoutButton.SetActive(false);
    }

    /// <summary>
    /// Hides the button if the login ends while the window is open. Only OnEnable shows it again.
    /// </summary>
    void Update()
    {
        if (!GameManager.Instance.IsPlayerLoggedInFB() && facebookLogoutButton.activeInHierarchy)
            facebookLogoutButton.SetActive(false);
    }
}
