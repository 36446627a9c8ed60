/*
 * An empty component; inside TacticalElementControl the name means its nested enum.
 */
using UnityEngine;

public class TacticalState : MonoBehaviour {

}
