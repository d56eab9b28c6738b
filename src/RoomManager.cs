/*
 * Drives one room through the string states NEVER, ACTIVE, IDLE and INACTIVE, passing each change
 * on to its Filter's Activator, doors, lights, BattleGround and the player's fighting flag. Start
 * registers the room and its Corridor children with RoomTemplates, which feeds the dungeon
 * generator. Corridor calls getCorridorOffset and getArea while placing rooms. After spawnExit,
 * Update watches the player and moves to the next floor once the player reaches the exit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class RoomManager : MonoBehaviour
{
    Transform filter;
    Transform field;
    [SerializeField]
    Tile exitTile;
    Tile exitMinimapTile;
    List<GameObject> doors;
    List<GameObject> lights;
    string state;
    Activator activator;
    BattleGround battleGround;
    Transform player;
    Vector2 playerPos;
    Vector2 exitPos;
    bool hasExit;
    bool isEntry;
    bool exiting;
    LevelInfo levelInfo;
    RoomTemplates template;

    void Awake()
    {
        isEntry = false;
        exiting = false;
        state = "NEVER";
        filter = transform.Find("Filter");
        field = transform.Find("BattleGround");
        activator = filter.GetComponent<Activator>();
        if (field != null)
            battleGround = field.GetComponent<BattleGround>();
        doors = new List<GameObject>();
        lights = new List<GameObject>();
        // Collects direct children by tag; lights start off and are switched on only by the state
        // changes or setEntry.
        foreach (Transform child in transform)
        {
            if (child.tag == "Door")
                doors.Add(child.gameObject);
            else if (child.tag == "Light")
                lights.Add(child.gameObject);
        }
        foreach (GameObject light in lights)
            light.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Replays the current state. A fresh room is NEVER, so its doors get NEVER and hide
        // silently. An entry room, which setEntry turned IDLE before Start ran, only updates its
        // Activator.
        changeState(state);
        player = GameObject.FindGameObjectWithTag("Player").transform;
        template = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();
        template.addRoom(gameObject);
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        hasExit = false;
        addCorridors();
    }

    // Update is called once per frame
    void Update()
    {
        playerPos = player.position;
        if (hasExit)
        {
            // Holds within 1 unit of exitPos shifted half a tile on both axes; exiting keeps
            // nextFloor to one call.
            if ((playerPos - exitPos + new Vector2(-0.5f, -0.5f)).magnitude < 1 && !exiting)
            {
                exiting = true;
                levelInfo.nextFloor();
            }
        }
    }
    /// <summary>
    /// Accepted moves are NEVER to ACTIVE for non-entry rooms, ACTIVE to IDLE, INACTIVE to IDLE,
    /// and IDLE to any other state; other requests are ignored. Repeating the current state only
    /// refreshes the Activator, plus the doors while the room is in NEVER.
    /// </summary>
    public void changeState(string newState)
    {
        if (state == newState) //initially never or inactive
        {
            activator.changeState(newState);
            if (state == "NEVER") //only door change state
            {
                foreach (GameObject door in doors)
                {
                    if (door != null) 
                        door.GetComponent<Door>().changeState(newState);
                }
            }
        }
        else if (state == "ACTIVE") //handles the state change from active -> idle (player clear all enemy)
        {
            //never -> active -> idle -> active -> idle(again impossible, since battleground will keep inactive)
            if (newState == "IDLE")
            {
                // Releases the player and opens the doors, since any non-ACTIVE door state turns
                // its collider off.
                player.GetComponent<PlayerController>().setIsFighting(false);
                activator.changeState(newState);
                foreach (GameObject door in doors)
                {
                    if (door != null)
                        door.GetComponent<Door>().changeState(newState);
                }
                
                state = newState;
            }
        }
        else if (state == "IDLE") //handles the state change from idle -> inactive (player go into combat or leave the room)
        {
            //active -> idle -> inactive (leave the room) -> idle (impossible!)
            activator.changeState(newState);
            state = newState;
            if (newState == "INACTIVE")
            {
                foreach (GameObject light in lights)
                    light.SetActive(false);
                battleGround.changeState(newState);
            }
        }
        else if (state == "NEVER") //handles the state change from never -> active (player trigger combat)
        {
            //never -> active -> idle -> active
            if (newState == "ACTIVE" && !isEntry)
            {
                // Starting combat makes the doors solid, lights the room and rebuilds the
                // pathfinding grid from this room's Minimap tilemap.
                player.GetComponent<PlayerController>().setIsFighting(true);
                activator.changeState(newState);
                state = newState;
                //battleGround change state
                battleGround.changeState(newState);
                foreach (GameObject door in doors)
                {
                    if (door != null)
                        door.GetComponent<Door>().changeState(newState);
                }
                foreach (GameObject light in lights)
                    light.SetActive(true);
                Pathfinding.Instance.generateArray(transform.Find("Minimap").GetComponent<Tilemap>());
            }
        }

        else if (state == "INACTIVE") //handle when player re-enter the room
        {
            //never -> active -> idle -> inactive  -> idle(impossible!)
            if (newState == "IDLE")
            {
                activator.changeState(newState);
                state = newState;
                foreach (GameObject light in lights)
                    light.SetActive(true);
                battleGround.changeState(newState);
            }
        }
    }

    void addCorridors()
    { 
        foreach (Transform child in transform)
        {
            if (child.tag == "Corridor")
                template.addCorridor(child.gameObject);
        }
    }
    
    /// <summary>
    /// Returns the negated local position of the first Corridor child facing opposite to direction,
    /// so adding it to the room's position puts that child where the calling corridor ended.
    /// Returns zero if no child matches.
    /// </summary>
    public Vector3 getCorridorOffset(int direction)
    {
        foreach (Transform child in transform)
        {
            if (child.tag == "Corridor" && Mathf.Abs(child.GetComponent<Corridor>().getDirection() - direction) == 2)
                return -child.localPosition;
        }
        return new Vector3(0, 0, 0);
    }
    public Vector2[] getArea()
    {
        return activator.getArea();
    }

    public void spawnExit()
    {
        // Repeat calls are ignored, so a room picked twice still gets one exit.
        if (hasExit)
            return;
        exitMinimapTile = levelInfo.getExitMinimapTile();
        exitPos = battleGround.spawnExit(exitTile, exitMinimapTile); //Assigned
        Debug.Log(exitPos);
        hasExit = true;
    }

    public void setEntry()
    {
        // The entry room starts IDLE and lit instead of NEVER, and isEntry blocks the NEVER to
        // ACTIVE move.
        isEntry = true;
        state = "IDLE";
        foreach (GameObject light in lights)
            light.SetActive(true);
    }

    public bool getIsEntry()
    {
        return isEntry;
    }
    
    public string getState()
    {
        return state;
    }
}
