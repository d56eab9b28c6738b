/*
 * Acts as a spawn point: 0.1 seconds after Start it places a corridor prefab at its own position
 * under the Grid. It removes itself after one second, or sooner if it touches a Spawn Point
 * trigger.
 */
using UnityEngine;

public class RoomSpawner : MonoBehaviour
{
    public int direction; // 1 --> right, 2 --> left, 3 --> up, 4 --> down
    private int rand;
    float delay;
    RoomTemplates templates;
    [SerializeField]
    public GameObject corridorPrefab;
    GameObject grid;

    // Start is called before the first frame update
    void Start()
    {
        delay = 1f;
        // The one-second destroy does not cancel the earlier 0.1 s Invoke, which fires first.
        Destroy(gameObject, delay);
        templates = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();
        grid = GameObject.Find("Grid");
        Invoke("spawnCorridor", 0.1f);
    }

    void spawnCorridor()
    {

        GameObject corridor = Instantiate(corridorPrefab, transform.position, Quaternion.identity);
        corridor.transform.SetParent(grid.transform);
        corridor.transform.position = new Vector3(corridor.transform.position.x, corridor.transform.position.y, 0);
    }
    /// <summary>
    /// Picks a random template by direction (2 left, 1 right, 4 up, anything else down), places it
    /// here under the Grid and sets z to 0.
    /// </summary>
    void Spawn()
    {
       GameObject tmp;
       if (direction == 2)
        {
            rand = Random.Range(0, templates.left.Length);
            tmp = Instantiate(templates.left[rand], transform.position, templates.left[rand].transform.rotation);
        }
        else if (direction == 1)
        {
            rand = Random.Range(0, templates.right.Length);
            tmp = Instantiate(templates.right[rand], transform.position, templates.right[rand].transform.rotation);
        }
        else if (direction == 4)
        {
            rand = Random.Range(0, templates.up.Length);
            tmp = Instantiate(templates.up[rand], transform.position, templates.up[rand].transform.rotation);
        }
        else
        {
            rand = Random.Range(0, templates.down.Length);
            tmp = Instantiate(templates.down[rand], transform.position, templates.down[rand].transform.rotation);
        }
        tmp.transform.SetParent(grid.transform);
        tmp.transform.position = new Vector3(tmp.transform.position.x, tmp.transform.position.y, 0);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Spawn Point")
            Destroy(gameObject);
    }
}
