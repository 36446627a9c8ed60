// Stands in for the standard image effects' DepthOfFieldScatter camera effect; the blur is visual only, so nothing is drawn.
using UnityEngine;

public class DepthOfFieldScatter : MonoBehaviour
{
    // The object kept in focus.
    public Transform focalTransform;
}
