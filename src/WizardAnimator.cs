/*
 * Drives a wizard figure made of torso, head, beard and two hands, with a weapon attached to the
 * right hand. Each Update picks the closest non-friend enemy, the one with the largest x. It then
 * sways the torso with Perlin noise and wind, turns the head and lifts the beard toward that
 * target, and poses both hands. The public Animate methods only store a request (a position, a
 * time or a flag) that later Updates act on. Most motion moves a fixed fraction toward its goal
 * each frame, so the easing speed depends on frame rate.
 */
using UnityEngine;
using System.Collections;

public class WizardAnimator : MonoBehaviour
{

    public Animator animator;
    public GameObject torso;
    public GameObject head;
    public GameObject beard;
    public GameObject rightHand; //ok, that's the left hand, but in animation it's the right one.
    public GameObject leftHand; // ...and vice versa.
    /// <summary>
    /// Each weapon instance is parented here at local position zero.
    /// </summary>
    public Transform rhWeaponAttachPoint;

    public SmashWeapon defaultWeaponPrefab;
    /// <summary>
    /// The live weapon instance; OnEnable and ChangeWeapon destroy and replace it.
    /// </summary>
    private SmashWeapon weapon;

    //
    // Internal state
    //
    private Vector3 torsoOriginalPosition;
    private Vector3 beardOriginalLocalPosition;
    private Vector3 leftHandOriginalPosition;

    //
    // Movement parameters
    //

    // moving torso on the screen
    public float torsoMoveNoiseSpeed = 1f;
    public float torsoMoveNoiseStrengthX = 0.15f;
    public float torsoMoveNoiseStrengthY = 0.05f;
    // turning torso on the screen
    public float torsoAngleNoiseSpeed = 1f;
    public float torsoAngleNoiseStrength = 5.0f;

    // beard
    public float beardMovementMax = -0.15f;
    public float beardRotationMax = 15f;
    public float beardMoveNoiseSpeed = 1f;
    public float beardMoveNoiseStrength = 5f;

    // left hand
    public float leftHandMoveNoiseSpeed = 1f;
    public float leftHandMoveNoiseStrength = 0.3f;
    /// <summary>
    /// How far the left hand reaches from its original local position toward an attack.
    /// </summary>
    public float leftHandMovementMax;
    public ParticleSystem leftHandAttackParticleSystem;

    // right hand angle
    public float rightHandAngleNoiseStrength = 10f;
    public float rightHandAngleNoiseSpeed = 2f;

    public ParticleSystem stickParticleSystem;



    // When the right hand last pointed at a target
    public float lastRightHandPointTargetTime;
    

    // Object being thrown
    public GameObject thrownObject;

    public Vector3 swipeTargetPos;
    public float swipeTime;
    
    private Perlin noise;
    /// <summary>
    /// Shifts every noise sample in time. Multiples of it (1x, 2x, 5x, 6x, 7x) keep the separate
    /// noise channels from moving in step.
    /// </summary>
    private float noiseOffset;
    
    /// <summary>
    /// 0 means not shouting; AnimateEscaping sets it and OnEnable clears it.
    /// </summary>
    private float shoutStartTime;

    /// <summary>
    /// A one-shot request that AnimateLeftHand uses and clears on the next frame.
    /// </summary>
    private bool animateAttack;
    private Vector3 attackPosition;
    /// <summary>
    /// The position of the last accepted kill request; repeats of it are ignored.
    /// </summary>
    private Vector3 lastAttackPosition;

    /// <summary>
    /// 0 means no kill animation is running.
    /// </summary>
    private float animateKillStartTime;
    private Vector3 killPosition;
    /// <summary>
    /// Limits the kill particle burst to once per kill.
    /// </summary>
    private bool killParticleEffectMade;

    // Closest enemy in front of us
    private SmashEnemy closestEnemy;

    void OnEnable ()
    {
        shoutStartTime = 0f;
        animateAttack = false;

        // Each time the component is enabled, the old weapon is destroyed and a fresh default
        // weapon is attached.
        if (this.weapon != null) {
            Destroy (this.weapon.gameObject);
        }
        this.weapon = Instantiate (this.defaultWeaponPrefab) as SmashWeapon;
        weapon.transform.parent = this.rhWeaponAttachPoint;
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.eulerAngles = Vector3.zero;

    }


