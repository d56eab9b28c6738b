/*
 * Holds the tile and room-prefab sets and runs level generation. On a normal floor, Start places a
 * random starting room, marks it as the entry and starts spawnDungeon. spawnDungeon drains a
 * first-in, first-out queue of corridors that rooms register on Start; each corridor may add a
 * room whose corridors join the queue. When the queue empties, exits go into random rooms. A boss
 * floor gets only boss[0], with no generation pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class RoomTemplates : MonoBehaviour
{
    public static RoomTemplates Instance;
    [field: SerializeField]
    public Tile wallTileL { get; private set; }
    [field: SerializeField]
    public Tile wallTileR { get; private set; }
    [field: SerializeField]
    public Tile wallTileU { get; private set; }
    [field: SerializeField]
    public Tile wallTileD { get; private set; }
    [field: SerializeField]
    public Tile wallTileUR { get; private set; }
    [field: SerializeField]
    public Tile wallTileUL { get; private set; }
    [field: SerializeField]
    public Tile wallTileDL { get; private set; }
    [field: SerializeField]
    public Tile wallTileDR { get; private set; }
    [field: SerializeField]
    public Tile floorTile { get; private set; }
    [field: SerializeField]
    public Tile minimapTile { get; private set; }
    public GameObject[] left;
    public GameObject[] right;
    public GameObject[] up;
    public GameObject[] down;
    public GameObject[] boss;
    public GameObject[] starting;


    public GameObject grid;

    public List<GameObject> rooms;
    public List<GameObject> corridors;
    LevelInfo levelInfo;
    int rand;

    void Awake()
    {
        // Set in Awake so that Corridor and others can read Instance in their Start.
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {        
        rooms = new List<GameObject>();
        levelInfo = LevelInfo.Instance;
        if (!levelInfo.onBossFloor())
        {
            rand = Random.Range(0, starting.Length);
            GameObject startingRoom = Instantiate(starting[rand], transform.position, Quaternion.identity);
            startingRoom.transform.SetParent(grid.transform);
            startingRoom.GetComponent<RoomManager>().setEntry();
            StartCoroutine(spawnDungeon(0.1f));
        }
        else
        {
            GameObject bossRoom = Instantiate(boss[0], transform.position, Quaternion.identity);
            bossRoom.transform.SetParent(grid.transform);

        }
    }
    public void addRoom(GameObject room)
    {
        rooms.Add(room);
        // Recomputed on every registration, so the flag turns on once the count reaches the floor
        // maximum; Corridor checks it before building.
        if (rooms.Count >= levelInfo.getMaxRooms())
            levelInfo.setMaxRoomsReached(true);
        else
            levelInfo.setMaxRoomsReached(false);
    }
    public void addCorridor(GameObject corridor)
    {
        corridors.Add(corridor);
    }
    void spawnExit()
    {
        // Example: 13 rooms gives 13/6 = 2 and Range(1, 4), so 1 to 3 picks. Indices run from 1 to
        // Count-1, and a repeated pick adds no exit.
        int numExits = Random.Range(1, 2 + rooms.Count/6);
        for (int i = 0; i < numExits; i++)
        {
            rand = Random.Range(1, rooms.Count);
            rooms[rand].GetComponent<RoomManager>().spawnExit();
        }
    }
    IEnumerator spawnDungeon(float delay)
    {
        yield return new WaitForSeconds(delay);
        while (corridors.Count != 0)
        {
            GameObject corridor = corridors[0];
            corridors.RemoveAt(0);
            corridor.GetComponent<Corridor>().spawnCorridor();
            // The wait lets newly placed rooms run Start and queue their corridors before the
            // queue is checked again.
            yield return new WaitForSeconds(delay);
        }
        spawnExit();
    }
}
