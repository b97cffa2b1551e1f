/*
 * Keeps a score table ordered from highest to lowest score, capped at maxEntries, and answers
 * lookups by player and by position. Every insertion goes through the four-argument Add, which
 * picks the slot, applies the age limit and, in RankingList mode, drops a player's weaker entries.
 * Changing ListType or tightening MaxScoreKeepDays reruns all entries through Add via
 * ReAddEntries. Because the list stays descending, the first match for a player during a scan is
 * that player's best.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HighScoreList : MonoBehaviour
{
	public enum HighScoreListType
	{
		HighScoresList,
		RankingList
	}

	public string listName;
	public bool mapsToTopListOnServer;
	public bool dumpContentToLog;

	private HighScoreListType listType = HighScoreListType.HighScoresList;
	
	private int maxEntries = 10;
	/// <summary>
	/// 0 means scores never expire by age.
	/// </summary>
	private int maxScoreKeepDays = 0;
	
	private List<HighScoreListEntry> entries = new List<HighScoreListEntry>();
	
	/// <summary>
	/// Replays every entry through Add so the current list type and age limit apply; entries that
	/// Add rejects are dropped.
	/// </summary>
	private void ReAddEntries()
	{
		List<HighScoreListEntry> tempList = entries;
		entries = new List<HighScoreListEntry>();
		foreach(HighScoreListEntry entry in tempList)
		{
			Add(entry);
		}
	}

	public HighScoreListType ListType
	{
		get { return listType; }
		// Entries are refiltered only when the type actually changes.
		set { if(listType != value) { listType = value; ReAddEntries(); } }
	}
	
	public int MaxEntries
	{
		get { return maxEntries; }
		set 
		{ 
			// Shrinking cuts the lowest entries off the tail; growing leaves the list as it is.
			if(entries.Count > value)
				entries.RemoveRange(value, entries.Count - value);
			maxEntries = value; 
		}
	}
	
	public int MaxScoreKeepDays
	{
		get { return maxScoreKeepDays; }
		set
		{
			int oldValue = maxScoreKeepDays;
			// Negative values clamp to 0, meaning no age limit. The list is refiltered when the
			// limit was off or got stricter; loosening it cannot bring back entries that were
			// already dropped.
			maxScoreKeepDays = (value > 0 ? value : 0);
			if(oldValue == 0 || oldValue > maxScoreKeepDays)
				ReAddEntries();
		}
	}
	
	public void Clear()
	{
		entries.Clear();
	}
	
	public int Count
	{
		get { return entries.Count; }
	}
	
	/// <summary>
	/// True as soon as any entry has a different playerId; false for an empty list.
	/// </summary>
	public bool HasOtherPlayersThan(string playerId)
	{
		foreach(HighScoreListEntry listEntry in entries)
		{
			if(listEntry.playerId.CompareTo(playerId) != 0)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// The first match is the player's best because the list is sorted descending; null if the
	/// player is absent.
	/// </summary>
	public float? GetHighestScore(string playerId)
	{
		foreach(HighScoreListEntry listEntry in entries)
		{
			if(listEntry.playerId.CompareTo(playerId) == 0)
				return listEntry.score;
		}
		return null;	
	}
	
	/// <summary>
	/// Zero-based position of the player's best entry, e.g. 0 for the top score.
	/// </summary>
	public int? GetHighestRank(string playerId)
	{
		int ranking = 0;
		foreach(HighScoreListEntry listEntry in entries)
		{
			if(listEntry.playerId.CompareTo(playerId) == 0)
				return ranking;
			ranking++;	
		}
		return null;
	}
	
	public void DropOutEveryoneBut(string playerId)
	{
		List<HighScoreListEntry> newEntries = new List<HighScoreListEntry>();
		foreach(HighScoreListEntry listEntry in entries)
		{
			if(listEntry.playerId.CompareTo(playerId) == 0)
				newEntries.Add(listEntry);
		}
		entries = newEntries;
	}

	/// <summary>
	/// Matches by reference, so it finds an instance taken from the list itself, such as one from
	/// GetHighestEntry; a copy from GetEntry yields null.
	/// </summary>
	public int? GetIndex(HighScoreListEntry entry)
	{
		for(int i = 0; i < entries.Count; ++i)
		{
			if(entries[i] == entry)
				return i;
		}
		return null;
	}
	
	public string GetName(int index)
	{
		if(index >= 0 && index < entries.Count)
			return entries[index].playerName;
		return null;
	}

	public string GetPlayerId(int index)
	{
		if(index >= 0 && index < entries.Count)
			return entries[index].playerId;
		return null;
	}
	
	public float? GetScore(int index)
	{
		if(index >= 0 && index < entries.Count)
			return entries[index].score;
		return null;
	}
	
	public DateTime? GetDate(int index)
	{
		if(index >= 0 && index < entries.Count)
			return entries[index].performedAt;
		return null;
	}
	
	public HighScoreListEntry GetEntry(int index)
	{
		if(index < 0 || index >= entries.Count)
			return null;
		// Returns a copy, so edits to it do not alter the list.
		return new HighScoreListEntry(entries[index]);
	}
	
	/// <summary>
	/// Returns the stored instance itself, unlike GetEntry.
	/// </summary>
	public HighScoreListEntry GetHighestEntry(string playerId)
	{
		foreach(HighScoreListEntry listEntry in entries)
		{
			if(listEntry.playerId.CompareTo(playerId) == 0)
				return listEntry;
		}
		return null;	
	}
	
	/// <summary>
	/// Both bounds are exclusive: entries equal to minScore or maxScore are left out.
	/// </summary>
	public List<HighScoreListEntry> GetEntriesBetweenExclusive(float minScore, float maxScore, string excludePlayerId=null)
	{
		List<HighScoreListEntry> filteredEntries = new List<HighScoreListEntry>();
		foreach(HighScoreListEntry listEntry in entries)
		{
			if(listEntry.score > minScore && listEntry.score < maxScore)
			{
				if(excludePlayerId == null || excludePlayerId.CompareTo(listEntry.playerId) != 0)
					filteredEntries.Add(listEntry);
			}
		}
		return filteredEntries;
	}
	
	/// <summary>
	/// Rewrites id and name in place and returns how many entries changed; scores are untouched, so
	/// the ordering still holds.
	/// </summary>
	public int ChangePlayerIdentity(string oldPlayerId, string newPlayerId, string newName)
	{
		if(oldPlayerId == null)
		{
			Debug.LogError("HighScoreList::ChangePlayerIdentity - called with null oldPlayerId");
			return 0;
		}
		else if(newPlayerId == null)
		{
			Debug.LogError("HighScoreList::ChangePlayerIdentity - called with null newPlayerId");
			return 0;
		}
		else if(newName == null)
		{
			Debug.LogError("HighScoreList::ChangePlayerIdentity - called with null newName");
			return 0;
		}
		int numChanged = 0;
		foreach(HighScoreListEntry listEntry in entries)
		{
			if(listEntry.playerId.CompareTo(oldPlayerId) == 0)
			{
				listEntry.playerId = newPlayerId;
				listEntry.playerName = newName;
				numChanged++;
			}
		}
		return numChanged;
	}
	
	/// <summary>
	/// Stamps the score with the current local time.
	/// </summary>
	public int? Add(string playerId, string playerName, float score)
	{
		return Add(playerId, playerName, DateTime.Now, score);
	}
	
	/// <summary>
	/// Copies the entry's fields, so the stored object is a new instance.
	/// </summary>
	public int? Add(HighScoreListEntry entry)
	{
		return Add(entry.playerId, entry.playerName, entry.performedAt, entry.score);
	}
	
	public List<HighScoreListEntry> GetEntries()
	{
		// A new list holding the same entry objects; the entries themselves are shared.
		return new List<HighScoreListEntry>(entries);
	}
	
	public int? Add(string playerId, string playerName, DateTime performDate, float score)
	{
		// Stays null unless a slot is found; e.g. adding 10 to a full list of 50, 30, 20 finds no
		// lower score and no room, so Add returns null.
		int? addedTopIndex = null;
		if(playerId == null)
		{
			Debug.LogError("HighScoreList::Add - tried to add null playerId with score " + score);
			return null;
		}
		if(playerName == null)
		{
			Debug.LogError("HighScoreList::Add - tried to add null playerName with score " + score);
			return null;
		}
		
		// Check if score is old, in wich case don't add it
		if(this.maxScoreKeepDays > 0)
		{
			DateTime today = DateTime.Today;
			// Whole days from performDate to the start of today; with a limit of 7, a score from 8
			// days before today is rejected.
			TimeSpan daysBetween = (today - performDate);
			if(daysBetween.Days > this.maxScoreKeepDays)
				return null;
		}

		// Check if this entry beats anything on the list
		for (int i = 0; i < entries.Count; ++i)
		{
			// The first strictly lower score marks the slot, so a tie lands below the existing
			// equal scores. Example: with scores 50, 30, 20, a new 40 gets index 1.
			HighScoreListEntry listEntry = entries[i];
			if (listEntry.score < score)
			{
				addedTopIndex = i;
				break;
			}
			else if(listEntry.score >= score && listEntry.playerId.CompareTo(playerId) == 0 && (listType == HighScoreListType.RankingList))
			{
				// In RankingList mode, meeting the player's own equal or better entry first means
				// the new score is no improvement.
				return null;
			}
		}
		// If list wasn't filled, insert at end
		if (addedTopIndex == null && entries.Count < maxEntries)
			addedTopIndex = entries.Count;

		// Score didn't beat anything?
		if(addedTopIndex == null)
			return null;
		
		
		// Insert just above the curren position
		entries.Insert(addedTopIndex.Value, new HighScoreListEntry(playerId, playerName, score, performDate));

		// Remove all other entries from the same player if this is a Ranking List
		if(listType == HighScoreListType.RankingList)
		{
			// Later entries from the same player score lower than the new one and are removed.
			for(int i = addedTopIndex.Value + 1; i < entries.Count; ++i)
			{
				if(entries[i].playerId.CompareTo(playerId) == 0)
					entries.RemoveAt(i);
			}
		}
		
		// Inserting into a full list pushes the last entry out: with maxEntries 3, adding 40 to
		// 50, 30, 20 leaves 50, 40, 30.
		if(entries.Count > maxEntries)
			entries.RemoveRange(maxEntries, entries.Count - maxEntries);
		
		return addedTopIndex;
	}
	
	// Derivatives
	public bool IsPlayersBestScore(string playerId, float score)
	{
		// The first entry that is either the player's own or lower than score decides. Example:
		// with 50 (another player), 40 (this player), 30, a score of 45 counts as a best and 35
		// does not.
		foreach(HighScoreListEntry listEntry in entries)
		{
			if(listEntry.playerId.CompareTo(playerId) == 0)
			{
				if(listEntry.score > score)
					return false;
				else if(listEntry.score <= score)
					return true;
			}
			else if(listEntry.score < score)
			{
				return true;
			}
		}
		
		// Player had no other scores on the list, but is there already enough players?
		if(entries.Count < maxEntries)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Position the score would take, ignoring player rules, or null when it beats nothing and the
	/// list is full.
	/// </summary>
	public int? GetWouldBeIndex(float score)
	{
		int index = 0;
		for(index = 0; index < entries.Count; ++index)
		{
			if(entries[index].score < score)
				return index;
		}
		
		// Score wouldn't enter list, or list isn't filled, append it
		if(entries.Count >= maxEntries)
			return null;
		
		return index;
	}
	
	/// <summary>
	/// Returns the lowest entry still scoring above score, the one just ahead of it; null when
	/// nothing scores higher.
	/// </summary>
	public HighScoreListEntry GetNextBetter(float score)
	{
		HighScoreListEntry prevListEntry = null;
		foreach(HighScoreListEntry listEntry in entries)
		{
			if(listEntry.score <= score)
				return prevListEntry;
			prevListEntry = listEntry;
		}
		return prevListEntry;
	}
	
	public bool HasMatchingScore(string playerId, float score)
	{
		foreach(HighScoreListEntry listEntry in entries)
		{
			// Uses exact float equality on the score.
			if(listEntry.playerId.CompareTo(playerId) == 0 && listEntry.score == score)
				return true;
		}
		return false;
	}
}

/// <summary>
/// Plain data record for one list row; the copy constructor gives the detached copies that GetEntry
/// returns.
/// </summary>
public class HighScoreListEntry
{
	public string playerName;
	public string playerId;
	public float score;
	public DateTime performedAt;
	
	public HighScoreListEntry(string playerId, string playerName, float score, DateTime performedAt)
	{
		this.playerId = playerId;
		this.playerName = playerName;
		this.score = score;
		this.performedAt = performedAt;
	}
	
	public HighScoreListEntry(HighScoreListEntry other)
	{
		this.playerId = other.playerId;
		this.playerName = other.playerName;
		this.score = other.score;
		this.performedAt = other.performedAt;
	}
}
