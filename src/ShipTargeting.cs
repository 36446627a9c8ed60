/*
 * Spends ship strafe charges on targets the player picks. Start spawns the ship from the delhi
 * prefab and keeps its ShipStrafingRun. A strike needs both a charge in GAME_MAIN.shipAmmo and 20
 * units of the controller's ammo. When both are present it consumes them, adds score and starts
 * the strafing run. It then schedules the launch sound at 0.1 s and the explosion sound and effect
 * at 1 s, in step with the run's one-second blast delay. TargetedExplosion blasts at once, with no
 * charge or ammo check. UpdateShipStrafeCounter redraws the three charge icons and the fuel text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipTargeting : MonoBehaviour {

	public GameObject shipStrafeTextObject;
	public GameObject strafeCounter1;
	public GameObject strafeCounter2;
	public GameObject strafeCounter3;
    public GameObject delhi;
    private ShipStrafingRun ssr;
    private GameObject target;
    public GameObject missileExplosion;

    GameController gc;
    GAME_MAIN gameMain;

    int strafeAmmoRequirement = 20;

    // SFX
    public AudioClip explosionSFX1;
    public AudioClip explosionSFX2;
    public AudioClip missileLaunchSFX1;
    public AudioClip missileLaunchSFX2;
    public AudioClip missileLaunchSFX3;

    void Start()
    {
        // The field is replaced by the spawned instance, so later audio calls use the ship in the
        // scene, not the prefab.
        delhi = Instantiate(delhi, delhi.transform.position, Quaternion.identity);
        ssr = delhi.GetComponent<ShipStrafingRun>();

        // The counter is first drawn one second after Start, reading GAME_MAIN's shipAmmo at that
        // moment.
        Invoke("UpdateShipStrafeCounter", 1.0f);

        gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
    }

    public void TriggerShipTargeting(GameObject newTarget)
    {
        ExecuteShipTargetedStrike(newTarget);
    }

    void ExecuteShipTargetedStrike(GameObject newTarget)
    {
        if (newTarget != null)
        {
            if (gc == null)
            {
                gc = GameObject.Find("GAME_MAIN").GetComponent<GameController>();
            }

            if (gameMain == null)
            {
                gameMain = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();
            }

            var ammoBarTween = gc.ammoFill.GetComponent<AmmoBarTween>();
            // Charges are checked before ammo, so with zero charges the "not enough strafes"
            // dialogue shows whatever the ammo. Both dialogues need a selected unit.
            if (gameMain.shipAmmo > 0)
            {
                if (gc.HaveAmmoToFire(strafeAmmoRequirement)) // Your marine does have the required amount of ammo to fire!
                {
                    --gameMain.shipAmmo;
                    gameMain.ModScore(GAME_MAIN.PlayerScoreRatings.SpaceStrikes, 1);
                    // The bar's total drops by the full 20 before the shrink tween is started.
                    ammoBarTween.totalAmmoCount -= strafeAmmoRequirement;
                    gc.TweenShrinkAmmoFill();
                    // Stored so PlayExplosionAnimation, one second later, spawns the effect at
                    // this target.
                    target = newTarget;
                    ssr.StrafeTarget(target);

                    Invoke("PlayMissileLauncherShot", 0.1f);
                    Invoke("PlayMissileExplosionSFX", 1.0f);
                    Invoke("PlayExplosionAnimation", 1.0f);

                    UpdateShipStrafeCounter();

                    gc.TriggerShipStrafe();
                }
                else
                {
                    gc.dm.MarineNotEnoughShipAmmo(gc.selectedUnit.transform);
                }
            }
            else
            {
                gc.dm.MarineNotEnoughShipStrafes(gc.selectedUnit.transform);
            }
        }
    }

    void PlayMissileLauncherShot()
    {
        // The integer Random.Range excludes its upper bound, so this yields 0, 1 or 2, one per
        // launch clip.
        switch (Random.Range(0, 3))
        {
            case 0:
                delhi.GetComponent<AudioSource>().PlayOneShot(missileLaunchSFX1, GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>().GetSFXVolume());
                break;
            case 1:
                delhi.GetComponent<AudioSource>().PlayOneShot(missileLaunchSFX2, GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>().GetSFXVolume());
                break;
            case 2:
                delhi.GetComponent<AudioSource>().PlayOneShot(missileLaunchSFX3, GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>().GetSFXVolume());
                break;
        }
    }

    void PlayMissileExplosionSFX()
    {
        // Yields 0 or 1, one per explosion clip.
        switch (Random.Range(0, 2))
        {
            case 0:
                delhi.GetComponent<AudioSource>().PlayOneShot(explosionSFX1, GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>().GetSFXVolume());
                break;
            case 1:
                delhi.GetComponent<AudioSource>().PlayOneShot(explosionSFX2, GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>().GetSFXVolume());
                break;
        }
    }

    void PlayExplosionAnimation()
    {
        // Uses the target field as it is when the call fires, not when it was scheduled.
        GameObject.Instantiate(missileExplosion, target.transform.position, Quaternion.identity);
       
    }

    public void UpdateShipStrafeCounter()
    {
        GAME_MAIN gm = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>();

        // Icons fill from the third: one charge lights only strafeCounter3. Values outside 0 to 3
        // leave the icons as they were.
        switch (gm.shipAmmo)
        {
            case 0:
                strafeCounter1.SetActive(false);
                strafeCounter2.SetActive(false);
                strafeCounter3.SetActive(false);
                break;
            case 1:
                strafeCounter1.SetActive(false);
                strafeCounter2.SetActive(false);
                strafeCounter3.SetActive(true);
                break;
            case 2:
                strafeCounter1.SetActive(false);
                strafeCounter2.SetActive(true);
                strafeCounter3.SetActive(true);
                break;
            case 3:
                strafeCounter1.SetActive(true);
                strafeCounter2.SetActive(true);
                strafeCounter3.SetActive(true);
                break;
        }

		// Two charges, for example, read "Strafe Fuel 2 / 3".
		shipStrafeTextObject.GetComponent<Text>().text = "Strafe Fuel " + gm.shipAmmo.ToString() + " / 3";
    }

    public void TargetedExplosion(GameObject target)
    {
        // Deal Damage like a spaceship...
        this.target = target;
        ssr.DealExplosiveAoeDamage(target);
      
        // Both effects are scheduled through Invoke with zero delay, not called directly.
        Invoke("PlayMissileExplosionSFX", 0.0f);
        Invoke("PlayExplosionAnimation", 0.0f);
    }
}
