/*
 * Slides a window between a hidden and a shown local position with iTween. Activation shows the
 * window before it slides in; deactivation slides it out and then hides it. currentOperation
 * records which slide is running. OnMoveWindowComplete, called by iTween when the tween ends,
 * clears that state and deactivates the window if it was closing. Repeated requests in the same
 * direction are ignored, and a close during an open slides back from wherever the window currently
 * is.
 */
using UnityEngine;
using System.Collections;

public class WindowController : MonoBehaviour
{

    public Vector3 inactivatedTargetPosition;
    public Vector3 activatedTargetPosition;

    public float moveAnimationTime = 0.5f;

    /// <summary>
    /// none means no slide is in progress; the other two values say which way the current slide
    /// goes.
    /// </summary>
    public enum WindowOperation : int  {
        none = 0,
        activating = 1,
        deactivating = 2
    }

    public WindowOperation currentOperation = WindowOperation.none;

    public IEnumerator MoveWindow (Vector3 fromPoint, Vector3 toPoint, bool windowRemainsActive, 
                                   float animationTime, bool localCoordinates = true)
    {
        // Stops any slide still running on this object, so the old tween neither keeps moving nor
        // fires its completion callback.
        iTween.Stop (this.gameObject);
        this.currentOperation = windowRemainsActive ? WindowOperation.activating : 
            WindowOperation.deactivating;
        // Each yield true skips one frame before the window is placed and the new tween starts.
        yield return true;
        yield return true; // wait a moment to allow for last minute iTWeens to finish
        if (localCoordinates) {
            this.gameObject.transform.localPosition = fromPoint;
        } else {
            this.gameObject.transform.position = fromPoint;
        }
        Hashtable moveParams = new Hashtable ();
        moveParams.Add ("name", "MoveWindow_" + this.name);
        moveParams.Add ("position", toPoint);
        moveParams.Add ("time", animationTime);
        moveParams.Add ("islocal", localCoordinates);
        // iTween calls OnMoveWindowComplete by name on this object when the tween finishes.
        moveParams.Add ("oncomplete", "OnMoveWindowComplete");
        // The slide still plays when Time.timeScale is 0, for example while the game is paused.
        moveParams.Add ("ignoretimescale", true);
        iTween.MoveTo (this.gameObject, moveParams);
    }

    private void OnMoveWindowComplete ()
    {
        if (currentOperation == WindowOperation.deactivating) {
            this.gameObject.SetActive (false);
        }
        this.currentOperation = WindowOperation.none;
    }

    public void ActivateWindow ()
    {
        // A repeat open while opening is ignored, but an open during a close restarts from the
        // hidden position.
        if (gameObject.activeInHierarchy &&  currentOperation == WindowOperation.activating) {
            return;
            // do nothing - if pressing button multiple times quickly,
            // let the animation finish for activating - not deactivate
            // just because the last button press was close to deactivate button.
        }
        // The window snaps to the hidden position so the open slide always starts there.
        transform.localPosition = this.inactivatedTargetPosition;
        gameObject.SetActive (true);
        this.currentOperation = WindowOperation.activating;
        StartCoroutine (MoveWindow (this.inactivatedTargetPosition, this.activatedTargetPosition,
                                   true, this.moveAnimationTime));
    }

    public void DeactivateWindow ()
    {
        // Closing is ignored when the window is already inactive or already closing.
        if (!gameObject.activeInHierarchy ||
            currentOperation == WindowOperation.deactivating) {
            return;
        }
        this.currentOperation = WindowOperation.deactivating;
        // The slide starts from the current localPosition, so a close during an open reverses
        // smoothly.
        StartCoroutine (
                       MoveWindow (
                       transform.localPosition, this.inactivatedTargetPosition, false, 
                       this.moveAnimationTime));
    }
}
