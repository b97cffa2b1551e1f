/*
 * Fades the attached light in over the first fadePeriod seconds, fades it out over the last
 * fadePeriod seconds of timeToLive, then turns off both the light and this component.
 */
using UnityEngine;

public class WeaponLightController : MonoBehaviour
{

    float startTime;
    public float timeToLive;
    public float fadePeriod;
    
    float originalIntensity;

    float startFadeAfter;

    // Use this for initialization
    void Start ()
    {
        this.originalIntensity = this.light.intensity;
        this.startTime = Time.time;
        this.startFadeAfter = this.timeToLive - this.fadePeriod;

        // With a zero fadePeriod, Update never runs, so the light stays at full intensity forever.
        if (fadePeriod == 0) {
            this.enabled = false;
        }
    }
	
    // Update is called once per frame
    void Update ()
    {
        float passedTimeSinceBirth = Time.time - startTime;
        
        if (passedTimeSinceBirth < fadePeriod) {
            float percentage = passedTimeSinceBirth / fadePeriod;
            this.light.intensity = percentage * originalIntensity;
        }
        
        if (passedTimeSinceBirth > startFadeAfter) {
            // Example: with timeToLive 2 and fadePeriod 0.5, fading starts at 1.5 s, and at 1.75 s
            // the intensity is 0.5 × original.
            float percentage = 1.0f - (passedTimeSinceBirth - startFadeAfter) / fadePeriod;
            this.light.intensity = percentage * originalIntensity;
        }

        if (passedTimeSinceBirth > timeToLive) {
            this.light.enabled = false;
            this.enabled = false;
        }
    }
}
