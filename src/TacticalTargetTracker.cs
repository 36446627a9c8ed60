using UnityEngine;

public class TacticalTargetTracker : MonoBehaviour {

    public Transform target;

    public Camera mainCamera;

    public int xOffset;
    public int yOffset;

    private float offsetMultiplier;

    private Vector3 targetPositionOffset;

    private void Start() {
        offsetMultiplier = 60.0f;
        targetPositionOffset = new Vector3(0.0f, 30.0f, 0.0f);
    }

    void Update () {
        if(target) {
            // The target's screen point is raised by 30 pixels.
            Vector3 targetOrigin = Camera.main.WorldToScreenPoint(target.position) + targetPositionOffset; // WORLD space is relative to the camera, not the canvas. CANVAS space takes this same point and corrects the position.
            // Each offset unit is 60 pixels: xOffset 2 puts the button 120 px to the right of the
            // raised point.
            transform.position = targetOrigin + new Vector3(xOffset * offsetMultiplier, yOffset * offsetMultiplier, 0.0f);
        }
	}
}
