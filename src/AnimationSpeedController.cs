/*
 * Drives one named animation clip's playback speed from how fast the object actually moves. Start
 * sets the clip's layer, blend mode, mixing transforms and a random speed factor, plays it, and
 * records the object's scale and position. Each Update then divides the measured speed by the
 * expected speed, so the clip plays faster or slower in proportion to movement.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.Animation))]
public class AnimationSpeedController : MonoBehaviour {
	public string controlledAnimationName;
	public float animationMoveSpeed;
	public float animationMinRandomSpeedFactor = 1.0f;
	public float animationMaxRandomSpeedFactor = 1.0f;
	private float animationSpeedFactor = 1.0f;	
	private float objectScale = 1.0f;
	
	public int setAnimationLayer;
	public AnimationBlendMode setAnimationBlendMode;
	public Transform[] animationMixingTransforms;
	
	private Vector3 lastPosition;
	private float lastAnimationSpeed;
	
	private void Start()
	{
		AnimationState animationState = this.animation[controlledAnimationName];
		if (animationState == null)
		{
			Debug.LogError("AnimationSpeedController::Start - could not find animation " + controlledAnimationName + " in " + name);
			enabled = false;
			return;
		}

		// Picked once per instance between the min and max; with both left at 1.0 the factor stays
		// 1.
		animationSpeedFactor = UnityEngine.Random.Range(animationMinRandomSpeedFactor, animationMaxRandomSpeedFactor);
		
		animationState.layer = setAnimationLayer;
		animationState.blendMode = setAnimationBlendMode;
		
		foreach(Transform mixingTransform in animationMixingTransforms) 
			animationState.AddMixingTransform(mixingTransform);
		
		animationState.speed = animationSpeedFactor;
		animationState.weight = 1;
		
		// start animation
		this.animation.Play(animationState.name);
		
		// A zero animationMoveSpeed disables the component, since it is part of the divisor in
		// Update.
		if (animationMoveSpeed != 0)
			enabled = true;
		else
			enabled = false;
		
		objectScale = transform.lossyScale.x;
		lastPosition = transform.position;
	}
	
	private void Update() 
	{
		if (Time.deltaTime == 0)
			return;
		
		AnimationState animationState = animation[controlledAnimationName];
		
		float moveDistance = (transform.position - lastPosition).magnitude;
	    float moveSpeed = moveDistance / Time.deltaTime;
		
		// Example: moving 0.5 units in 0.1 s gives 5 units/s; with animationMoveSpeed 2, factor 1
		// and scale 1, the clip plays at 2.5.
		float animationSpeed = moveSpeed / (animationMoveSpeed*animationSpeedFactor*objectScale);
		if (animationSpeed != lastAnimationSpeed) 
		{
			animationState.speed = animationSpeed;
			lastAnimationSpeed = animationSpeed;
		}
		
		lastPosition = transform.position;
	}
}
