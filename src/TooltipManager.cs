/*
 * Flips one shared visibility flag and applies it to every assigned tooltip object, skipping empty
 * array slots.
 */
using UnityEngine;

public class TooltipManager : MonoBehaviour
{
    public GameObject[] tooltips;
    public bool tooltipsShown = true;

    public void ToggleTooltips()
    {
        tooltipsShown = !tooltipsShown;

        for (int i = 0; i < tooltips.Length; i++)
        {
            if (tooltips[i] != null)
            {
                tooltips[i].SetActive(tooltipsShown);
            }
        }
    }
}
