/*
 * Pulses a Light indefinitely. After 2 s it rises to intensity 8 for 0.8 s, then drops to 3 for
 * 1.5 s and repeats. Each step schedules the next with Invoke.
 */
using UnityEngine;

public class ThrusterLightPulseTimer : MonoBehaviour {

    private Light thrusterLight;
    private float pulseDelay;
    private float pulseDuration;

    private void Start() {
        pulseDuration = 0.8f;
        pulseDelay = 1.5f;
        thrusterLight = this.GetComponent<Light>();
        Invoke("PulseThrusterLight", 2.0f);
    }
    

    private void PulseThrusterLight() {
        thrusterLight.intensity = 8.0f;
        Invoke("DimThrusterLight", pulseDuration);
    }

    private void DimThrusterLight() {
        thrusterLight.intensity = 3.0f;
        Invoke("PulseThrusterLight", pulseDelay);
    }

}
