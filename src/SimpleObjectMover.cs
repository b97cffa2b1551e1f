/*
 * Moves an object by a hover center that either drifts at a constant speed or eases toward
 * hoverTargetPosition, then adds looping curve-driven offsets for position, rotation and scale.
 * Awake picks the scale loop length, Start picks the hover loop lengths and optional random start
 * phases, and OnEnable restarts every loop from enableTime. FixedUpdate writes the transform each
 * step, so code that moves the object directly must call UpdateHoverCenterPosition afterwards or
 * its change is overwritten. On reaching a target the object receives an OnHoverTargetReached
 * message.
 */
using UnityEngine;

public class SimpleObjectMover : MonoBehaviour
{
    /// <summary>
    /// Vector2.zero means no target; any other value makes FixedUpdate steer the hover center
    /// there.
    /// </summary>
    public Vector2 hoverTargetPosition = Vector2.zero;
    public float targetHoverTime = 1.0f;
    private Vector2 hoverCenterPosition;
    private float hoverCenterRotation;

    public Vector2 speed = Vector2.zero;
    public Vector2 hoverVectorMoving = Vector2.zero;
    public Vector2 hoverVectorStationary = Vector2.zero;
    public AnimationCurve hoverXPositionOverTime;
    public AnimationCurve hoverYPositionOverTime;
    public AnimationCurve hoverRotationOverTime;
    public AnimationCurve scaleOverTime;

    public float hoverAnimationXSecondsMax;
    public float hoverAnimationXSecondsMin;
    public float hoverAnimationYSecondsMax;
    public float hoverAnimationYSecondsMin;
    public float hoverAnimationRSecondsMax;
    public float hoverAnimationRSecondsMin;
    public float scaleAnimationSecondsMin;
    public float scaleAnimationSecondsMax;
    public bool syncHoverAnimPhases;
    public bool startHoverAnimFromRandomPhase;

    private Vector3 originalScale;

    private float currentTargetingSpeed;

    private float hoverAnimationPhaseX;
    private float hoverAnimationPhaseY;
    private float hoverAnimationPhaseR;
    private float hoverAnimationLengthX;
    private float hoverAnimationLengthY;
    private float hoverAnimationLengthR;
    private float hoverAnimationRandomStartPhaseX;
    private float hoverAnimationRandomStartPhaseY;
    private float scaleAnimationLength;
    private float scaleAnimationPhase;
    private float enableTime;
    private float targetHoverStartTime;

    private Vector2 currentlyUsedHoverVector;

    /// <summary>
    /// Stops drift and cancels any target, leaving the hover center where it is.
    /// </summary>
    public void Reset()
    {
        speed = Vector2.zero;
        hoverTargetPosition = Vector2.zero;
    }

    public void UpdateHoverCenterPosition()
    {
        hoverCenterPosition = transform.localPosition;
        // Keeps the raw z component of the rotation quaternion, which UpdateRotation offsets by
        // its curve value.
        hoverCenterRotation = transform.localRotation.z;
    }

    void Awake()
    {
        originalScale = transform.localScale;
        enableTime = Time.time;

        if (scaleAnimationSecondsMax > 0)
            scaleAnimationLength = Random.Range(scaleAnimationSecondsMin, scaleAnimationSecondsMax);

        if (scaleAnimationLength > 0)
            UpdateScale();
    }

    void Start()
    {
        UpdateHoverCenterPosition();

        // Hover lengths stay zero when both hover vectors are zero, which turns the position loop
        // off in FixedUpdate.
        if (hoverVectorMoving.magnitude != 0f || hoverVectorStationary.magnitude != 0f)
        {
            hoverAnimationLengthX = Random.Range(hoverAnimationXSecondsMin, hoverAnimationXSecondsMax);
            hoverAnimationLengthY = Random.Range(hoverAnimationYSecondsMin, hoverAnimationYSecondsMax);

            if (startHoverAnimFromRandomPhase)
            {
                hoverAnimationRandomStartPhaseX = Random.Range(0, hoverAnimationLengthX);
                hoverAnimationRandomStartPhaseY = Random.Range(0, hoverAnimationLengthY);
            }

            // Start runs after OnEnable, so on the first enable this replaces the vector OnEnable
            // chose from speed.
            currentlyUsedHoverVector = hoverVectorStationary;
        }

        if (hoverAnimationRSecondsMax > 0)
            hoverAnimationLengthR = Random.Range(hoverAnimationRSecondsMin, hoverAnimationRSecondsMax);
    }

    void OnEnable()
    {
        enableTime = Time.time;
        targetHoverStartTime = 0;

        hoverAnimationPhaseX = 0;
        hoverAnimationPhaseY = 0;
        hoverAnimationPhaseR = 0;
        scaleAnimationPhase = 0;

        // Drifting objects start with the moving hover amplitude and still ones with the
        // stationary amplitude.
        if (speed != Vector2.zero)
            currentlyUsedHoverVector = hoverVectorMoving;
        else
            currentlyUsedHoverVector = hoverVectorStationary;

        if (scaleAnimationLength > 0)
            UpdateScale();
    }