    // Use this for initialization
    void Awake ()
    {
        // TORSO
        torsoOriginalPosition = torso.transform.localPosition;
        beardOriginalLocalPosition = beard.transform.localPosition;
        leftHandOriginalPosition = leftHand.transform.localPosition;
               
        this.noise = new Perlin ();
        // The integer overload of Random.Range excludes its upper bound, so the offset is 1 to
        // 99999.
        this.noiseOffset = Random.Range (1, 100000);

        this.shoutStartTime = 0f;
        this.animateKillStartTime = 0f;
    }
    
    // Update is called once per frame
    void Update ()
    {
        // Find enemy that is in front of us and the closest one
        this.closestEnemy = null;
        // The closest enemy is the non-friend with the largest x; friends are skipped.
        foreach (SmashEnemy enemy in GameManager.Instance.activeEnemies) {
            if (enemy.isFriend) {
                continue;
            }
            if (this.closestEnemy == null || enemy.transform.position.x > this.closestEnemy.transform.position.x) {
                this.closestEnemy = enemy;
            }
        }

        AnimateTorsoAndHead ();
        AnimateHands ();
    }

    void AnimateTorsoAndHead()
    {
        // Move torso on screen
        Vector3 noisyTorsoPosition = torsoOriginalPosition + new Vector3 (
            torsoMoveNoiseStrengthX * noise.Noise ((Time.time + 5 * noiseOffset) * torsoMoveNoiseSpeed), 
            torsoMoveNoiseStrengthY * noise.Noise ((Time.time + 6 * noiseOffset) * torsoMoveNoiseSpeed), 
            0
            );
        // Wind raises the torso 0.03 units per unit of wind strength.
        noisyTorsoPosition.y += 0.03f * GameManager.Instance.GetCurrentWindStrength();
        
        // Each frame the torso covers 10% of the remaining distance to its noisy target.
        torso.transform.localPosition = 
            Vector3.Lerp (torso.transform.localPosition, noisyTorsoPosition, 0.1f);
        
        // turn a bit and shiver :)
        float angleShiver = torsoAngleNoiseStrength * 
            noise.Noise ((Time.time + 7 * noiseOffset) * torsoAngleNoiseSpeed);
        torso.transform.localEulerAngles = 
            new Vector3 (0f, 0f, 3f * GameManager.Instance.GetCurrentWindStrength() + angleShiver);
        
        // BEARD AND HEAD
        // Move beard and turn head towards the enemy

        

        float beardMovement = 0f;
        Vector3 targetPosition = this.transform.position;
        // With no enemy, the target defaults to a point 15 units to the left.
        targetPosition.x -= 15.0f;
        if (this.closestEnemy != null) targetPosition = closestEnemy.transform.position;
        // The head turns only when the target is to the left of the wizard; otherwise it keeps its
        // current angle.
        if (targetPosition.x < transform.position.x) {
            // rotate only if target is passed - otherwise keep turned back.
            
            Vector3 distanceVector = targetPosition - transform.position;
            // Vector2.Angle is unsigned (0 to 180) and measured from straight left, so it is
            // negated for targets above. The clamps then limit it to the range -20 to 10. Example:
            // a target up and to the left at 45° gives -45, clamped to -20.
            float angleToMove = Vector2.Angle (new Vector2 (-1, 0), distanceVector);
            if (targetPosition.y > transform.position.y) { 
                angleToMove = -angleToMove;
            }
            angleToMove = Mathf.Min (angleToMove, 10f);
            angleToMove = Mathf.Max (angleToMove, -20f);
            
            float lerpedAngle = Mathf.LerpAngle (head.transform.eulerAngles.z, angleToMove, 0.1f);
            head.transform.eulerAngles = new Vector3 (0f, 0f, lerpedAngle);
        } 


        //  and shiver as well
        if (this.shoutStartTime == 0f) {
            
            
            // Only a target within 8 units of x distance moves the beard. Example: at 4 units with
            // zero noise, t = 0.5, giving a movement of -0.075 when beardMovementMax is -0.15.
            // Mathf.Lerp clamps t to the range 0 to 1.
            float distanceX = Mathf.Abs (this.transform.position.x - targetPosition.x);
            if (distanceX < 8f) {
                float beardNoiseFactor = this.beardMoveNoiseStrength * 
                this.noise.Noise ((Time.time + this.noiseOffset) * this.beardMoveNoiseSpeed);
                beardMovement = Mathf.Lerp (0, this.beardMovementMax, (8f - distanceX) / 8f + beardNoiseFactor);
            }
        } else {
            // While shouting, the beard reaches full movement 1/3 s after the shout starts and
            // stays there.
            beardMovement = Mathf.Lerp (0, this.beardMovementMax, 3f * (Time.time - this.shoutStartTime));
        }
        Vector3 beardPosition = beardOriginalLocalPosition;
        // The beard's offset covers 30% of the way to its goal each frame. The tilt is
        // proportional to the fraction of the maximum movement reached.
        beardPosition.y += Mathf.Lerp (beard.transform.localPosition.y - beardOriginalLocalPosition.y, beardMovement, 0.3f);
        beard.transform.localPosition = beardPosition;
        beard.transform.localEulerAngles = new Vector3 (0f, 0f,
                                                       Mathf.Lerp (0, this.beardRotationMax, beardMovement / beardMovementMax));
    }

