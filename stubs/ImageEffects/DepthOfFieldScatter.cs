// Stand-in for the standard image effects' DepthOfFieldScatter camera effect: it keeps its focal object and draws nothing.
using UnityEngine;

public class DepthOfFieldScatter : MonoBehaviour
{
    // The object kept in focus.
    public Transform focalTransform;
}
