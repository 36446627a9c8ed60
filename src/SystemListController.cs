/*
 * Drives ship travel between star systems from UI buttons. Each button compares its target with
 * GAME_MAIN's current warp system. WarpToSystem records the new system and raises shipIsWarping. A
 * timed Invoke clears the flag after a delay based on the distance to the target. The buttons
 * depend on the GAME_MAIN lookup started in Start having succeeded.
 */
using UnityEngine;

public class SystemListController : MonoBehaviour {
	GameObject gameMain;
	GAME_MAIN gm;

    public bool shipIsWarping;
    public GameObject universeControllerObject;
    private UniverseController universeController;

    private float warpSpeed = 2800f;

    void Start() {
        GetGameMain();
	}

    /// <summary>
    /// Retries every 0.1 s until an object named GAME_MAIN exists, so gm and universeController are
    /// only assigned once that object is found.
    /// </summary>
    private void GetGameMain() {
        gameMain = GameObject.Find("GAME_MAIN");
        if(gameMain == null) {
            Invoke("GetGameMain", 0.1f);
            return;
        }
        gm = gameMain.GetComponent<GAME_MAIN>();
        universeController = universeControllerObject.GetComponent<UniverseController>();
    }
    
    // ==================================== This class is directly attached to the UI buttons that initiate ship travel ==============
    public void WarpToGarkoddSystem() {
        if(gm.currentWarpSystem != GAME_MAIN.WarpSystem.Garkodd) {
            WarpToSystem(GAME_MAIN.WarpSystem.Garkodd);
        }
    }

    public void WarpToTiorenSystem() {
        if(gm.currentWarpSystem != GAME_MAIN.WarpSystem.Tioren) {
            WarpToSystem(GAME_MAIN.WarpSystem.Tioren);
        }
    }

    // ==================================================== END BUTTONS ===================================================
    // ==================================== The class handles transitioning between a current system and the next ========
    
    private void WarpToSystem(GAME_MAIN.WarpSystem targetWarpSystem) {
        // The flag makes a second request ignored until ExecuteWarpDropAnimation clears it, so
        // only one warp runs at a time.
        if(!shipIsWarping) {
            shipIsWarping = true;
            if(targetWarpSystem != GAME_MAIN.WarpSystem.denison) { // Denison is the main hub, and doesn't need to change the system variable.
                gm.AssignNewWarpSystem(targetWarpSystem);
            }
            ExecuteSystemWarpAnimation();
        }
    }

    private void ExecuteSystemWarpAnimation() {
        // Only a timer: the flag clears after CalculateWarpTime seconds, measured at this moment
        // after the new system has been assigned.
        Invoke("ExecuteWarpDropAnimation", CalculateWarpTime());
    }

    private void ExecuteWarpDropAnimation() {
        shipIsWarping = false;
    }

    /// <summary>
    /// A fixed 4 s plus distance divided by warpSpeed; a ship 5600 units from the target gives 4 +
    /// 5600 / 2800 = 6 s.
    /// </summary>
    public float CalculateWarpTime() {
        float distanceToTarget = Mathf.Abs(Vector3.Distance(universeController.playerShip.transform.position, universeController.GetTargetSystemPosition()));
        return 4.0f + (distanceToTarget / warpSpeed);
    }
}
