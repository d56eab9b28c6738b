/*
 * Links a room or corridor to the player's position. A trigger on a child of that room or corridor
 * tells the parent's Corridor or RoomManager, by state name, when the player enters or leaves.
 * changeState turns a state name into a fade of this sprite's alpha, and the parent's minimap
 * tilemap fades the opposite way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Activator : MonoBehaviour
{
    private GameObject[] doors;
    private RoomManager roomManager;
    private Corridor corridor;
    private Tilemap minimap;
    private string type;
    void Awake() {
        // The parent's tag decides the owner once. Only "Corridor" uses a Corridor, and any other
        // tag expects a RoomManager on the parent.
        type = transform.parent.tag;
        if (type == "Corridor") {
            corridor = transform.parent.GetComponent<Corridor>();
        } else {
            roomManager = transform.parent.GetComponent<RoomManager>();
        }
        
        minimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if(collision.gameObject.tag == "Player") {
            if (type == "Corridor") {
                corridor.changeState("IDLE");
            } else {
                // On entry, a room moves to IDLE only from INACTIVE, so a room in any other state
                // keeps it. A corridor always goes to IDLE.
                if(roomManager.getState() == "INACTIVE") {
                    roomManager.changeState("IDLE");
                }
            }
            
        }
    }

    void OnTriggerExit2D(Collider2D collision) {
        if(collision.gameObject.tag == "Player") {
            if(type == "Corridor") {
                corridor.changeState("INACTIVE");
            } else {
                roomManager.changeState("INACTIVE");
            }
        }
        else if(collision.gameObject.tag == "Projectile") {
            // A projectile that leaves the area is deactivated, not destroyed.
            collision.gameObject.SetActive(false);
        }
    }

    public void changeState(string newState) {
        // A fade still running gives way to the new one.
        StopAllCoroutines();
        // Alpha targets and speeds, in alpha per second: ACTIVE and IDLE clear to 0 at 5, which
        // takes about 0.2 s from 1. NEVER covers to 1 at 5, and INACTIVE dims to 0.3 at 0.5. Any
        // other name only stops the running fade.
        if(newState == "ACTIVE" || newState == "IDLE") {
            StartCoroutine(fade(0f, 5f));
        } else if(newState == "NEVER") {
            StartCoroutine(fade(1f, 5f));
        } else if(newState == "INACTIVE") {
            StartCoroutine(fade(0.3f, 0.5f));
        }
    }

    public Vector2[] getArea() {
        // The trigger's box is sized from localScale and widened by 1 on every side. Position (10,
        // 5) with scale (6, 4) gives (6, 8) and (14, 2).
        Vector2 topLeft = new Vector2(transform.position.x - transform.localScale.x/2 - 1, transform.position.y + transform.localScale.y/2 + 1);
        Vector2 bottomRight = new Vector2(transform.position.x + transform.localScale.x/2 + 1, transform.position.y - transform.localScale.y/2 - 1);
        return new Vector2[] {topLeft, bottomRight};
    }

    private IEnumerator fade(float alpha, float fadeSpeed) {
        SpriteRenderer filter = GetComponent<SpriteRenderer>();
        Color newColor = filter.color;
        Color minimapColor = minimap.color;
   
        // Alpha is clamped so it cannot pass the target, and the loop ends within 0.1 of it. The
        // lines after the loop then snap both alphas to exact values.
        while (Mathf.Abs(newColor.a - alpha) > 0.1f)
        {
            if(newColor.a >= alpha) {
                newColor.a = Mathf.Max(newColor.a - fadeSpeed*Time.deltaTime, alpha);
                filter.color = newColor;
                minimapColor.a = 1f - newColor.a;
                minimap.color = minimapColor;
            } else {
                newColor.a = Mathf.Min(newColor.a + fadeSpeed*Time.deltaTime, alpha);
                filter.color = newColor;
                minimapColor.a = 1f - newColor.a;
                minimap.color = minimapColor;
            }
            yield return null;
        }

        newColor.a = alpha;
        minimapColor.a = 1f - alpha;
        filter.color = newColor;
        minimap.color = minimapColor;
    }
}
