using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Maps a side panel click to the marine with the same index.
/// </summary>
public class SidePanelMouseInteraction : MonoBehaviour, IPointerClickHandler 
{
	public GameController gc;

	void Start()
	{
		gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Get this game object name's last character (turned into an int) index in our GameController's gc.units[0][i] list.
		gc.OnNaviUnitClick(gc.units[Constants.PLAYER][int.Parse(gameObject.name[gameObject.name.Length - 1] + string.Empty)].gameObject);
	}
}
