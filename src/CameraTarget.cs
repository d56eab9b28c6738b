/*
 * Places the camera target at the midpoint between the player and the mouse's world position,
 * clamped on each axis to within threshold of the player.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
    public Camera cam;
    public Transform player;
    public float threshold;
   
    // Update is called once per frame
    void Update()
    {
        Vector3 mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        // With the player at (0,0), the mouse at (10,2) and a threshold of 3, the midpoint (5,1)
        // is clamped to (3,1). Z is averaged but not clamped.
        Vector3 aimDir = (player.position + mousePos) / 2f;
        aimDir.x = Mathf.Clamp(aimDir.x, player.position.x - threshold, player.position.x + threshold);
        aimDir.y = Mathf.Clamp(aimDir.y, player.position.y - threshold, player.position.y + threshold);
        transform.position = aimDir;
    }

    public void setThreshold(float newThreshold)
    {
        threshold = newThreshold;
    }
}
