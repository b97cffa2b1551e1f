/*
 * Keeps one visible representative container plus a hidden stack of extras, with a text counter
 * showing the total. Push makes the first container the representative and deactivates later ones
 * onto the stack. Pop replaces the representative with the next stacked one, moves it to this
 * object's x and y, and reactivates it. The counter is hidden whenever nothing is stacked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmashContainerCollection : MonoBehaviour 
{
	/// <summary>
	/// Holds only the hidden extras; the representative is never in this stack.
	/// </summary>
	private Stack<SmashContainer> containers = new Stack<SmashContainer>();

	public tk2dTextMesh counter;
	public SmashContainer containerPrefab;

	public SmashContainer representative;

	/// <summary>
	/// Excludes the representative, so this is one less than the counter text.
	/// </summary>
	public int Count
	{
		get { return containers.Count; }
	}

	void OnEnable()
	{
		counter.gameObject.SetActive(false);
	}

	public void Push(SmashContainer container)
	{
		if (representative != null)
		{
			container.gameObject.SetActive(false);
			containers.Push(container);
			// The extra one counts the representative, so one stacked extra shows 2.
			counter.text = (containers.Count + 1) + string.Empty;
			counter.Commit();

			if (containers.Count == 1)
			{
				counter.gameObject.SetActive(true);
			}
		}
		else
		{
			representative = container;
		}
	}
	
	public SmashContainer Pop()
	{
		// Handle edge cases
		if (containers.Count == 0)
		{
			representative = null;
			return null;
		}
		
		// Representative became empty, swap it from the pool.
		representative = containers.Pop();
		while (representative == null && containers.Count != 0)
		{
			// Some representative must've been destroyed, let's keep popping!
			representative = containers.Pop();
		}
		
		if (containers.Count == 0)
		{
			counter.gameObject.SetActive(false);
		}
		else
		{
			counter.text = (containers.Count + 1) + string.Empty;
			counter.Commit();
		}
		
		if (representative == null)
		{
			return null;
		}
		
		// Ok, we actually have some representative now.
		representative.transform.position = new Vector3(transform.position.x,
		                                                transform.position.y,
		                                                representative.transform.position.z);
		representative.gameObject.SetActive(true);

		return representative;
	}

	public void Clear()
	{
		containers.Clear();

		// Hide counter
		counter.gameObject.SetActive(false);
	}
}
