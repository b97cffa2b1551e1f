/*
 * Fills one high-score row: each setter writes into its own tk2dTextMesh and then calls Commit on
 * it; rank 3 shows as "3.", and the score goes through GameManager.FormatInt.
 */
using UnityEngine;

public class MenuHighScoreListEntry : MonoBehaviour
{
	public tk2dTextMesh rankingText;
	public tk2dTextMesh nameText;
	public tk2dTextMesh scoreText;

	public void SetRanking(int ranking)
	{
		rankingText.text = ranking + ".";
		rankingText.Commit();
	}

	public void SetName(string playerName)
	{
		nameText.text = playerName;
		nameText.Commit();
	}

	public void SetScore(int score)
	{
		scoreText.text = GameManager.FormatInt(score);
		scoreText.Commit();
	}
}
