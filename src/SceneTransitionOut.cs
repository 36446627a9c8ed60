using UnityEngine;
using UnityEngine.UI;

public class SceneTransitionOut : MonoBehaviour
{
    public float fadeDuration = 2.0f;
    // 0 = clear, 1 = fully faded out; applied to an Image on this object if there is one.
    public float fadeAlpha;

    private bool sceneEnding;
    private Image fadeImage;

    void Start()
    {
        fadeImage = GetComponent<Image>();
    }

    void Update()
    {
        if (sceneEnding && fadeAlpha < 1.0f)
        {
            fadeAlpha = Mathf.MoveTowards(fadeAlpha, 1.0f, Time.deltaTime / fadeDuration);

            if (fadeImage != null)
            {
                fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, fadeAlpha);
            }
        }
    }

    /// <summary>
    /// Starts the fade-out only: the caller (TacticalButtoncControls) loads the next scene itself
    /// 2 s later.
    /// </summary>
    public void EndScene()
    {
        sceneEnding = true;
    }
}
