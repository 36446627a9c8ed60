/*
 * Controls the floating action panel on the tactical field. Start hides it. SetTargets points
 * every action button's TacticalTargetTracker at one transform so they follow it on screen. Attack
 * reveals a default-attack button that asks GameController to fire.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TacticalElementControl : MonoBehaviour {

    public GameObject gameMain;
    private GameController gameController;

	public GameObject tacticalElementPanel;

	// TacticalElements
	public GameObject attackButton;
	public GameObject attackDefaultButton;
	public GameObject itemsButton;
    public GameObject defendButton;
    public GameObject skillsButton;

	public bool tacticalElementPanelActive;

	/// <summary>
	/// This type is the nested enum declared below, not the TacticalState MonoBehaviour class;
	/// Start resets it to Neutral.
	/// </summary>
	public TacticalState state;

    void Start () {
        state = TacticalState.Neutral;
        gameController = gameMain.GetComponent<GameController>();
        HideTacticalElementPanel();
	}

    public void ShowTacticalElementPanel() {
    }

    public void HideTacticalElementPanel() {
        tacticalElementPanel.SetActive(false);
        tacticalElementPanelActive = false;
        attackDefaultButton.SetActive(false);
    }

	/// <summary>
	/// All five buttons share one target, and each button object needs a TacticalTargetTracker
	/// component.
	/// </summary>
	public void SetTargets(Transform target) {
		attackButton.GetComponent<TacticalTargetTracker>().target = target;
		attackDefaultButton.GetComponent<TacticalTargetTracker>().target = target;
		itemsButton.GetComponent<TacticalTargetTracker>().target = target;
		defendButton.GetComponent<TacticalTargetTracker>().target = target;
		skillsButton.GetComponent<TacticalTargetTracker>().target = target;
	}

	public void AttackButton() {
		
		// Only reveals the second button; firing waits for AttackDefaultButton.
		attackDefaultButton.SetActive(true);
	}

	public void AttackDefaultButton() {
		gameController.TriggerFireAction();
	}

	public void ItemsButton() {
		
	}

	public void DefendButton() {
		
	}

	public void SkillsButton() {
		
	}

	[Serializable]
	public enum TacticalState {Neutral, Attack, Skills, Items, Defend};
}
