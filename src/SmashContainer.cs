/*
 * Holds a Smash prefab and releases it either when thrown at enemies or when clicked. When thrown,
 * OnThrown enables the component, which Start had disabled. The Smash is then released at the
 * first enemy reported by the child line detector, or by Update once the thrown object passes an
 * enemy recorded from trigger broadcasts, or after 2 s. When clicked, it spawns next to the
 * smasher and the container shrinks and is destroyed. Each path reports to
 * GameManager.OnSmashContainerSmashed. Push and Pop keep targetCollection's representative in step
 * with this container.
 */
using UnityEngine;

public class SmashContainer : MonoBehaviour
{
	public enum UsageType
	{
		ThrowEnemy,
		ClickToUse
	}
	
	public GameObject thrownObject;
	public Smash containedSmash;
	public UsageType usage = UsageType.ThrowEnemy;
	public SmashContainerCollection targetCollection;
	public bool isPersistentBetweenLevels = false;
	public float throwTime;
	private SmashEnemy hitEnemy;
	private bool usedAlready;

	public void OnThrown(GameObject thrownObject)
	{
		// Enabling the component lets Update start watching the thrown object.
		enabled = true;

		this.thrownObject = thrownObject;
		throwTime = Time.time;

		// Only the container the collection currently represents pops itself.
		if (targetCollection != null && targetCollection.representative == this)
		{
			targetCollection.Pop();
		}

		GameManager.Instance.smasher.OnSmashContainerThrown(thrownObject);
	}

	public void OnClicked()
	{
		// Clicks count only for ClickToUse containers that are unused and are the collection's
		// representative, while the game is on and not paused.
		if (usage != UsageType.ClickToUse || usedAlready)	return;
		if (targetCollection == null || targetCollection.representative != this) return;
		if (!GameManager.Instance.IsGameOn() || Time.timeScale == 0f) return;

		// A swipe Smash is refused while any swipe handler is registered, such as one from a live
		// swipe Smash.
		if (containedSmash.swipeAttackAllowTime > 0f && Singleton<GameInputController>.Instance.CountSwipeHandlers() > 0)
		{
			return;
		}

		// Super Smash :)
		usedAlready = true;
		Smash secondarySmash = Instantiate(containedSmash) as Smash;
		Vector3 origPos = GameManager.Instance.smasher.transform.position;
		// The clicked Smash appears 2 units to the left of the smasher.
		origPos.x -= 2.0f;
		secondarySmash.transform.position =  origPos;

		// Some animations.
		iTween.ScaleTo(gameObject, Vector3.zero, 0.4f);
		// Destruction waits 1 s so the 0.4 s shrink animation can finish first.
		Invoke("SmashedDestroyGameObject", 1.0f);
	}
	
	void SmashedDestroyGameObject()
	{
		if (targetCollection != null && targetCollection.representative == this)
		{
			targetCollection.Pop();
		}
		GameManager.Instance.OnSmashContainerSmashed(this);
		Destroy(gameObject);
	}
	
	void Start()
	{
		// Update stays idle until OnThrown enables the component.
		enabled = false;

		// We subscribe to LineCollisionDetector2D instead of registering to
		// triggerevents as we have everything as children gameobjects.
		LineCollisionDetector2D childDetector2D = gameObject.GetComponentInChildren<LineCollisionDetector2D>();
		if (childDetector2D == null) {
			return;
		}
		childDetector2D.RegisterCollisionHandler(On2DCollision);
	}

	void On2DCollision(RaycastHit2D[] hitInfos)
	{
		// Handle first valid hit
		foreach (RaycastHit2D hitInfo in hitInfos)
		{
			GameObject go = hitInfo.collider.gameObject;
			SmashEnemy enemy = go.GetComponent<SmashEnemy>();
			if (enemy == null) {
				Debug.LogError("SmashContainer::On2DCollision - hit object '" + go.name + "' does not have SmashEnemy component");
				continue;
			}
			
			Smash secondarySmash = Instantiate(containedSmash) as Smash;
			// Uses the enemy's x and z with the y of the hit point, then targets that enemy. The
			// loop breaks after the first enemy, so only one Smash is made per collision.
			secondarySmash.transform.position = new Vector3(go.transform.position.x, hitInfo.point.y, go.transform.position.z);

			secondarySmash.SetTarget(go);

			GameManager.Instance.OnSmashContainerSmashed(this);
			Destroy(gameObject);
			break;
		}
	}

	void Update() 
	{
		if (thrownObject == null) {
			return;
		}

		// Fires when the thrown object's x drops below the recorded enemy's x, or 2 s after the
		// throw even with no enemy.
		if (       (hitEnemy && thrownObject.transform.position.x < hitEnemy.transform.position.x)
			    || Time.time - throwTime > 2.0f)
		{
			if (containedSmash != null)
			{
				Smash secondarySmash = Instantiate(containedSmash) as Smash;

				secondarySmash.transform.position = thrownObject.transform.position;
				if (hitEnemy) {
					secondarySmash.SetTarget(hitEnemy.gameObject);
				}
			}
			else
			{
				Debug.LogError("SmashContainer::Update - collided but " + this.name + " did not contain a Smash!");
			}

			GameManager.Instance.OnSmashContainerSmashed(this);
			Destroy(gameObject);
		}
	}

	void OnTriggerEnterEventBroadcast(Collider other)
	{
		GameObject otherGameObject = other.gameObject;
		if (otherGameObject.layer != LayerMask.NameToLayer("Enemies"))
		{
			return;
		}
		// This keeps the last object on the Enemies layer that was entered. If it has no
		// SmashEnemy, hitEnemy becomes null and only the 2 s timeout applies.
		hitEnemy = otherGameObject.GetComponent<SmashEnemy>();
		if (hitEnemy == null) {
			Debug.LogError("SmashContainer::OnTriggerEnter - hit " + otherGameObject + " on Enemies layer but it did not contain SmashEnemy component!");
		}
	}
	
	public void OnHoverTargetReached()
	{
		if (targetCollection)
		{
			// The container is parented to the collection at zero offset, and the hover center is
			// refreshed, before it is pushed.
			transform.parent = targetCollection.transform;
			transform.localPosition = Vector3.zero;
			
			if(gameObject.GetComponent<SimpleObjectMover>())
			{
				gameObject.GetComponent<SimpleObjectMover>().UpdateHoverCenterPosition();
			}
			
			targetCollection.Push(this);
		}
	}
}
