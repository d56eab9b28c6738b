using UnityEngine;

public class Minimap : MonoBehaviour
{
    [SerializeField] public Transform player;

    // Update is called once per frame
    void Update()
    {
        // Follows the player in x and y but keeps its own depth, so the camera stays in front.
        Vector3 newPosition = player.position;
        newPosition.z = transform.position.z;
        transform.position = newPosition;
    }
}
