/*
 * Builds a one-time message each time the window is enabled. It names every friend in the game
 * manager's joined list and describes the reward. It then clears that list so the same friends are
 * not announced again.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendJoinedInfoWindowController : WindowController
{
	public tk2dTextMesh infoText;
	
	private void OnEnable()
	{
		List<string> friendIds = Singleton<GameManager>.Instance.joinedInvitedFriends;
		
		int i = 0;
		string newFriendText = string.Empty;
		foreach (string friendId in friendIds)
		{
			// Three friends A, B, C give "A, B and C"; two give "A and B".
			if (i != 0 && friendIds.Count > 1)
			{
				if (friendIds.Count > i + 1)
					newFriendText += ",";
				else
					newFriendText += " and";
			}
			
			FacebookFriendInfo friendInfo = Singleton<GameManager>.Instance.GetFriend(friendId);
			if (friendInfo != null)
			{
				newFriendText += (i != 0 ? " " : string.Empty) + friendInfo.name;
			}
			else
				newFriendText += (i != 0 ? " " : string.Empty) + (i+1);
			
			++i;
		}
		
		newFriendText += " started playing after getting your invite!";
		
		if (Singleton<GameManager>.Instance.isLiteVersion)
		{
			int awardedNewPoints = friendIds.Count * Singleton<GameManager>.Instance.rewardPointsPerJoinedPlayer;
			// localRewardPoints is taken to include the new award already. For example, 2 friends
			// at 1 point each, 5 points, 3 free levels and 10 levels give an old total of 6 and a
			// new total of min(8, 10) = 8, so 2 new levels.
			int oldPoints = Singleton<GameManager>.Instance.localRewardPoints - awardedNewPoints;
			int oldAccessibleLevels = Singleton<GameManager>.Instance.freeLevels + oldPoints;
			int newAccessibleLevels = Mathf.Min(Singleton<GameManager>.Instance.freeLevels + Singleton<GameManager>.Instance.localRewardPoints, Singleton<GameManager>.Instance.GetLevelCount());
			
			// When the level cap keeps the new total from exceeding the old one, the lite message
			// adds nothing about rewards.
			if (newAccessibleLevels > oldAccessibleLevels)
			{
				newFriendText += " You got access to " + (newAccessibleLevels - oldAccessibleLevels) + " new levels and " + friendIds.Count + " new swords.";
			}
		}
		else
		{
			newFriendText += " You got " + friendIds.Count + " new swords.";
		}
		
		newFriendText += "\n\nThanks for spreading the word!!";
		
		infoText.text = newFriendText;
		infoText.Commit();
		
		Singleton<GameManager>.Instance.joinedInvitedFriends.Clear();
	}
}