    void FixedUpdate()
    {
        var hoverTargetReached = false;

        if (hoverTargetPosition != Vector2.zero)
        {
            if (targetHoverStartTime == 0)
                targetHoverStartTime = Time.time;

            var b = hoverTargetPosition;
            var c = b - hoverCenterPosition;
            float distance;

            var smoothDistance = c.magnitude;
            // Time left before targetHoverTime has passed since the target was set. SmoothDamp
            // uses it as its smoothing time, so the shrinking value tightens the approach.
            var time = targetHoverTime - (Time.time - targetHoverStartTime);
            // Damps from 0 toward the remaining distance, so the result is this step's distance
            // along c. currentTargetingSpeed carries the velocity between steps.
            distance = Mathf.SmoothDamp(0, smoothDistance, ref currentTargetingSpeed, time);

            var change = distance * c.normalized;

            // Speed is recorded so the hover-vector switch below treats the object as moving; the
            // check avoids dividing by zero.
            if (Time.deltaTime > 0)
                speed = change / Time.deltaTime;

            hoverCenterPosition += change;

            // Arrival means a distance under about 0.22 (0.05 squared). Target, speed and timer
            // are cleared, so the next step drifts at zero speed.
            if ((hoverTargetPosition - hoverCenterPosition).sqrMagnitude < 0.05f)
            {
                hoverTargetPosition = Vector2.zero;
                speed = Vector2.zero;
                hoverTargetReached = true;
                targetHoverStartTime = 0;
            }
        }
        else
        {
            hoverCenterPosition += speed * Time.deltaTime;
        }

        var newPositionX = hoverCenterPosition.x;
        var newPositionY = hoverCenterPosition.y;

        if (hoverAnimationLengthX != 0f || hoverAnimationLengthY != 0f)
        {
            // Phase is the fraction from 0 to 1 through each loop. For example, 7.5 seconds since
            // enable with a 3-second loop and no random start gives nfmod 1.5, so the phase is
            // 0.5.
            hoverAnimationPhaseX = nfmod((Time.time + hoverAnimationRandomStartPhaseX) - enableTime, hoverAnimationLengthX) / hoverAnimationLengthX;

            if (syncHoverAnimPhases)
                hoverAnimationPhaseY = hoverAnimationPhaseX;
            else
                hoverAnimationPhaseY = nfmod((Time.time + hoverAnimationRandomStartPhaseY) - enableTime, hoverAnimationLengthY) / hoverAnimationLengthY;

            newPositionX += currentlyUsedHoverVector.x * hoverXPositionOverTime.Evaluate(hoverAnimationPhaseX);
            newPositionY += currentlyUsedHoverVector.y * hoverYPositionOverTime.Evaluate(hoverAnimationPhaseY);

            if (hoverVectorMoving != hoverVectorStationary)
            {
                // The amplitude is swapped only when the positions under both vectors agree within
                // 0.05 on each axis, so the object does not jump.
                if (speed.sqrMagnitude > 0 && currentlyUsedHoverVector != hoverVectorMoving)
                {
                    //switch between stationary and moving vectors
                    var checkPositionX = hoverCenterPosition.x + hoverVectorMoving.x * hoverXPositionOverTime.Evaluate(hoverAnimationPhaseX);
                    var checkPositionY = hoverCenterPosition.y + hoverVectorMoving.y * hoverYPositionOverTime.Evaluate(hoverAnimationPhaseY);

                    if (Mathf.Abs(newPositionX - checkPositionX) < .05f && Mathf.Abs(newPositionY - checkPositionY) < .05f)
                        currentlyUsedHoverVector = hoverVectorMoving;
                }
                else if (speed.x == 0 && speed.y == 0 && currentlyUsedHoverVector == hoverVectorMoving)
                {
                    //switch between stationary and moving vectors
                    var checkPositionX = hoverCenterPosition.x + hoverVectorStationary.x * hoverXPositionOverTime.Evaluate(hoverAnimationPhaseX);
                    var checkPositionY = hoverCenterPosition.y + hoverVectorStationary.y * hoverYPositionOverTime.Evaluate(hoverAnimationPhaseY);

                    if (Mathf.Abs(newPositionX - checkPositionX) < .05f && Mathf.Abs(newPositionY - checkPositionY) < .05f)
                        currentlyUsedHoverVector = hoverVectorStationary;
                }
            }
        }

        transform.localPosition = new Vector3(newPositionX, newPositionY, transform.localPosition.z);

        if (hoverAnimationLengthR > 0)
            UpdateRotation();

        if (scaleAnimationLength > 0)
            UpdateScale();

        // Sent after the transform is written, so receivers see the final position.
        if (hoverTargetReached)
        {
            targetHoverStartTime = 0;
            gameObject.SendMessage("OnHoverTargetReached", SendMessageOptions.DontRequireReceiver);
        }
    }

    void UpdateRotation()
    {
        hoverAnimationPhaseR = nfmod((Time.time - enableTime), hoverAnimationLengthR) / hoverAnimationLengthR;

        Quaternion rotation = transform.localRotation;
        rotation.z = hoverCenterRotation + hoverRotationOverTime.Evaluate(hoverAnimationPhaseR);
        transform.localRotation = rotation;
    }

    void UpdateScale()
    {
        scaleAnimationPhase = nfmod((Time.time - enableTime), scaleAnimationLength) / scaleAnimationLength;

        var f = scaleOverTime.Evaluate(scaleAnimationPhase);
        transform.localScale = new Vector3(f * originalScale.x, f * originalScale.y, f * originalScale.z);
    }

    /// <summary>
    /// Floored modulo: for a positive b the result lies in [0, b), even for a negative a. For
    /// example, a = -1 and b = 3 give 2.
    /// </summary>
    private float nfmod(float a, float b)
    {
        return a - b * Mathf.Floor(a / b);
    }
}
