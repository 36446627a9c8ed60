using UnityEngine;

public class WeaponLoadout : MonoBehaviour
{
    // Weapon index, equal to the marine's class for generated marines.
    public int index;
    // Squad ammo one shot takes from the ammo bar.
    public int ammoToFire = 10;
}
