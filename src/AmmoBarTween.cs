/*
 * Drives an ammo bar whose fill width eases toward ammo count over maximum, with the fill color
 * stepping down as it drains. Callers set a new count through the public Tween methods, which only
 * store a target fraction. Update then lerps the shown fraction toward that target each frame, and
 * TweenFill applies it as size and color. The outer bar is resized to 30% of screen width in Start
 * and again whenever Screen.width changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AmmoBarTween : MonoBehaviour {
	public GameObject ammoBar;
	RectTransform ammoBarRectTransform;
	Rect ammoBarRect;

	RectTransform ammoFillRectTransform;

	float lerpSpeed;
	float fillWidthTolerance;
	float screenWidthRatio;

	int lastScreenWidth;

	// Ammo bar fill transitions
	float lastAmmoFillWidth;
	public float currentAmmoFillWidth;
	public int totalAmmoCount;
	public int maxAmmoCount;

	Image ammoFillImage;

	// colored bar params
	float yellowThreshold = 0.75f;
	float orangeThreshold = 0.50f;
	float redThreshold = 0.25f;
	private Color yellowColor = new Vector4(1.0f, 1.0f, 0.0f, 1.0f);
	private Color orangeColor = new Vector4(1.0f, 0.5f, 0.0f, 1.0f);
	private Color redColor = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
	private Color fullColor;

	// fill bar visible dimension buffers
	int horizontalFillBarInsetBuffer = -8;
	int verticalFillBarInsetBuffer = -8;

	// instantiation
	void Start () {
		lerpSpeed = 4.0f;
		totalAmmoCount = 200;
		maxAmmoCount = 200;
		lastScreenWidth = Screen.width;

		ammoBarRectTransform = ammoBar.GetComponent<RectTransform>();
		ammoBarRect = ammoBar.GetComponent<RectTransform>().rect;
		// The fill is this object and the outer bar is ammoBar; both are sized in the same
		// screen-width units.
		ammoFillRectTransform = this.gameObject.GetComponent<RectTransform>();

		screenWidthRatio = 0.30f;
		fillWidthTolerance = 0.50f;

		currentAmmoFillWidth = 1.00f;
		lastAmmoFillWidth = 1.00f;

		ammoFillImage = this.gameObject.GetComponent<Image>();
		// The starting color is kept so the bar returns to it above the yellow threshold.
		fullColor = ammoFillImage.color;

		UpdateBar();
		TweenFill(currentAmmoFillWidth);
	}

	void Update () {
		if (lastScreenWidth != Screen.width) {
			lastScreenWidth = Screen.width;
			UpdateBar();
		}

		// fill bar if needed, whatever the size of the change
		if (lastAmmoFillWidth != currentAmmoFillWidth) {
			// TweenFill stores each step back into lastAmmoFillWidth, so this eases exponentially.
			// At 60 fps t is about 0.067, so going from 1.0 to 0.5 gives 0.967 on the first frame.
			float tween = Mathf.Lerp(lastAmmoFillWidth, currentAmmoFillWidth, lerpSpeed * Time.deltaTime);
			TweenFill(tween);
		}
	}

	// Screen dimension updater
	void UpdateBar() {
		ammoBarRectTransform.sizeDelta = new Vector2(Screen.width * screenWidthRatio, ammoBarRect.height);
	}

    // public function for ammo bar update
    public void TweenCurrentAmmoBar() {
        TweenAmmoBar(totalAmmoCount); 
    }

    public void TweenAmmoBar(int currentAmmoCount) {
		// The next tween starts from the previous target, not from a width still in transition.
		lastAmmoFillWidth = currentAmmoFillWidth;

		totalAmmoCount = currentAmmoCount;
		// The cast avoids integer division, so 150 of 200 gives 0.75.
		currentAmmoFillWidth = (float)totalAmmoCount/maxAmmoCount;
    }

    public void TweenFullAmmoBar() {
    	TweenAmmoBar(maxAmmoCount);
    }

	public void TweenAmmoCrateAmmoBar() {
		// Adds 20, capped at maxAmmoCount, and leaves lastAmmoFillWidth at the width currently
		// shown.
		if (totalAmmoCount + 20 > maxAmmoCount) {
			totalAmmoCount = maxAmmoCount;
		} else {
			totalAmmoCount = totalAmmoCount + 20;
		}

		currentAmmoFillWidth = (float)totalAmmoCount/maxAmmoCount;
	}

    public bool HaveAmmoToFire(int ammoCost) {
    	// Only checks the count; nothing is deducted here.
    	return totalAmmoCount >= ammoCost;
    }

	// Ammo bar fill transition
	void TweenFill(float tweenWidth) {
		// On a 1920-pixel screen at fraction 0.5, width is 0.5 * 1920 * 0.30 - 8 = 280. Height is
		// the bar height read in Start, minus 8.
		ammoFillRectTransform.sizeDelta = new Vector2(tweenWidth * Screen.width * screenWidthRatio + horizontalFillBarInsetBuffer, ammoBarRect.height + verticalFillBarInsetBuffer);
		lastAmmoFillWidth = tweenWidth;

		// colored bar updates
		if (tweenWidth <= yellowThreshold && tweenWidth > orangeThreshold) {
			ammoFillImage.color = yellowColor;
		} else if (tweenWidth <= orangeThreshold && tweenWidth > redThreshold) {
			ammoFillImage.color = orangeColor;
		} else if (tweenWidth <= redThreshold) {
			ammoFillImage.color = redColor;
		} else {
			ammoFillImage.color = fullColor;
		}
	}
}
