/*
 * Carves a random winding corridor of floor and wall tiles out from a room's opening, then places
 * a random room template at its far end. The RoomTemplates queue calls spawnCorridor, which walks
 * the tiles and uses setWalls to edge each new cell. It then asks spawnRoom to place the room and
 * test it for overlap; a failed test wipes the tiles and retries up to ten times. On success the
 * Filter child is stretched over the corridor; on failure, or when the room cap is already
 * reached, setBarrier seals the opening and removes the nearby door. Start must run first, since
 * it fetches the tiles, level info and Activator that spawnCorridor uses.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class Corridor : MonoBehaviour
{
    /// <summary>
    /// Walking direction coded 0–3: a 0 step moves x by -1, 1 moves y by +1, 2 moves x by +1 and 3
    /// moves y by -1. Values that differ by 2 count as opposite, both here and in
    /// RoomManager.getCorridorOffset.
    /// </summary>
    public int startDir;
    Vector2 currPos;
    Tile wall;
    Tile minimapTile;
    Tile floor;
    GameObject grid;
    RoomTemplates templates;
    Tilemap tiles;
    Tilemap minimap;
    LevelInfo levelInfo;
    /// <summary>
    /// Direction and world position at the end of the walk; spawnRoom reads both, so they are set
    /// before it is called.
    /// </summary>
    int finalDir;
    Vector2 finalPos;

    Transform filter;
    Activator activator;
    /// <summary>
    /// Set after one successful build, so a second spawnCorridor call returns at once.
    /// </summary>
    bool spawned;

    // Start is called before the first frame update
    void Start()
    {
        templates = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        wall = levelInfo.getWallTile();
        floor = RoomTemplates.Instance.floorTile;
        minimapTile = levelInfo.getMinimapTile();
        filter = transform.Find("Filter");
        activator = filter.GetComponent<Activator>();
        changeState("NEVER");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void changeState(string state)
    {
        activator.changeState(state);
    }
    /// <summary>
    /// Walls each neighbour of tilePos that is neither corridor floor nor covered by a tile of the
    /// parent room, and marks it on the minimap. With currDir -1 all four neighbours are checked;
    /// with a direction only the two sides across the travel are checked, so the cell ahead of the
    /// last tile stays open for the room. Needs tiles and minimap, which spawnCorridor assigns.
    /// </summary>
    void setWalls(Vector3Int tilePos, int currDir = -1)
    {
        int[,] directions;
        if (currDir == -1)
            directions = new int[,]{{1, 0}, {-1, 0}, {0, 1}, {0, -1}};
        else if (currDir == 1 || currDir == 3)
            directions = new int[,]{{1, 0}, {-1, 0}};
        else
            directions = new int[,]{{0, 1}, {0, -1}};

        for (int i = 0; i < directions.GetLength(0); i++)
        {
            bool isWall = true;
            Vector3Int pos = tilePos;
            pos.x += directions[i, 0];
            pos.y += directions[i, 1];
            //Checking for Corridor Collision
            Tilemap roomTiles = transform.parent.GetComponent<Tilemap>();
            // Floor is matched by tile name, not by reference; a parent-room tile is looked up
            // through world coordinates because the two tilemaps sit on different transforms.
            Tile groundTile = tiles.GetTile<Tile>(pos);
            if (groundTile != null && groundTile.name == RoomTemplates.Instance.floorTile.name)
                isWall = false;
            else if (roomTiles.GetTile<Tile>(roomTiles.WorldToCell(tiles.CellToWorld(pos))) != null)
                isWall = false;

            if (isWall)
            {
                minimap.SetTile(pos, minimapTile); 
                // An east neighbour gets the L piece, or it becomes the UL or DL corner when a U
                // or D piece from an earlier cell is already there, so the walls of a turning
                // corridor join. The other three branches do the same for west, north and south.
                if (directions[i, 0] == 1) //EAST NEED WEST WALL
                {
                    if (groundTile == null)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileL);
                    else if (groundTile.name == RoomTemplates.Instance.wallTileU.name)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileUL);
                    else if (groundTile.name == RoomTemplates.Instance.wallTileD.name)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileDL);
                    else
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileL);
                }
                else if (directions[i, 0] == -1)
                {
                    if (groundTile == null)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileR);
                    else if (groundTile.name == RoomTemplates.Instance.wallTileU.name)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileUR);
                    else if (groundTile.name == RoomTemplates.Instance.wallTileD.name)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileDR);
                    else
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileR);
                }
                else if (directions[i, 1] == 1)
                {
                    if (groundTile == null)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileD);
                    else if (groundTile.name == RoomTemplates.Instance.wallTileR.name)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileDR);
                    else if (groundTile.name == RoomTemplates.Instance.wallTileL.name)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileDL);
                    else
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileD);
                }
                else
                {
                    if (groundTile == null)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileU);
                    else if (groundTile.name == RoomTemplates.Instance.wallTileR.name)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileUR);
                    else if (groundTile.name == RoomTemplates.Instance.wallTileL.name)
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileUL);
                    else
                        tiles.SetTile(pos, RoomTemplates.Instance.wallTileU);
                }
            }
        }
    }


    /// <summary>
    /// Picks a random template by finalDir (2 left, 0 right, 3 up, otherwise down), places it at
    /// finalPos under the Grid and sets z to 0. It then shifts the room so that its corridor child
    /// facing back along finalDir lands on finalPos. It returns false and destroys the room when
    /// its area overlaps more than one collider named Filter; a single one is tolerated.
    /// </summary>
    bool spawnRoom()
    {
        int rand;
        GameObject furthestRoom;
        if (finalDir == 2)
        {
            rand = Random.Range(0, templates.left.Length);
            furthestRoom = Instantiate(templates.left[rand], finalPos, templates.left[rand].transform.rotation);
        }
        else if (finalDir == 0)
        {
            rand = Random.Range(0, templates.right.Length);
            furthestRoom = Instantiate(templates.right[rand], finalPos, templates.right[rand].transform.rotation);
        }
        else if (finalDir == 3)
        {
            rand = Random.Range(0, templates.up.Length);
            furthestRoom = Instantiate(templates.up[rand], finalPos, templates.up[rand].transform.rotation);
        } 
        else
        {
            rand = Random.Range(0, templates.down.Length);
            furthestRoom = Instantiate(templates.down[rand], finalPos, templates.down[rand].transform.rotation);
        }
        furthestRoom.transform.SetParent(grid.transform);
        furthestRoom.transform.position = new Vector3(furthestRoom.transform.position.x, furthestRoom.transform.position.y, 0);

        //Checks for Collisions with Rooms
        furthestRoom.transform.position += furthestRoom.GetComponent<RoomManager>().getCorridorOffset(finalDir);
        bool isFilter = false;
        Vector2[] corners = furthestRoom.GetComponent<RoomManager>().getArea();
        foreach (Collider2D collider in Physics2D.OverlapAreaAll(corners[0], corners[1]))
        {
            if (collider.name == "Filter")
            {
                if (isFilter)
                {
                    // Switched off at once, so a later try in this frame does not meet its Filter.
                    furthestRoom.SetActive(false);
                    Destroy(furthestRoom);
                    return false;
                }
                else
                    isFilter = true;
            }
        }

        if (furthestRoom == null)
            return false;

        return true;
    }

    /// <summary>
    /// Each attempt restarts at the corridor's own cell, walks 4 to 9 steps and calls spawnRoom.
    /// When the maximum room count is already reached, the loop runs zero times, success stays
    /// false and the opening is sealed.
    /// </summary>
    public void spawnCorridor()
    {
        //Failsafe against spawning multiple spawners in the same area (we do not want multiple børs)
        if (!checkArea() || spawned)
            return;

        //Assigns parent references
        grid = GameObject.Find("Grid");
        currPos = transform.position;
        tiles = GetComponent<Tilemap>();
        minimap = transform.Find("Minimap").GetComponent<Tilemap>();
        // Cells are treated as unit offsets from this object's position: finalPos and the filter
        // position add them straight to it.
        Vector3Int newTilePos = tiles.WorldToCell(new Vector3(currPos.x, currPos.y, 0));
        int prevDir = startDir;

        int retryCount;
        bool success;
        if (levelInfo.getMaxRoomsReached()) {
            success = false;
            retryCount = 0;
        }
        else {
            retryCount = 10;
            success = true;
        }
        for (int i = 0; i < retryCount; i++)
        {
            if (success && i != 0)
                break;
            //Array of ints which contain the minimum and maximum x and y values for tiles in this corridor
            //These values are eventually used to build a Collider2D object which covers the corridor
            int[] mappingArea = new int[]{-1, 1, -1, 1}; //xMin, xMax, yMin, yMax
            
            //Corridor Spawning Random Parameters
            success = true;
            newTilePos = tiles.WorldToCell(new Vector3(currPos.x, currPos.y, 0));
            // Integer Random.Range excludes its max, so this gives 4 to 9 steps.
            int totalWalkingSteps = Random.Range(4, 10);
            tiles.SetTile(newTilePos, floor);
            setWalls(newTilePos, -1);

            for (int j = 0; j < totalWalkingSteps; j++)
            {
                // Values 4 and 5 become startDir, so startDir is drawn 3 times in 6. Reversals
                // against startDir or the previous step are replaced, the first two steps follow
                // startDir, and the last three repeat the previous direction. Example: with 4
                // steps, every step ends up as startDir, giving a straight corridor.
                int choice = Random.Range(0, 6);
                if (choice > 3)
                    choice = startDir;
                if (Mathf.Abs(choice - startDir) == 2) //Stops backwalking 
                    choice = startDir;
                else if (Mathf.Abs(choice - prevDir) == 2) //Stops backwalking
                    choice = prevDir;
                if (j <= 1) //First step have to be in the right direction dammit
                    choice = startDir;
                if (j >= totalWalkingSteps - 3) //Last steps are to be the preferred direction (tunes off dangerous infinite loop)
                    choice = prevDir;
                //IDs go CWISE, RIGHT UP LEFT DOWN         = 0 1 2 3  
                switch (choice)
                {
                    case 0:
                        newTilePos.x -= 1;
                        break;
                    case 1:
                        newTilePos.y += 1;
                        break;
                    case 2:
                        newTilePos.x += 1;
                        break;
                    case 3:
                        newTilePos.y -= 1;
                        break;
                }

                prevDir = choice; //Gets altered in the above switch statement, which is why this is not implemented in the top if statement
                
                //Don't spawn more tiles if corridor is unable to connect to new room (or if everything down the line is blocked)
                if (!success)
                    break;
                
                //Spawn Corridor Tiles
                tiles.SetTile(newTilePos, floor);
                minimap.SetTile(newTilePos, null); 
                // Only the last tile passes its direction, so setWalls leaves its front open.
                if (j == totalWalkingSteps - 1)
                    setWalls(newTilePos, prevDir);
                else
                    setWalls(newTilePos, -1);
                //If the tile is in a new coordinate area, save it
                if (newTilePos.x + 1 > mappingArea[1])
                    mappingArea[1] = newTilePos.x + 1;
                else if (newTilePos.x - 1 < mappingArea[0])
                    mappingArea[0] = newTilePos.x - 1;
                // The bounds keep a one-cell margin around every floor cell, which covers the side
                // walls; the initial {-1,1,-1,1} is that margin around the start cell.
                if (newTilePos.y + 1 > mappingArea[3])
                    mappingArea[3] = newTilePos.y + 1;
                else if (newTilePos.y - 1 < mappingArea[2])
                    mappingArea[2] = newTilePos.y - 1;
            }
            if (success)
            {
                finalDir = prevDir;
                finalPos = new Vector2(transform.position.x + newTilePos.x, transform.position.y + newTilePos.y);
            }
            success = spawnRoom();
            if (success)
            {
                //Corrects for tile mistakes and creates an offset for the collider
                mappingArea[1] += 1;
                mappingArea[3] += 1;
                // After the +1 on both maxima, the size is max minus min. Each end is then trimmed
                // by one cell and shifted half a cell. Example: startDir 2 with four straight
                // steps gives floor at x 0–4, y 0, and bounds x -1..5 and y -1..1. That makes a 7
                // by 3 size; both trims reduce the width to 5, and their half-cell shifts cancel.
                // The filter ends up 5 by 3, centred at (2.5, 0.5) from currPos, covering floor
                // cells 0–4 and both side walls.
                Vector2 scaleChange = new Vector2(mappingArea[1] - mappingArea[0], mappingArea[3] - mappingArea[2]);
                Vector2 posChange = new Vector2(0, 0);
                if (startDir == 0)
                {
                    scaleChange.x -= 1;
                    posChange.x -= 0.5f;
                }
                else if (startDir == 1)
                {
                    scaleChange.y -= 1;
                    posChange.y += 0.5f;
                }
                else if (startDir == 2)
                {
                    scaleChange.x -= 1;
                    posChange.x += 0.5f;
                }
                else
                {
                    scaleChange.y -= 1;
                    posChange.y -= 0.5f;
                }
                if (finalDir == 0)
                {
                    scaleChange.x -= 1;
                    posChange.x += 0.5f;
                }          
                else if (finalDir == 1)
                {
                    scaleChange.y -= 1;
                    posChange.y -= 0.5f;
                }
                else if (finalDir == 2)
                {
                    scaleChange.x -= 1;
                    posChange.x -= 0.5f;
                }
                else
                {
                    scaleChange.y -= 1;
                    posChange.y += 0.5f;
                }

                //Spawns filter to cover corridor
                filter.localScale = scaleChange;
                filter.position = (new Vector2(mappingArea[1], mappingArea[3]) + new Vector2(mappingArea[0], mappingArea[2])) / 2 + currPos + posChange;

                break;
            }
            else
            {
                // Clears the failed walk, so the next attempt starts on empty maps.
                tiles.ClearAllTiles();
                minimap.ClearAllTiles();
            }
        }

        //Sets walls on end of a broken corridor (the "Else" statement "Fills in" these walls)
        if (!success)
        {
            setBarrier();
            activator.changeState("INACTIVE"); //Sets Whole Corridor to nothing (it has broken and failed to spawn)
        }   
        else
            spawned = true;
    }

    /// <summary>
    /// Puts a wall one cell behind the start, against the startDir step (startDir 0 walks x -1, so
    /// the wall goes at x +1), and marks it on the parent's Minimap via world coordinates. It then
    /// destroys only the first parent child tagged Door within 3 units; if none is that close, no
    /// door is removed.
    /// </summary>
    void setBarrier()
    {
        Vector3Int pos = new Vector3Int(0, 0, 0);
        if (startDir == 0)
            pos.x += 1;
        else if (startDir == 1)
            pos.y -= 1;
        else if (startDir == 2)
            pos.x -= 1;
        else
            pos.y += 1;
        tiles.SetTile(pos, wall);
        Tilemap tmap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        tmap.SetTile(tmap.WorldToCell(tiles.CellToWorld(pos)), minimapTile);

        //Destroys door which is associated with corridor
        foreach (Transform child in transform.parent)
        {
            if (child.gameObject.tag == "Door")
            {
                if ((child.transform.position - transform.position).magnitude < 3)
                {
                    Destroy(child.gameObject);
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Any collider tagged Corridor within 5 units destroys this corridor, so crowded openings
    /// yield one corridor. Unity destroys objects at the end of the frame, which is why the caller
    /// returns straight away.
    /// </summary>
    bool checkArea()
    {
        foreach (Collider2D collision in Physics2D.OverlapCircleAll(transform.position, 5f))
        {
            if (collision != null && collision.gameObject.tag == "Corridor")
            {
                Destroy(gameObject);
                return false;
            }
        }
        return true;
    }

    public int getDirection()
    {
        return startDir;
    }

}
