/*
 * Subclass of ArmorLoadout that adds no members of its own.
 */
using UnityEngine;

public class ArmorTorsoLoadout : ArmorLoadout {
}
