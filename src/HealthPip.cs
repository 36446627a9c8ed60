/*
 * Makes a UI image pulse its alpha while marked and show its original color while unmarked.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthPip : MonoBehaviour {

    private bool marked = false;
    private bool alphaIncreasing = false;

    private Image image;
    private Color originalColor;
    private float alpha = 1f;
    /// <summary>
    /// Applied once per frame, so the pulse speed depends on frame rate: going from about 0.95 down
    /// to 0.05 takes roughly 0.9 / 0.012 = 75 frames.
    /// </summary>
    private float alphaDelta = 0.012f;

	void Start () {
        image = GetComponent<Image>();
        originalColor = image.color;
	}
	
	void Update () {

        if (marked)
        {
            // The bounds flip direction, so alpha keeps cycling between about 0.04 and 0.96.
            if (alpha < 0.05f)
            {
                alphaIncreasing = true;
            }
            else if (alpha > 0.95f)
            {
                alphaIncreasing = false;
            }

            if (alphaIncreasing)
            {
                alpha += alphaDelta;
            }
            else
            {
                alpha -= alphaDelta;
            }

            image.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
        }
        else
        {
            image.color = originalColor;
            alpha = 1f;
        }
	}

    /// <summary>
    /// Once Start has set image, marking resets to full opacity so each pulse begins from the
    /// original color.
    /// </summary>
    public void Mark(bool mark)
    {
        if (image != null)
        {
            image.color = originalColor;
            alpha = 1f;
        }

        marked = mark;
    }
}
