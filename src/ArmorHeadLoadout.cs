/*
 * Subclass of ArmorLoadout, declaring no members of its own.
 */
using UnityEngine;

public class ArmorHeadLoadout : ArmorLoadout {
}
