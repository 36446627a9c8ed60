using UnityEngine;

/// <summary>
/// Floating text shown above a target for about 1.6 seconds, then parked far off screen.
/// </summary>
public class StatusFaceCamera : MonoBehaviour 
{
    public Camera cameraToLookAt;
    public GameObject target;
    public string status;

    bool targetWasNull;
    float nonNullTimeStamp;

    TextMesh textMesh;

    void Start()
    {
        status = "TEST";
        target = null;
        targetWasNull = true;

        // Find the text mesh once here instead of in Update(), where it was not reliably found.
        textMesh = GameObject.Find("StatusEffectFloater").GetComponent<TextMesh>();
    }

    void Update()
    {
        if(target != null)
        {
            // Set the status string to the gound text.
            textMesh.text = status;

            // rotate to face the opposite direction
            Vector3 direction = cameraToLookAt.transform.position - transform.position;
            // Removing x and z makes it look at a point level with the camera, so only the pitch
            // follows the camera.
            direction.x = direction.z = 0;
            transform.LookAt(cameraToLookAt.transform.position - direction);
            // Tilts and flips it so the text faces the camera instead of reading backwards.
            transform.Rotate(45.0f, 180.0f, 0.0f);
        }

        // Setting target starts the timer; a new target set while one is showing keeps the old
        // start time.
        if(target != null)
        {
            // The timer part of the code yo.
            if(targetWasNull == true)
            {
                // Record the fixedTime timestamp |nonNullTimeStamp| into a variable.
                nonNullTimeStamp = Time.fixedTime;

                // Remember the target was no longer null last frame. (to fix the timer issue eh).
                targetWasNull = false;

                // Assign the text to the dialogue string variable.
                textMesh.text = status;
            }
            else if(targetWasNull == false && (Time.fixedTime - nonNullTimeStamp) > 1.6f)
            {
                // Timer has ended, set target to null, move the floater out of sight and return.
                target = null;
                targetWasNull = true;
                // Parked out of sight instead of disabled, so Update keeps running.
                transform.position = new Vector3(0.0f, 99999.9f, 0.0f);
                return;
            }

            // Speed of the floater going up.
            float targetFloaterSpeed = 2.0f;

            // Step size is equal to speed times frame time.
            float step = targetFloaterSpeed * Time.deltaTime;

            // The floater moves up in the y direction by 1.1f up and towards the destination. Keeps going til it's copasetic.
            transform.position = Vector3.MoveTowards(transform.position, target.transform.position + new Vector3(0, 1.1f, 0), step);
        }
    }
}
