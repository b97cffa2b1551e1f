/*
 * A window controller that enables the menu button whenever the window is enabled.
 */
using UnityEngine;

public class LevelsWindowController : WindowController 
{
	void OnEnable()
	{
		GameManager.Instance.EnableMenuButton();
	}
}
