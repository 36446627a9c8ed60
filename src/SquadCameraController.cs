/*
 * Holds a single public Camera reference and has no behaviour of its own.
 */
using UnityEngine;

public class SquadCameraController : MonoBehaviour 
{
    public Camera backdropCamera;
}
