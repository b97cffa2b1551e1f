/*
 * At Start, sets the header once to the game title, then "Lite " for the lite version, then the
 * game manager's version string, and commits the mesh.
 */
using UnityEngine;

public class GameInfoWindowController : WindowController
{
	public tk2dTextMesh headerText;

	private void Start()
	{
		GameManager gm = Singleton<GameManager>.Instance;
		
		string additional = string.Empty;
		if (gm.isLiteVersion)
			additional = "Lite ";
		
		headerText.text = "Magical Zombie Smasher " + additional + gm.gameVersion;
		headerText.Commit();
	}
}
