/*
 * Plays a scripted hand animation that grabs a spell container and throws it. Start hides both
 * hand sprites, finds the container collection whose prefab is `thrownSpellPrefab`, and starts
 * `AnimateSpellThrow`. The coroutine waits until that collection holds a container. The open hand
 * then slides up from below the smasher to the collection, and the pressing hand replaces it and
 * drags the collection's representative container to the left. Part way through the drag it
 * releases the container, and at the end the hand slides down and both sprites are hidden.
 */
using UnityEngine;
using System.Collections;

public class ThrowSpellAnimation : MonoBehaviour
{

    public GameObject handNotPressing;
    public GameObject handPressing;

    public SmashContainer thrownSpellPrefab;

    public AudioClip clickAudio;
    public AudioClip slurpAudio;

    /// <summary>
    /// Set in Start to the first collection in GameManager's list whose containerPrefab equals
    /// thrownSpellPrefab; the break makes the first match win.
    /// </summary>
    private SmashContainerCollection targetCollection;

    void Start()
    {
        // Both hands stay hidden until the coroutine has a container to show them at.
        this.handNotPressing.SetActive (false);
        this.handPressing.SetActive (false);

        // find spell collection for container
        GameManager gm = GameManager.Instance;
        foreach (SmashContainerCollection collection in gm.smashContainerCollections) {
            
            if (collection.containerPrefab == thrownSpellPrefab) {
                targetCollection = collection;
                break;
            }
        }

        // Started only after targetCollection is chosen, because the coroutine reads it on its
        // first step.
        StartCoroutine (AnimateSpellThrow ());
    }

    IEnumerator AnimateSpellThrow()
    {        
        // Polls every 0.1 s until the collection holds at least one container.
        while (targetCollection.Count == 0) {
            yield return new WaitForSeconds (0.1f);
        }
        

        // hand move animation
        Vector3 handStartPosition = GameManager.Instance.smasher.transform.position;
        // The hand starts 5 units below the smasher and 1 unit lower on z, the same z offset later
        // used for the grab position.
        handStartPosition.y = handStartPosition.y - 5;
        handStartPosition.z--;
        this.handNotPressing.transform.position = handStartPosition;
        this.handNotPressing.SetActive (true);

        Vector3 grabContainerPosition = targetCollection.transform.position;
        grabContainerPosition.z--;

        Hashtable moveParams = new Hashtable ();
        // Every hand move reuses the tween name "MoveHand_" plus this object's name.
        moveParams.Add ("name", "MoveHand_" + this.name);
        moveParams.Add ("position", grabContainerPosition);
        moveParams.Add ("time", 1.0f);
        moveParams.Add ("islocal", false);
        iTween.MoveTo (handNotPressing, moveParams);

        // 1.05 s is just longer than the 1.0 s tween, so the hand has arrived before it presses.
        yield return new WaitForSeconds (1.05f);

        // Checked again because the collection may have emptied while the hand was moving.
        while (targetCollection.Count == 0) {
            yield return new WaitForSeconds (0.1f);
        }

        // The pressing sprite takes the exact spot where the open hand stopped, so the swap
        // doesn't jump.
        this.handPressing.transform.position = handNotPressing.transform.position;

        this.handNotPressing.SetActive (false);
        this.handPressing.SetActive (true);

        this.audio.PlayOneShot (clickAudio);

        yield return new WaitForSeconds (0.3f);

        // throw animation start
        SmashContainer thrownContainer = targetCollection.representative;

        FlingController flingController = thrownContainer.GetComponentInChildren<FlingController> ();

        // disable movement
        thrownContainer.GetComponentInChildren<SimpleObjectMover> ().enabled = false;
        // The container's fling controller is parented under the pressing hand so it follows the
        // drag tween.
        flingController.transform.parent = handPressing.transform;

        Vector3 stopDragPosition = grabContainerPosition;
        // Example: a grab point at (3, 2, -1) gives a drag end of (-2, 1.5, -1).
        stopDragPosition += new Vector3 (-5.0f, -0.5f, 0.0f);

        moveParams = new Hashtable ();
        moveParams.Add ("name", "MoveHand_" + this.name);
        moveParams.Add ("position", stopDragPosition);
        moveParams.Add ("time", 1.5f);
        moveParams.Add ("islocal", false);
        iTween.MoveTo (handPressing, moveParams);

        // The release comes 0.5 s into the 1.5 s drag, so the hand keeps moving after letting go.
        yield return new WaitForSeconds (0.5f);

        // Release spell
        this.audio.PlayOneShot (slurpAudio);

        // Release and OnThrown run while the controller is still parented to the hand; it is
        // unparented only afterwards.
        flingController.Release ();
        thrownContainer.OnThrown (thrownContainer.GetComponentInChildren<LineCollisionDetector2D> ().gameObject);
        flingController.transform.parent = null;
        this.handNotPressing.transform.position = handPressing.transform.position;
        // The open hand becomes a child of the pressing hand so it rides the remaining tweens.
        this.handNotPressing.transform.parent = handPressing.transform;
        this.handNotPressing.SetActive (true);

        // hide press hand
        this.handPressing.renderer.enabled = false;

        yield return new WaitForSeconds (1.0f);

        // retract hand


        Vector3 handEndPosition = handPressing.transform.position;
        // Only y is replaced, with a fixed world value; x and z stay where the drag left the hand.
        handEndPosition.y = -2.0f;

        moveParams = new Hashtable ();
        moveParams.Add ("name", "MoveHand_" + this.name);
        moveParams.Add ("position", handEndPosition);
        moveParams.Add ("time", 1.5f);
        moveParams.Add ("islocal", false);
        iTween.MoveTo (handPressing, moveParams);

        // Waits the full 1.5 s retract tween before hiding both sprites.
        yield return new WaitForSeconds (1.5f);
        this.handNotPressing.SetActive (false);
        this.handPressing.SetActive (false);
        
    }

}
