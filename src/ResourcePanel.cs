/*
 * Holds a portrait renderer and pip object arrays for health, armor, action and attack.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcePanel : MonoBehaviour {
	public SpriteRenderer portrait;

	public GameObject[] healthPips;
	public GameObject[] armorPips;
	public GameObject[] actionPips;
	public GameObject[] attackPips;
}
