/*
 * Makes a portrait button hide the portrait list and select the portrait named after this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortraitSelector : MonoBehaviour {
	ShipDeckSelection sds;

	// Use this for initialization
	void Start () {
		// The name is read at click time, for example P_3.
		GetComponent<Button>().onClick.AddListener(() => { OnMouseClick(name); });

		GameObject ship_menu_button_holder = GameObject.Find("_Ship_Menu_Buttons");
		sds = ship_menu_button_holder.GetComponent<ShipDeckSelection>();
	}

	void OnMouseClick(string objectName) {
		sds.HidePortraits();
		sds.SetPortraitByName(objectName);
	}
}
