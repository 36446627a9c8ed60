using UnityEngine;

/// <summary>
/// Has no members. Attaching it adds no behaviour beyond making the object findable by this type.
/// </summary>
public class InterfaceTargetFollow : MonoBehaviour
{
}