    void AnimateHands ()
    {
        AnimateLeftHand ();
        AnimateRightHand ();
    }

    void AnimateLeftHand ()
    {
        // Move left hand towards the attack or idle around the original position
        Vector3 lh = leftHand.transform.localPosition;
        if (this.animateAttack) {
            // The direction to the attack point, with z ignored, is scaled to leftHandMovementMax
            // and added to the hand's original local position.
            Vector3 v1 = attackPosition - transform.position;
            v1.z = 0;
            Vector3 targetPosition = v1.normalized * leftHandMovementMax +
                leftHandOriginalPosition;
            leftHand.transform.localPosition = 
                Vector3.Lerp (lh, targetPosition, 0.4f);
            
            Vector3 v2 = attackPosition - leftHand.transform.position;
            // Rotate LH towards target:
            float angleX = Vector2.Angle (new Vector2 (-1, 0), v2);
            if (attackPosition.y > leftHand.transform.position.y) { 
                angleX = -angleX;
            }
            leftHand.transform.eulerAngles = new Vector3 (0f, 0f, angleX);

            // One particle is emitted per attack frame. Because the flag is cleared, the next
            // frame eases the hand back to idle unless AnimateAttack is called again.
            this.leftHandAttackParticleSystem.Emit(1);

            animateAttack = false;
        } else {
            
            Vector3 lhMove = new Vector3 (
                leftHandMoveNoiseStrength * noise.Noise ((Time.time + noiseOffset) * 
                                                         leftHandMoveNoiseSpeed), 
                leftHandMoveNoiseStrength * noise.Noise ((Time.time + 2 * noiseOffset) * 
                                                         leftHandMoveNoiseSpeed), 
                0
                );
            
            leftHand.transform.localPosition = Vector3.Lerp (lh, leftHandOriginalPosition + lhMove, 0.1f);
            // In idle, the hand's rotation eases back toward 0 by 10% per frame.
            leftHand.transform.localEulerAngles = new Vector3 (0f, 0f, Mathf.LerpAngle (leftHand.transform.localEulerAngles.z, 0.0f, 0.1f));

        }
    }

    public void AnimateWeaponChange (SmashWeapon newWeaponPrefab = null)
    {
        // A null prefab falls back to the default weapon.
        if (newWeaponPrefab == null) {
            newWeaponPrefab = this.defaultWeaponPrefab;
        }
        StartCoroutine (ChangeWeapon (newWeaponPrefab));
    }
    
    public void AnimateSwipe (Vector3 swipePosition)
    {
        this.swipeTargetPos = swipePosition;
        this.swipeTime = Time.time;
    }
    
