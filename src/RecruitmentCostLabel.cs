using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes GAME_MAIN's recruit cost into the label every frame. It keeps searching for GAME_MAIN
/// while it is missing, and leaves the label as it is until then.
/// </summary>
public class RecruitmentCostLabel : MonoBehaviour {
	GameObject gameMainObject;
	GAME_MAIN gameMain;

	Text text;

	// Use this for initialization
	void Start () {
		InitializeGameMain();
		text = gameObject.GetComponent<Text>();
	}

	// Update is called once per frame
	void Update () {
		if (!gameMain) {
			InitializeGameMain();
		}

		if (gameMain) {
			UpdateRecruitmentCostLabel();
		}
	}

	void InitializeGameMain() {
		gameMainObject = GameObject.Find("GAME_MAIN");
		if (gameMainObject) {
			gameMain = gameMainObject.GetComponent<GAME_MAIN>();
		}
	}

	void UpdateRecruitmentCostLabel() {
        // Groups thousands and keeps at most one decimal, using the current culture's separators:
        // 12345.67 becomes "12,345.7".
        string costString = string.Format("{0:#,###0.#}", gameMain.recruitMarineCost);
        text.text = "₹" + costString + " Recruit Cost";
	}
}
