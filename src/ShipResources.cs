/*
 * Tracks a ship's shield pips, draws them as slashes in a TextMesh each frame, and marks the ship
 * boardable once the pips reach zero. Only ModifyShieldPips sets isDestroyed; Update then
 * deactivates the object shortly after.
 */
using UnityEngine;


public class ShipResources : MonoBehaviour
{
	public bool isPlayerShip;
    public bool isVulnerableToBoarding;
    public bool isDestroyed;
    public int shieldPips;
    public GameObject shieldPipsObject;
    private TextMesh textMesh;

	// Use this for initialization
	void Start ()
	{
        textMesh = shieldPipsObject.GetComponent<TextMesh>();
        isVulnerableToBoarding = false;
        isDestroyed = false;
	}
	
	// Update is called once per frame
    void Update()
    {
        RenderShieldPips();

        if (!isDestroyed)
        {
            if (shieldPips <= 0)
            {
                isVulnerableToBoarding = true;
            }
        }
        else
        {
            Invoke("SetInactive", 0.1f);
        }
    }

    public void ModifyShieldPips(int shieldModify)
    {
        // An overdraw, for example 2 pips and -3, clamps to 0 and destroys the ship; landing
        // exactly on 0 leaves it boardable but not destroyed.
        if (shieldPips + shieldModify < 0)
        {
            shieldPips = 0;
            isDestroyed = true;
        }
        else
        {
            shieldPips += shieldModify;
        }
    }

    public void RenderShieldPips()
    {
        string pips = string.Empty;
        // Three pips render as "///", and zero pips leave the text empty.
        for (int i = 1; i <= shieldPips; i++)
        {
            pips += "/";
        }
        textMesh.text = pips;
    }

    public bool IsBoardable()
    {
        return isVulnerableToBoarding;
    }

    private void SetInactive()
    {
        gameObject.SetActive(false);
    }
}