    IEnumerator ChangeWeapon (SmashWeapon newWeaponPrefab)
    {
        
        Vector3 originalRotation = Vector3.zero;
        if (this.weapon != null) {
            iTween.ScaleTo (this.weapon.gameObject, Vector3.zero, 0.3f);
            // Waits 0.4 s, longer than the 0.3 s shrink tween, before destroying the old weapon.
            yield return new WaitForSeconds (0.4f);
            originalRotation = weapon.transform.localEulerAngles;
            Destroy (this.weapon.gameObject);
        }
        this.weapon = Instantiate (newWeaponPrefab) as SmashWeapon;
        weapon.transform.parent = this.rhWeaponAttachPoint;
        weapon.transform.localPosition = Vector3.zero;
        // The new weapon starts at -90° local z and zero scale, then grows to full size over 0.3
        // s.
        weapon.transform.localEulerAngles = new Vector3 (0f, 0f, -90f);
        weapon.transform.localScale = Vector3.zero;
        this.weapon.gameObject.SetActive (true);
        iTween.ScaleTo (this.weapon.gameObject, Vector3.one, 0.3f);
    }
    
    void AnimateRightHand ()
    {
        // Rotate RH if needed for targeting. 
        
        Vector3 rh = rightHand.transform.localEulerAngles;
        Vector3 wpn = weapon.transform.localEulerAngles;
        
        float angleZ = 0;
        float angleZWeapon = 0;
        
        // Right-hand goals in priority order: a swipe in the last 0.3 s, a thrown object, a kill
        // within 2.5 s, then idle.
        if (Time.time - this.swipeTime < 0.3f) {
            Vector3 v2 = this.swipeTargetPos;
            Vector3 v1 = v2 - rightHand.transform.position;
            float a = Vector2.Angle (new Vector2 (-1, 0), v1);
            if (v2.y > rightHand.transform.position.y) { 
                a = -a;
            }
            // The aim angle is split: the hand takes half of it, clamped to ±45°, and the weapon
            // takes the rest. Example: an aim of 120° gives the hand 45° and the weapon 75°.
            float rhAngle = a / 2f;
            rhAngle = Mathf.Min (rhAngle, 45f);
            rhAngle = Mathf.Max (rhAngle, -45f);
            float wpnAngle = a - rhAngle;
            
            angleZ = Mathf.LerpAngle (rh.z, rhAngle, 0.2f);
            angleZWeapon = Mathf.LerpAngle (wpn.z, wpnAngle, 0.2f);
            
            this.lastRightHandPointTargetTime = Time.time;
        } else if (this.thrownObject != null) {
            // throwing animation
            Vector3 v2 = this.thrownObject.transform.position;
            Vector3 v1 = v2 - rightHand.transform.position;
            float a = Vector2.Angle (new Vector2 (-1, 0), v1);
            if (v2.y > rightHand.transform.position.y) { 
                a = -a;
            }
            float rhAngle = a / 2f;
            rhAngle = Mathf.Min (rhAngle, 45f);
            rhAngle = Mathf.Max (rhAngle, -45f);
            float wpnAngle = a - rhAngle;
            
            angleZ = Mathf.LerpAngle (rh.z, rhAngle, 0.1f);
            angleZWeapon = Mathf.LerpAngle (wpn.z, wpnAngle, 0.1f);
            
            this.lastRightHandPointTargetTime = Time.time;
        } else if (this.animateKillStartTime != 0f && Time.time - this.animateKillStartTime < 2.5f) { 
            // animate killing
            
            Vector3 v2 = this.killPosition;
            Vector3 v1 = v2 - rightHand.transform.position;
            float a = Vector2.Angle (new Vector2 (-1, 0), v1);
            if (v2.y > rightHand.transform.position.y) { 
                a = -a;
            }
            
            float rhNoiseAngle = rightHandAngleNoiseStrength * 
                noise.Noise ((Time.time + noiseOffset) * rightHandAngleNoiseSpeed);
            float wpnNoiseAngle = rightHandAngleNoiseStrength * 
                noise.Noise ((Time.time + 2 * noiseOffset) * rightHandAngleNoiseSpeed);
            
            float rhAngle = a / 2f;
            rhAngle = Mathf.Min (rhAngle, 45f);
            rhAngle = Mathf.Max (rhAngle, -45f);
            float wpnAngle = a - rhAngle;
            
            angleZ = Mathf.LerpAngle (rh.z, rhAngle + rhNoiseAngle, 0.2f);
            angleZWeapon = Mathf.LerpAngle (wpn.z, wpnAngle + wpnNoiseAngle, 0.2f);
            
            // The burst fires once, when the weapon's world z angle comes within 10° of the aim
            // angle.
            if (weapon.killParticleSystem != null) {
                if (Mathf.Abs (Mathf.DeltaAngle ((this.weapon.transform.eulerAngles.z), a)) < 10f && !killParticleEffectMade) {
                    this.weapon.killParticleSystem.Emit (2);
                    killParticleEffectMade = true;
                }
            }
            
            this.lastRightHandPointTargetTime = Time.time;
        } else {
            
            // On the first frame after the kill window ends, the state resets and rotation is
            // skipped for that frame.
            if (this.animateKillStartTime != 0f) {
                // Finished animating kill
                this.animateKillStartTime = 0f;
                this.lastRightHandPointTargetTime = 0;

                return;
            }
            
            // Don't rotate every frame...
            if (Time.time - this.lastRightHandPointTargetTime < 0.05f) {
                return;
            }
            
            // While swipes are possible, the hand rests at -45° and the weapon at -90°, with
            // half-strength, half-speed noise.
            if (GameInputController.Instance.CountSwipeHandlers() > 0) { 
                // Point on top of the screen if it's possible to swipe
                float rhNoiseAngle = rightHandAngleNoiseStrength * 0.5f * noise.Noise ((Time.time + noiseOffset) * rightHandAngleNoiseSpeed / 2f);
                float wpnNoiseAngle = rightHandAngleNoiseStrength * 0.5f * noise.Noise ((Time.time + 2 * noiseOffset) * rightHandAngleNoiseSpeed / 2f);
                
                angleZ = Mathf.LerpAngle (rh.z, -45f + rhNoiseAngle, 0.15f);
                angleZWeapon = Mathf.LerpAngle (wpn.z, -90f + wpnNoiseAngle, 0.15f);
                
            } else {
                // Don't point too often...
                if (Time.time - this.lastRightHandPointTargetTime < 1f) {
                    return;
                }
                
                float rhNoiseAngle = rightHandAngleNoiseStrength * 0.5f * noise.Noise ((Time.time + noiseOffset) * rightHandAngleNoiseSpeed / 2f);
                float wpnNoiseAngle = rightHandAngleNoiseStrength * 0.5f * noise.Noise ((Time.time + 2 * noiseOffset) * rightHandAngleNoiseSpeed / 2f);
                
                angleZ = Mathf.LerpAngle (rh.z, 0f + rhNoiseAngle, 0.05f);
                angleZWeapon = Mathf.LerpAngle (wpn.z, 90f + wpnNoiseAngle, 0.05f);
            }
        }
        // Only z changes; the x and y angles read at the start are written back unchanged.
        rh.z = angleZ;
        wpn.z = angleZWeapon;
        rightHand.transform.localEulerAngles = rh;
        weapon.transform.localEulerAngles = wpn;
    }

    public void AnimateEscaping ()
    {
        // Nothing shown resets this except OnEnable, so the shout pose holds once it is reached.
        this.shoutStartTime = Time.time;
    }

    public void AnimateAttack (Vector3 attackPosition)
    {
        this.attackPosition = attackPosition;
        this.animateAttack = true;
    }

    public void AnimateThrow (GameObject thrownObject)
    {
        this.thrownObject = thrownObject;
    }

    public void AnimateKill (Vector3 killPosition)
    {
        // Only a new position restarts the kill animation. Vector3's == tolerates tiny
        // differences, so a repeated request does not restart a running one.
        if (killPosition != this.lastAttackPosition) {
            this.lastAttackPosition = killPosition;
            this.killPosition = killPosition;
            this.animateKillStartTime = Time.time;
            this.killParticleEffectMade = false;
        }
    }
}
