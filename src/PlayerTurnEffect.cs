/*
 * While isShown is set, shows a turn label whose alpha bounces between 0.3 and 1; otherwise it
 * clears the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerTurnEffect : MonoBehaviour {
	private Text statusText;
	private bool isIncreasingAlpha;

	public bool isShown;

	float alphaIncrement = 0.015f;
	float maxAlpha = 1f;
	float minAlpha = 0.3f;

	// Use this for initialization
	void Start () {
		statusText = gameObject.GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
		if (isShown) {
			statusText.text = "PLAYER TURN";

			// At 0.015 per frame, a full swing from 0.3 to 1.0 takes about 47 frames.
			if (isIncreasingAlpha) {
				statusText.color = new Color(statusText.color.r, statusText.color.g, statusText.color.b, statusText.color.a+alphaIncrement);

				if (statusText.color.a >= maxAlpha) {
					isIncreasingAlpha = false;
				}
			} else {
				statusText.color = new Color(statusText.color.r, statusText.color.g, statusText.color.b, statusText.color.a-alphaIncrement);

				if (statusText.color.a <= minAlpha) {
					isIncreasingAlpha = true;
				}
			}
		} else if (statusText.text != string.Empty) {
			statusText.text = string.Empty;
		}
	}
}
