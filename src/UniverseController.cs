using UnityEngine;

/// <summary>
/// The universe map: the player ship and the star systems it warps between. While SystemListController warps, the
/// ship flies to the target system; when the warp is over its position goes into the save.
/// </summary>
public class UniverseController : MonoBehaviour
{
    public GameObject playerShip;
    // Indexed by (int)GAME_MAIN.WarpSystem.
    public Transform[] systemTransforms;
    public SystemListController systemListController;
    public float warpSpeed = 2800f;

    GAME_MAIN gm;
    bool wasWarping;

    /// <summary>
    /// Puts the ship where the save left it.
    /// </summary>
    void Start()
    {
        if (systemListController == null)
        {
            systemListController = FindObjectOfType<SystemListController>();
        }
        SaveManager sm = GameObject.Find("_SaveManager").GetComponent<SaveManager>();
        if (playerShip != null && GAME_MAIN.HasValidSave(sm))
        {
            playerShip.transform.position = sm.GetPlayerShipPosition();
        }
    }

    GAME_MAIN GetGameMain()
    {
        if (gm == null)
        {
            gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
        }
        return gm;
    }

    /// <summary>
    /// Where the current warp system (the warp target, as the warp sets it first) lies; the ship's own position when
    /// that system has no transform.
    /// </summary>
    public Vector3 GetTargetSystemPosition()
    {
        GAME_MAIN main = GetGameMain();
        int system = main != null ? (int)main.currentWarpSystem : -1;
        if (systemTransforms != null && system >= 0 && system < systemTransforms.Length && systemTransforms[system] != null)
        {
            return systemTransforms[system].position;
        }
        return playerShip != null ? playerShip.transform.position : Vector3.zero;
    }

    void Update()
    {
        if (playerShip == null || systemListController == null)
        {
            return;
        }
        bool warping = systemListController.shipIsWarping;
        if (warping)
        {
            Vector3 target = GetTargetSystemPosition();
            if (target != playerShip.transform.position)
            {
                playerShip.transform.LookAt(target);
            }
            playerShip.transform.position = Vector3.MoveTowards(playerShip.transform.position, target, warpSpeed * Time.deltaTime);
        }
        else if (wasWarping && GetGameMain() != null)
        {
            gm.SetPlayerShipPosition();
        }
        wasWarping = warping;
    }
}
