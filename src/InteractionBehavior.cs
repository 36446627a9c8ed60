/*
 * Each frame casts a short ray from the weapon along the camera's forward direction. An NPC hit
 * shows a talk prompt and remembers that NPC, a door hit shows a door prompt and remembers that
 * door, and missing everything closes the dialogue box and prompts. Releasing E opens the NPC
 * dialogue box if an NPC is targeted, otherwise opens the targeted door.
 */
using UnityEngine;

public class InteractionBehavior : MonoBehaviour
{
	public GameObject npcDialogueBox;
	public GameObject npcDialogueStatus;
	public GameObject player;
	public GameObject fpsController;
	public GameObject weapon;

	private RaycastHit hit;
	private float raycastDistance;
	private Vector3 currentPosition;
	public GameObject cameraObject;
	public GameObject doorStatusObject;
	private Transform camTransform;

	// NPC
	private bool inNpcDialogueBox;
	private GameObject targetNPC;

	// doors
	private GameObject targetDoor;

	void Start()
	{
		// Reach of the ray in world units.
		raycastDistance = 0.5f;
		camTransform = cameraObject.transform;
	}

	void Update()
	{
		currentPosition = weapon.transform.position;
		// The ray starts at the weapon, not the camera, so its reach is measured from the weapon.
		if (Physics.Raycast(currentPosition, camTransform.forward, out hit, raycastDistance))
		{
			if (hit.collider.gameObject.CompareTag("NPC"))
			{
				PopupNPCDialogueStatus(hit.collider.gameObject);
			}
			else
			{
				// Hitting anything else hides only the prompt and keeps an open dialogue box; only
				// a full miss closes the box.
				CloseNPCDialogueStatus();
			}

			if (hit.collider.gameObject.CompareTag("Door"))
			{
				PopupDoorStatus(hit.collider.gameObject);
			}
			else
			{
				CloseDoorStatus();
			}
		}
		else
		{
			CloseAllRaycastDialogues();
		}

		// An NPC target wins over a door target.
		if (Input.GetKeyUp(KeyCode.E))
		{
			if (targetNPC != null)
			{
				PopupNPCDialogueBox();
			}
			else if (targetDoor != null)
			{
				OpenTargetDoor();
			}
		}
	}

	void CloseAllRaycastDialogues()
	{
		CloseNPCDialogueBox();
		CloseDoorStatus();
	}

	void PopupNPCDialogueBox()
	{
		// Clearing the target here, while inNpcDialogueBox blocks retargeting, means E falls
		// through to the door branch until a miss closes the box.
		inNpcDialogueBox = true;
		npcDialogueBox.SetActive(true);
		CloseNPCDialogueStatus();
	}

	void CloseNPCDialogueBox()
	{
		inNpcDialogueBox = false;
		npcDialogueBox.SetActive(false);
		CloseNPCDialogueStatus();
	}

	void PopupNPCDialogueStatus(GameObject npc)
	{
		if (!inNpcDialogueBox)
		{
			targetNPC = npc;
			npcDialogueStatus.SetActive(true);
		}
	}

	void CloseNPCDialogueStatus()
	{
		targetNPC = null;
		npcDialogueStatus.SetActive(false);
	}

	void PopupDoorStatus(GameObject door)
	{
		targetDoor = door;
		doorStatusObject.SetActive(true);
	}

	void CloseDoorStatus()
	{
		targetDoor = null;
		doorStatusObject.SetActive(false);
	}

	void OpenTargetDoor()
	{
		// The targeted door object must carry a DoorHandler.
		targetDoor.GetComponent<DoorHandler>().FPSOpenDoor();
	}
}
