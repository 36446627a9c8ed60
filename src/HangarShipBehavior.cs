/*
 * Places the ship at one fixed position and rotation at start.
 */
using UnityEngine;

public class HangarShipBehavior : MonoBehaviour
{
	void Start()
	{
		transform.position = new Vector3(-19f, 10f, 0f);
		transform.rotation = Quaternion.Euler(0f, 90f, -30f);
	}
}
