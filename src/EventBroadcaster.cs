/*
 * Forwards trigger entries as an OnTriggerEnterEventBroadcast message, but only while
 * onTriggerEnter is set. The message goes to every component under this object, or under its root
 * when viaRootGameobject is set.
 */
using UnityEngine;

public class EventBroadcaster : MonoBehaviour {
	public bool viaRootGameobject;
	public bool onTriggerEnter;
	
	// Use this for initialization
	private void Start() {
	}
	
	// Update is called once per frame
	private void Update() {
	
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if (!onTriggerEnter)
			return;
		
		DoBroadcastMessage("OnTriggerEnterEventBroadcast", other);
	}
	
	private void DoBroadcastMessage(string methodName, object parameter)
	{
		if (viaRootGameobject)
		{
			// DontRequireReceiver stops Unity from logging an error when no component handles the
			// method.
			transform.root.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
	}
}
