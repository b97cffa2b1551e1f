/*
 * Drives a drag-and-throw gesture for an object held by a spring joint. Touch down records the
 * start time and position, pauses the parent's mover and tells the smasher. A quick, short tap
 * snaps the parent back and resumes the mover; any other release calls Release, which detaches the
 * spring, hides this handle, applies flying drag and notifies the SmashContainer. Reset restores
 * the start pose and original drag values so the same objects can be thrown again.
 */
using UnityEngine;

public class FlingController : MonoBehaviour {
	public tk2dUIItem uiItem;
	public tk2dUIDragItem dragItem;
	public GameObject flingObject;
	public float flingFlyingDrag;
	public float flingFlyingAngularDrag = 0.05f;
	
	private float flingOrigDrag;
	private float flingOrigAngularDrag;
	
	private bool dragging;
	private float dragStartTime;
	private Vector2 dragStartPosition;

	public SpringJoint springJoint;	
	private Quaternion startRotation;
	
	private Vector3 startPosition;
	
	private void Awake()
	{
		if (uiItem == null)
		{
			Debug.LogError("FlingController::Awake - UI Item not set.");
		}
		if (flingObject == null)
		{
			Debug.LogError("FlingController::Awake - Fling object not set.");
		}
		if (springJoint == null)
		{
			Debug.LogError("FlingController::Awake - Fling spring joint not set.");
		}
	
		// Reset, called below, reads these start values and the original drag values captured
		// next.
		startPosition = transform.position;
		startRotation = transform.rotation;
		
		flingOrigDrag = flingObject.rigidbody.drag;
		flingOrigAngularDrag = flingObject.rigidbody.angularDrag;
		
		Reset();
	}
	public void Update()
	{
		if (!gameObject.collider.enabled)
		{ 
			// The collider is turned back on only once this handle's x position passes the
			// smasher's x.
			if (transform.position.x > Singleton<GameManager>.Instance.smasher.gameObject.transform.position.x)
			{
				gameObject.collider.enabled = true;
			}
		}
	}
	
	public void Reset()
	{
		transform.position = startPosition;
		
		transform.rotation = startRotation;
		
		// A kinematic handle without gravity stays put, and the spring joint pulls flingObject
		// toward it.
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		
		uiItem.enabled = true;
		dragItem.enabled = true;
		dragging = false;
		
		flingObject.transform.position = startPosition;
		flingObject.transform.rotation = startRotation; 
		flingObject.rigidbody.velocity = Vector3.zero;
		flingObject.rigidbody.angularVelocity = Vector3.zero;
		flingObject.rigidbody.angularDrag = flingOrigAngularDrag;
		flingObject.rigidbody.drag = flingOrigDrag;

		springJoint.connectedBody = flingObject.rigidbody;
		
		// Reactivating runs OnEnable, which turns the collider off again until Update sees the
		// handle past the smasher.
		gameObject.SetActive(true);
	}
	
	private void Start()
	{
		uiItem.OnRelease += FlingRelease;
		uiItem.OnDown += DragStarted;
	}
	
	private void DragStarted()
	{
		dragging = true;
		// realtimeSinceStartup ignores time scale, so the tap duration is measured in real time.
		dragStartTime = Time.realtimeSinceStartup;
		Vector2 position = uiItem.Touch.position;
		dragStartPosition = position;
		
		SimpleObjectMover mover = transform.parent.gameObject.GetComponent<SimpleObjectMover>();
		if (mover)
			mover.enabled = false;
		
		Singleton<GameManager>.Instance.smasher.OnDragSmashContainerStarted(gameObject);
	}
	
	public void Release()
	{
		// Disconnecting the spring frees flingObject, so it keeps whatever velocity the spring
		// gave it.
		springJoint.connectedBody = null;
		gameObject.SetActive(false);		
		
		flingObject.rigidbody.angularDrag = flingFlyingAngularDrag;
		flingObject.rigidbody.drag = flingFlyingDrag;
		
		LineCollisionDetector2D lineCollisionDetector = flingObject.GetComponent<LineCollisionDetector2D>();
		if (lineCollisionDetector != null)
			lineCollisionDetector.enabled = true;
		
		if (transform.parent != null && transform.parent.gameObject.GetComponentInChildren<SmashContainer>() != null)
		{
			SmashContainer container = transform.parent.gameObject.GetComponentInChildren<SmashContainer>();
			container.OnThrown(flingObject);
		}
	}
	
	private void FlingRelease()
	{
		if (!dragging)
			return;
		
		
		Singleton<GameManager>.Instance.smasher.OnDragSmashContainerEnded(gameObject);
		
		dragging = false;
		Vector2 position = uiItem.Touch.position;
		// With 0.1 s and 8 mm the release counts as a tap; 0.1 s with 12 mm, or 0.2 s with 5 mm,
		// is a throw.
		float length = GameManager.ScreenLengthToMillimeters((position - dragStartPosition).magnitude);
		float time = Time.realtimeSinceStartup - dragStartTime;
		
		if (time < 0.15f && length < 10)
		{
			// Return separated container back to its place.
			Vector3 diff = transform.position - transform.parent.transform.position;
			// Moving the parent by diff also carries this child by diff, so the parent ends up
			// where the handle was and the handle's world position is unchanged.
			transform.parent.transform.position += diff;
			transform.position -= diff;
			
			SimpleObjectMover mover = transform.parent.gameObject.GetComponent<SimpleObjectMover>();
			if (mover)
				mover.enabled = true;
			return;
		
		}

		Release();
	}
	
	private void OnEnable()
	{
		gameObject.collider.enabled = false;
	}
	
	private void EnableCollider()
	{
		
	}
}
