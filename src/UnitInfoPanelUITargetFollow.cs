/*
 * Only holds a target; UnitInfoPanelUI reads that object's Unit and UnitClass.
 */
using UnityEngine;

public class UnitInfoPanelUITargetFollow : MonoBehaviour
{
    public GameObject target;
}
