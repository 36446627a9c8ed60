using UnityEngine;

// Camera image effect (squiggly-line distortion). Purely visual: it keeps its state only, and
// renders nothing here.
public class OldTimeySquigglyLineMonitorDoohickeys : MonoBehaviour
{
    public bool highMarines;

    public void SetHighMarines()
    {
        highMarines = true;
    }
}
