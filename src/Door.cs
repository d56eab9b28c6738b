/*
 * Shows or hides a door: ACTIVE makes the sprite opaque and enables its collider, and any other
 * state makes it transparent and non-solid. A door sound plays on every change except to NEVER, so
 * the initial hidden setup is silent.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    RoomManager roomManager;

    // Start is called before the first frame update
    void Start()
    {
        roomManager = transform.parent.GetComponent<RoomManager>();
    }

    public void changeState(string newState)
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        Color tmp = renderer.color;
        BoxCollider2D col = GetComponent<BoxCollider2D>();
        if (newState == "ACTIVE")
        {
            tmp.a = 1f;
            col.enabled = true;
        }
        else
        {
            tmp.a = 0f;
            col.enabled = false;
        }
        renderer.color = tmp;

        if (newState != "NEVER")
            SoundManager.Instance.playSound(SoundManager.Sound.door, transform.position);
    }
}
