/*
 * Inspector data for one level: experience required, daily score for nominal experience, and its
 * Smash list.
 */
using UnityEngine;

public class SmasherLevelDefinition : MonoBehaviour {
	public float experiencePointsRequired;
	public float dailyScoreForNominalExperience;
	public Smash[] smashes;
}
