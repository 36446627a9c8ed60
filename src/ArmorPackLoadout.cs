/*
 * Subclass of ArmorLoadout, declaring no further fields or methods.
 */
using UnityEngine;

public class ArmorPackLoadout : ArmorLoadout {
}
