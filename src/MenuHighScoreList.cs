/*
 * Rebuilds a scrollable menu list from a HighScoreList. SetEntries destroys the previous entry
 * objects, then instantiates one child per score stacked downward by entryYSpacing, and finally
 * sizes the scroll area to fit.
 */
using UnityEngine;
using System.Collections.Generic;


public class MenuHighScoreList : MonoBehaviour 
{
	public MenuHighScoreListEntry entryPrefab;
	public tk2dUIScrollableArea scrollableArea;
	public float entryYSpacing = 0.5f;
																
	public List<MenuHighScoreListEntry> entries = new List<MenuHighScoreListEntry>();
	
	void Start()
	{
		if (scrollableArea == null)
		{
			Debug.LogError("Scrollable area not set.");
		}
	}

	public void SetEntries(HighScoreList list)
	{
		foreach(MenuHighScoreListEntry entry in entries)
		{
			Destroy(entry.gameObject);
		}
		entries.Clear();
		
		// Two spacings of padding, then one spacing per entry: 10 entries at 0.5 give 6.
		float contentLength = entryYSpacing * 2.0f;
		// Entries are read by index until GetEntry returns null.
		for(int i = 0; list.GetEntry(i) != null; ++i)
		{
			HighScoreListEntry entry = list.GetEntry(i);
			
			MenuHighScoreListEntry newEntry = Instantiate(entryPrefab) as MenuHighScoreListEntry;
			newEntry.SetRanking(i+1);
			newEntry.SetName(entry.playerName);
			newEntry.SetScore((int)entry.score);
			newEntry.transform.parent = transform;
			newEntry.transform.localPosition = new Vector3(0, -i * entryYSpacing, 0);
			
			entries.Add(newEntry);
			
			contentLength += entryYSpacing;
		}
		
		if (scrollableArea != null)
		{
			scrollableArea.ContentLength = contentLength + transform.localPosition.y;
			scrollableArea.Value = 0;
		}
	}
}
