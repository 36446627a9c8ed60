using UnityEngine;
using UnityEngine.UI;

public class EnemyTurnEffect : MonoBehaviour
{
    // The player's action bar, shown only during the player's turn.
    public GameObject actionBarPanel;
    public bool isShown;

    private Text statusText;
    private float minAlpha = 0.3f;
    private float maxAlpha = 1.0f;
    private float alphaSpeed = 0.9f;

    void Start()
    {
        statusText = GetComponent<Text>();
    }

    void Update()
    {
        if (statusText == null)
        {
            return;
        }

        if (isShown)
        {
            // Flashes like PlayerTurnEffect, swinging the alpha between 0.3 and 1.
            statusText.text = "ENEMY TURN";
            float alpha = minAlpha + Mathf.PingPong(Time.time * alphaSpeed, maxAlpha - minAlpha);
            statusText.color = new Color(statusText.color.r, statusText.color.g, statusText.color.b, alpha);
        }
        else if (statusText.text != string.Empty)
        {
            statusText.text = string.Empty;
        }
    }

    /// <summary>
    /// Called every frame by GameController; the panel is only switched when its state changes.
    /// </summary>
    public void SetActionBarPanelActive(bool active)
    {
        if (actionBarPanel != null && actionBarPanel.activeSelf != active)
        {
            actionBarPanel.SetActive(active);
        }
    }
}
