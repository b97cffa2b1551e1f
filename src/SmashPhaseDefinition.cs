/*
 * Groups the levels of one phase, gives bounds-checked access to them, and finds this phase's
 * index in GameManager's phase list.
 */
using UnityEngine;

public class SmashPhaseDefinition : MonoBehaviour {
	public string phaseName;
	public string phaseFinishHeading;
	public string phaseFinishMessage;
	public SmashLevelDefinition[] levels;
	
	/// <summary>
	/// Out-of-range numbers log and return null, and a null slot in range logs but is still
	/// returned, so callers must handle null in both cases.
	/// </summary>
	public SmashLevelDefinition GetLevel(int levelNumber) {
		if (!HasLevel(levelNumber)) {
			Debug.LogError("SmashPhaseDefinition::GetLevel - tried to get level " + levelNumber + " while we have only " + levels.Length + " levels.");
			return null;
		}
		if (levels[levelNumber] == null) {
			Debug.LogError("SmashPhaseDefinition::GetLevel - level " + levelNumber + " in phase " + phaseName + " is null.");
		}
		return levels[levelNumber];
	}
	
	/// <summary>
	/// With no levels this asks for index -1 and so returns null.
	/// </summary>
	public SmashLevelDefinition GetLastLevel() {
		return GetLevel(levels.Length-1);
	}
	
	public bool HasLevel(int levelNumber) {
		if (levelNumber < 0 || levelNumber >= levels.Length) {
			return false;
		} else {
			return true;
		}
	}
	
	/// <summary>
	/// Returns -1 when this phase is not in GameManager.phases.
	/// </summary>
	public int GetPhaseNumber() {
		GameManager gameManager = Singleton<GameManager>.Instance;
		for (int i=0; i<gameManager.phases.Length; ++i) {
			if (gameManager.phases[i] == this) {
				return i;
			}
		}
		return -1;
	}
}
