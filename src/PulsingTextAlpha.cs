/*
 * Pulses a Text's alpha up and down between roughly 0.3 and 0.7, pausing before each turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class PulsingTextAlpha : MonoBehaviour {
	float targetAlpha;
	float alphaDelta;
	float minAlpha;
	float maxAlpha;

	bool alphaIncreasing;
	float alphaPeakValleyDelay;

	// Use this for initialization
	void Start () {
		// Starts from the text's current alpha.
		targetAlpha = gameObject.GetComponent<Text>().color.a;
		alphaDelta = 0.003f;
		minAlpha = 0.3f;
		maxAlpha = 0.7f;
		alphaIncreasing = true;
		alphaPeakValleyDelay = 0.35f;
	}
	
	// Update is called once per frame
	void Update () {
		if (gameObject.GetComponent<Text>().color.a >= maxAlpha) {
			// Invoke is queued on every frame past a bound, so the turn comes 0.35 s later. At 60
			// fps and 0.003 per frame, alpha overshoots to about 0.76 first.
			Invoke("SetAlphaDecreasing", alphaPeakValleyDelay);

		} else if (gameObject.GetComponent<Text>().color.a <= minAlpha) {
			Invoke("SetAlphaIncreasing", alphaPeakValleyDelay);
		}

		if (alphaIncreasing) {
			targetAlpha += alphaDelta;
		} else {
			targetAlpha -= alphaDelta;
		}

		Color c = new Color(gameObject.GetComponent<Text>().color.r, gameObject.GetComponent<Text>().color.g, gameObject.GetComponent<Text>().color.b, targetAlpha);
		gameObject.GetComponent<Text>().color = c;
	}

	void SetAlphaIncreasing() {
		alphaIncreasing = true;
	}

	void SetAlphaDecreasing() {
		alphaIncreasing = false;
	}
}
