// Small working replacement of the third-party fog-of-war package's FOWRevealer:
// marks a squad member that uncovers the map around itself.
using UnityEngine;

public class FOWRevealer : MonoBehaviour
{
    // x inner, y outer sight radius in world units (one unit per tile).
    public Vector2 range = new Vector2(0f, 8f);
}
