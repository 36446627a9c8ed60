/*
 * Lays out one side panel per player marine and highlights the selected one. UpdateSidePanel binds
 * panel i to player unit i and hides panels past the unit count. UpdateSelectedMarinePanel records
 * which index is selected. Each LateUpdate eases every active panel toward its row, pushed further
 * right and recoloured when it is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class SidePanelController : MonoBehaviour {
	public GameController gc;
	public GameObject[] sidePanels;
	public UnitInfoPanelUI[] sideUnitInfoPanelUI;
	public UnitInfoPanelUITargetFollow[] sidePanelsUnitInfoPanelUITargetFollow;
	public GameObject anchor;

	int selectedMarineIndex = 0;

	float xDefaultPosition = 120;
	float xSelectedPosition = 160;
	float yBasePosition = -48;
	float yOffset = -96;
	float selectSpeed = 7.0f;
	float unselectSpeed = 14.0f;

	Color playerPanelDefaultColor = new Color32(44, 126, 238, 255);
	Color playerPanelSelectedColor = new Color32(0, 255, 213, 255);

	bool anchorScaledDown = false;

	void LateUpdate()
	{
		// The flag resets to false on the next frame, so the resolution check repeats every second
		// frame. The scale is never set back here.
		if(!anchorScaledDown)
		{
			if(Screen.currentResolution.height < 800)
			{
				anchor.transform.localScale = new Vector3(0.8f, 0.8f, 0.0f);
				anchorScaledDown = true;
			}
		}
		else
		{
			anchorScaledDown = false;
		}

		for(int i = 0; i < sidePanels.Length; ++i)
		{
			if(sidePanels[i].activeInHierarchy)
			{
				if(i == selectedMarineIndex)
				{
					// Row height is -96 from a base of -48, so panel 2 aims for y -240. Each frame
					// it covers a deltaTime times 7 share of the remaining gap.
					sidePanels[i].transform.localPosition = Vector3.Lerp(sidePanels[i].transform.localPosition, new Vector3(xSelectedPosition, yBasePosition + i * yOffset, 0), Time.deltaTime * selectSpeed);
					sidePanels[i].GetComponent<Image>().color = playerPanelSelectedColor;
				}
				else
				{
					// Unselected panels ease back twice as fast, at a rate of 14.
					sidePanels[i].transform.localPosition = Vector3.Lerp(sidePanels[i].transform.localPosition, new Vector3(xDefaultPosition, yBasePosition + i * yOffset, 0), Time.deltaTime * unselectSpeed);
					sidePanels[i].GetComponent<Image>().color = playerPanelDefaultColor;
				}
			}
		}
	}

	public void UpdateSidePanel(Unit u)
	{
		if(u.IsPlayerUnit())
		{
			// Panel update if you found the associated unit in your gc.units[0] list.
			for(int i = 0; i < sidePanels.Length; ++i)
			{
				// Only the panel whose index matches u in the player list is rebound. The other
				// panels in range are left as they were.
				if(i < gc.units[Constants.PLAYER].Count && u == gc.units[Constants.PLAYER][i])
				{
					if(!sidePanels[i].activeInHierarchy)
					{
						sidePanels[i].SetActive(true);
					}
					sidePanelsUnitInfoPanelUITargetFollow[i].target = gc.units[Constants.PLAYER][i].gameObject; 
					sideUnitInfoPanelUI[i].targetFollow = sidePanelsUnitInfoPanelUITargetFollow[i];
					sideUnitInfoPanelUI[i].UpdatePanel();
				}
				else if(i >= gc.units[Constants.PLAYER].Count && sidePanels[i].activeInHierarchy)
				{
					sidePanels[i].SetActive(false);
				}
			}
		}
	}

	public void UpdateSelectedMarinePanel(Unit selectedUnit)
	{
		// -1 matches no panel index, so when the unit is not a player unit every panel takes the
		// default position and colour.
		selectedMarineIndex = -1;
		
		for(int i = 0; i < gc.units[Constants.PLAYER].Count; ++i)
		{
			if(selectedUnit == gc.units[Constants.PLAYER][i])
			{
				selectedMarineIndex = i;
				break;
			}
		}
	}
}
