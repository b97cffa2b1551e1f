/*
 * Persists the game's configuration and local high-score lists in Unity PlayerPrefs under flat,
 * index-numbered keys, and reads them back into the GameManager singleton. Saving a full game
 * first clears every key, writes the version marker "1" and the configuration, then writes one key
 * group per non-empty list and per entry. Loading only proceeds when the stored "PrefsVersion" is
 * "1"; it restores the configuration, then walks list and entry indices upward until a key is
 * missing. Writers and readers must agree on the key patterns and on the "{0:s}" timestamp format,
 * which the readers parse as "yyyy-MM-ddTHH:mm:ss".
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;

public class SaveLoad: MonoBehaviour{
	static string hashSource;
	
	void Start ()
	{
	}
	
	public static void SaveConfig(){
		SaveConfigV1();
	}
	
	public static void SaveGame(){
		hashSource = string.Empty;
		
		SaveGameV1();
	}
	
	/// <summary>
	/// Returns false without touching GameManager when no version marker or an unknown one is
	/// stored, e.g. on a first start where GetString yields an empty string.
	/// </summary>
	public static bool LoadGame(){
		hashSource = string.Empty;
		string version = PlayerPrefs.GetString("PrefsVersion");
		if(version.CompareTo("1") == 0){
			bool result = LoadGameV1();
			if(result && version.CompareTo("1") != 0){
				SaveGame();
			}
			return result;
		}else{
			return false;
		}
	}
	
	//////////////////////////////////////////////////////////////////////
	#region private methods
	
	private static void SaveConfigV1(){
		PlayerPrefs.SetString("PrefsVersion", "1");

		SetConfigToPrefsV1();
		
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Sets the configuration, to all PlayerPrefs variables which determine the game configuration.
	/// </summary>
	private static void SetConfigToPrefsV1(){
		PlayerPrefs.SetInt("AskRating", GameManager.Instance.askRating?1:0);
		PlayerPrefs.SetInt("GameStartCount", GameManager.Instance.gameStartCount);
		PlayerPrefs.SetString("Version", GameManager.GetVersion());
		PlayerPrefs.SetString("PlayerName", GameManager.Instance.PlayerName);
		PlayerPrefs.SetString("PlayerId", GameManager.Instance.PlayerId);
		PlayerPrefs.SetInt("RewardPoints", GameManager.Instance.localRewardPoints);
		PlayerPrefs.SetInt("NewRewardPoints", GameManager.Instance.newRewardPoints);
		
		// Invites are written as pairs of keys numbered 0..n-1 in dictionary enumeration order,
		// with request ids joined by commas.
		Dictionary<string, List<string>> invites = GameManager.Instance.pendingInvites;
		int counter = 0;
		foreach(string playerId in invites.Keys){
			PlayerPrefs.SetString("PendingInvite." + counter + ".playerId", playerId);
			PlayerPrefs.SetString("PendingInvite." + counter + ".requestIds", string.Join(",", invites[playerId].ToArray()));
			counter++;
		}
		// The loader reads invites while the "playerId" key for the next index exists, so deleting
		// the key just past the last written one stops it there. For example, if two invites were
		// saved before and one now, index 1 is removed and only index 0 is read back.
		PlayerPrefs.DeleteKey("PendingInvite." + counter + ".playerId");
		// The "s" format writes the sortable form such as 2020-01-31T13:05:00, which LoadConfigV1
		// parses with the matching exact pattern.
		PlayerPrefs.SetString("LastLevelCompletionDate", string.Format("{0:s}", GameManager.Instance.lastLevelCompletionDate));
		
		PlayerPrefs.SetInt("CurrentPhaseNumber", GameManager.Instance.GetCurrentPhaseNumber());
		PlayerPrefs.SetInt("CurrentLevelNumber", GameManager.Instance.GetCurrentLevelNumber());
		PlayerPrefs.SetInt("InstallTime", GameManager.Instance.installTime);
	}
	
	private static void SaveGameV1(){
		GameManager gm = GameManager.Instance;
		
		//////////////////////////////////////////////////////////////////////
		// save highscores
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("PrefsVersion", "1");

		SetConfigToPrefsV1();
		
		int listIndex = 0;
		for(int phase = 0; phase < gm.phases.Length; phase++){
			for(int level = 0; level < gm.phases[phase].levels.Length; level++){
				HighScoreList alltimeLocalHs = gm.GetPlayersHighScoreList(phase, level);
				HighScoreList weeklyLocalHs = gm.GetPlayersWeeklyHighScoreList(phase, level);
				if(alltimeLocalHs.Count > 0){
					AddListToPrefs(listIndex, "alltime", alltimeLocalHs);
				}
				if(weeklyLocalHs.Count > 0){
					AddListToPrefs(listIndex, "weekly", weeklyLocalHs);
				}
				// The index only advances when an all-time list was written, so all-time list
				// names sit at consecutive indices from 0, matching the loader, which stops at the
				// first index without one.
				if(alltimeLocalHs.Count > 0) listIndex++;
			}
		}
		
		PlayerPrefs.Save();
	}
	
	private static void AddListToPrefs(int listIndex, string listType, HighScoreList list){
		PlayerPrefs.SetString("HSList." + listIndex + "." + listType + ".name", list.listName);
		int entryCounter = 0;
		// Entries are read from index 0 upward until GetEntry returns null, so each entry's fields
		// share the same numeric suffix.
		while(true){
			HighScoreListEntry entry = list.GetEntry(entryCounter);
			if(entry == null){
				break;
			}
			PlayerPrefs.SetString("ListEntry." + listIndex + "." + listType + ".id" + entryCounter, entry.playerId);
			PlayerPrefs.SetString("ListEntry." + listIndex + "." + listType + ".name" + entryCounter, entry.playerName);
			PlayerPrefs.SetString("ListEntry." + listIndex + "." + listType + ".ptime" + entryCounter, string.Format("{0:s}", entry.performedAt));
			// The cast to int drops any fractional part of the score, since PlayerPrefs stores it
			// as an integer.
			PlayerPrefs.SetInt("ListEntry." + listIndex + "." + listType + ".score" + entryCounter, (int)entry.score);
			entryCounter++;
		}
	}
	
	/// <summary>
	/// Hashes the ASCII bytes of the input and appends each of the 20 SHA-1 bytes as two lowercase
	/// hex digits, giving a 40-character string; a byte of 10 becomes "0a".
	/// </summary>
	public static string sha1(string source)
	{
		ASCIIEncoding enc = new ASCIIEncoding();
		SHA1 sha = new SHA1CryptoServiceProvider();
		byte[] hash = sha.ComputeHash(enc.GetBytes(source));
		StringBuilder stringBuilder = new StringBuilder();
		foreach (byte b in hash)
		{
			stringBuilder.AppendFormat("{0:x2}", b);
		}
		return stringBuilder.ToString();
	}
	
	private static bool LoadConfigV1(){
		GameManager gm = GameManager.Instance;
		
		// Each value is only assigned when its key exists, so missing keys leave GameManager's
		// current values in place.
		if(PlayerPrefs.HasKey("AskRating")){
			gm.askRating = PlayerPrefs.GetInt("AskRating")==1;
		}
		
		if(PlayerPrefs.HasKey("GameStartCount")){
			gm.gameStartCount = PlayerPrefs.GetInt("GameStartCount");
		}

		if(PlayerPrefs.HasKey("PlayerId")){
			gm.PlayerId = PlayerPrefs.GetString("PlayerId");
		}

		if(PlayerPrefs.HasKey("PlayerName")){
			gm.PlayerName = PlayerPrefs.GetString("PlayerName");
		}
		
		if(PlayerPrefs.HasKey("RewardPoints")){
			gm.localRewardPoints = PlayerPrefs.GetInt("RewardPoints");
		}
		
		if(PlayerPrefs.HasKey("NewRewardPoints")){
			gm.newRewardPoints = PlayerPrefs.GetInt("NewRewardPoints");
		}

		// The level is only restored when both numbers are stored, because SetCurrentLevel needs
		// the phase and the level together.
		if(PlayerPrefs.HasKey("CurrentPhaseNumber") && PlayerPrefs.HasKey("CurrentLevelNumber")){
			int levelPhase = PlayerPrefs.GetInt("CurrentPhaseNumber");
			int levelNumber = PlayerPrefs.GetInt("CurrentLevelNumber");
			gm.SetCurrentLevel(levelPhase, levelNumber);
		}
		
		// check for pending invites
		int counter = 0;
		while(PlayerPrefs.HasKey("PendingInvite." + counter + ".playerId")){
			string playerId = PlayerPrefs.GetString("PendingInvite." + counter + ".playerId");
			string requestIds = PlayerPrefs.GetString("PendingInvite." + counter + ".requestIds");
			string[] requestIdList = requestIds.Split(new Char [] {','});
			// Dictionary.Add throws if the player id is already present in pendingInvites, so this
			// loop relies on pendingInvites not already holding that player id before loading.
			gm.pendingInvites.Add(playerId, new List<string>(requestIdList));
			counter++;
		}
		
		// can rate me rewards levels
		if(PlayerPrefs.HasKey("LastLevelCompletionDate")){
			string completionDate = PlayerPrefs.GetString("LastLevelCompletionDate");
			bool found = DateTime.TryParseExact(completionDate, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out GameManager.Instance.lastLevelCompletionDate);
			if(!found){
				Debug.LogError("SaveLoad::LoadConfigV1 - could not parse DateTime from " + completionDate);
			}
		}
		
		// A missing install time falls back to 0 instead of keeping the current value.
		gm.installTime = PlayerPrefs.GetInt("InstallTime", 0);
		
		return true;
	}
	
	private static bool LoadGameV1(){
		LoadConfigV1();

		//////////////////////////////////////////////////////////////////////
		// load highscores
		int listIndex = 0;
		while(PlayerPrefs.HasKey("HSList." + listIndex + ".alltime.name")){
			LoadListFromPrefs(listIndex, "alltime");
			// A weekly list is only looked for at indices that also have an all-time list;
			// LoadListFromPrefs returns at once when the weekly name key is absent.
			LoadListFromPrefs(listIndex, "weekly");
			listIndex++;
		}
		
		return true;
	}
	
	private static void LoadListFromPrefs(int listIndex, string listType){
		if(!PlayerPrefs.HasKey("HSList." + listIndex + "." + listType + ".name")){
			return;
		}
		string name = PlayerPrefs.GetString("HSList." + listIndex + "." + listType + ".name");
		// Entries are added to whatever list GameManager returns for the stored name, so the saved
		// name links the stored entries back to their in-game table.
		HighScoreList list = GameManager.Instance.GetHighScoreListInternal(name);
		int entryCounter = 0;
		while(PlayerPrefs.HasKey("ListEntry." + listIndex + "." + listType + ".name" + entryCounter)){
			string entryPlayerName = PlayerPrefs.GetString("ListEntry." + listIndex + "." + listType + ".name" + entryCounter);
			string entryPlayerId = PlayerPrefs.GetString("ListEntry." + listIndex + "." + listType + ".id" + entryCounter);
			int entryScore = PlayerPrefs.GetInt("ListEntry." + listIndex + "." + listType + ".score" + entryCounter);
			string entryTime = PlayerPrefs.GetString("ListEntry." + listIndex + "." + listType + ".ptime" + entryCounter);

			DateTime date;
			// An entry whose timestamp fails to parse is logged and left out, but the counter
			// still advances so later entries are read.
			bool found = DateTime.TryParseExact(entryTime, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
			if(found){
				list.Add(entryPlayerId, entryPlayerName, date, entryScore);
			}else{
				Debug.LogError("SaveLoad::LoadListFromPrefs - could not parse DateTime from " + entryTime);
			}

			entryCounter++;
		}
	}
	
	#endregion //private methods
}
