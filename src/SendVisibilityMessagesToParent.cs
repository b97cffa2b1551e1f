/*
 * Forwards a child renderer's visibility callbacks to its parent, which need not handle them.
 */
using UnityEngine;

public class SendVisibilityMessagesToParent : MonoBehaviour
{

    void OnBecameVisible()
    {
        transform.parent.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
    }

    void OnBecameInvisible()
    {
        transform.parent.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
    }
}
