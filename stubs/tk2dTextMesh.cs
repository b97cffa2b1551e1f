// Stand-in for the tk2d (2D Toolkit) text mesh: the toolkit is not on this machine. The text is kept, nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";

	// tk2d rebuilds its mesh here; there is no mesh, so the text is simply what shows
	public void Commit() { }

	// the stand-in font holds printable ASCII (32..126) and the newline
	public bool HasUnsupportedCharacters(string s)
	{
		if (s == null) return false;
		foreach (char c in s)
			if ((c < 32 || c > 126) && c != '\n') return true;
		return false;
	}
}
