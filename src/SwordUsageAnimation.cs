/*
 * Plays a scripted tutorial in which a hand sprite shows how to use the learning sword. The hand
 * moves to the matching container collection, clicks it, drags it and then performs a swipe made
 * of synthetic touches fed to GameInputController, before sliding away. Start finds the collection
 * and launches the coroutine, which waits until the collection holds a container. Two hand
 * objects, open and pressing, are swapped to show the click state, and the position is copied
 * across at every swap so the hand does not jump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwordUsageAnimation : MonoBehaviour {
	
	public GameObject handNotPressing;
	
	public GameObject handPressing;
	
	public SmashContainer learningSwordPrefab;
	
	public AudioClip clickAudio;
	
	public AudioClip slurpAudio;
	
	/// <summary>
	/// The first collection in the GameManager whose prefab is learningSwordPrefab.
	/// </summary>
	private SmashContainerCollection targetCollection;
	
	// Use this for initialization
	void Start() {
		handNotPressing.SetActive(false);
		handPressing.SetActive(false);
		GameManager gm = Singleton<GameManager>.Instance;
		
		foreach (SmashContainerCollection collection in gm.smashContainerCollections) {
			if (collection.containerPrefab == learningSwordPrefab) {
				targetCollection = collection;
				break;
			}
		}
		
		StartCoroutine(AnimateSwordUsage());
	}
	
	IEnumerator AnimateSwordUsage() {
		
		// Polls every 0.1 s until a container is available to demonstrate on.
		while (targetCollection.Count == 0) {
			yield return new WaitForSeconds(0.1f);
		}
		
		Vector3 handStartPosition = Singleton<GameManager>.Instance.smasher.transform.position;
		// The hand starts 5 units below the smasher and 1 unit lower on z.
		handStartPosition.y -= 5;
		handStartPosition.z -= 1;
		handNotPressing.transform.position = handStartPosition;
		handNotPressing.SetActive(true);
		
		Vector3 grabContainerPosition = targetCollection.transform.position;
		grabContainerPosition.z -= 1;
		
		Hashtable moveParams = new Hashtable();
		// Every move reuses the same tween name, built from this object's name.
		moveParams.Add("name", "MoveHand_" + name);
		moveParams.Add("position", grabContainerPosition);
		moveParams.Add("time", 1.0f);
		moveParams.Add("islocal", false);
		iTween.MoveTo(handNotPressing, moveParams);
		
		// Waits slightly longer than the 1.0 s tween so the hand has arrived before the click.
		yield return new WaitForSeconds(1.05f);
		
		// Checked again because the container may have been used up during the move.
		while (targetCollection.Count == 0) {
			yield return new WaitForSeconds(0.1f);
		}
		
		handPressing.transform.position = handNotPressing.transform.position;

		handNotPressing.SetActive(false);
		handPressing.SetActive(true);
		
		audio.PlayOneShot(clickAudio);
		
		yield return new WaitForSeconds(0.3f);
		
		SmashContainer thrownContainer = targetCollection.representative;
			
		// Clicks the collection's representative container, just as a player tap would.
		thrownContainer.OnClicked();
		
		audio.PlayOneShot(slurpAudio);
		
		handNotPressing.transform.position = handPressing.transform.position;
		
		handPressing.SetActive(false);
		handNotPressing.SetActive(true);
		
		yield return new WaitForSeconds(0.3f);
		
		Vector3 stopDragPosition = grabContainerPosition;
		
		// The drag ends 5 units left of and 5 units above the container.
		stopDragPosition += new Vector3(-5, 5, 0);
		
		moveParams = new Hashtable();
		moveParams.Add("name", "MoveHand_" + name);
		moveParams.Add("position", stopDragPosition);
		moveParams.Add("time", 1.0f);
		moveParams.Add("islocal", false);
		iTween.MoveTo(handNotPressing, moveParams);
		
		yield return new WaitForSeconds(1.05f);
		
		handPressing.transform.position = handNotPressing.transform.position;
		handPressing.SetActive(true);
		handNotPressing.SetActive(false);
		
		audio.PlayOneShot(clickAudio);
		
		yield return new WaitForSeconds(0.3f);

		Vector3 handEndPosition = handPressing.transform.position;
		handEndPosition.y -= 2;
		// The swipe heads 11 units left and 2 down over 2.5 s.
		handEndPosition.x -= 11;
		
		moveParams = new Hashtable();
		moveParams.Add("name", "MoveHand_" + name);
		moveParams.Add("position", handEndPosition);
		moveParams.Add("time", 2.5f);
		moveParams.Add("islocal", false);
		iTween.MoveTo(handPressing, moveParams);
		
		float sliceStartTime = Time.time;
		
		GestureInfo gesture = new GestureInfo();
		
		MyTouch firstTouch = new MyTouch();
		// A negative id keeps the synthetic finger apart from real touches, whose ids are
		// non-negative.
		firstTouch.fingerId = -2;
		firstTouch.phase = TouchPhase.Began;
		firstTouch.position = Camera.main.WorldToScreenPoint(handPressing.transform.position);
		
		gesture.AddTouch(firstTouch);
		
		// The Began touch must be pressed first so that the later MoveHandler calls extend the
		// same gesture.
		Singleton<GameInputController>.Instance.PressHandler(-2, gesture);
		
		// Sends one Moved touch per frame for 1.5 s while the 2.5 s tween is still running. Each
		// deltaPosition is the screen distance from the previous touch.
		while (Time.time - sliceStartTime <= 1.5f) {
			MyTouch lastTouch = gesture.LastTouch;
			
			MyTouch touch = new MyTouch();
			touch.phase = TouchPhase.Moved;
			touch.position = Camera.main.WorldToScreenPoint(handPressing.transform.position);
			touch.deltaPosition = touch.position - lastTouch.position;
			touch.fingerId = -2;
			gesture.AddTouch(touch);
			
			Singleton<GameInputController>.Instance.MoveHandler(-2, gesture);
			
			// Yielding a non-null value waits one frame before the next sample.
			yield return true;
		}
		
		yield return new WaitForSeconds(0.3f);
		
		handNotPressing.transform.position = handPressing.transform.position;
		
		handNotPressing.SetActive(true);
		handPressing.SetActive(false);
		
		audio.PlayOneShot(slurpAudio);
		
		yield return new WaitForSeconds(0.3f);
		
		handEndPosition = handNotPressing.transform.position;
		// Sets an absolute height of -2 rather than an offset, so the final slide goes to a fixed
		// line.
		handEndPosition.y = -2;
		
		moveParams = new Hashtable();
		moveParams.Add("name", "MoveHand_" + name);
		moveParams.Add("position", handEndPosition);
		moveParams.Add("time", 1.5f);
		moveParams.Add("islocal", false);
		iTween.MoveTo(handNotPressing, moveParams);
		
		yield return new WaitForSeconds(1.5f);
		
		handNotPressing.SetActive(false);
		handPressing.SetActive(false);
	}
}
