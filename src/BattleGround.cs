/*
 * Fills a room's battle area with barrels, explosive barrels and enemies the first time the room
 * is set to ACTIVE. Start sizes the placement bounds and the spawn amounts from this object's
 * scale and the LevelInfo factors. Entering a room in state NEVER that is not the entry room locks
 * it down through the RoomManager. Destroyed objects are reported back through the remove methods,
 * and once the enemy list empties after the fight has started, the room returns to IDLE. spawnExit
 * places an exit tile on a floor cell of the room and of its minimap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Experimental.Rendering.Universal;

public class BattleGround : MonoBehaviour
{
    private RoomManager roomManager;
    private LevelInfo levelInfo;
    private Rigidbody2D player;

    [SerializeField]
    public GameObject barrelPrefab;
    [SerializeField]
    public GameObject explBarrelPrefab;

    private List<GameObject> barrels;
    private List<Vector2> barrelPos;
    /// <summary>
    /// Makes spawning happen only once, even if ACTIVE is set again.
    /// </summary>
    private bool generated;
    private int numBarrels;

    private List<GameObject> explBarrels;
    private List<Vector2> explBarrelPos;
    private int numExplBarrels;

    private float maxDifficulty;
    private List<GameObject> enemies;
    private List<Vector2> enemyPos;
    
    /// <summary>
    /// Makes clear be scheduled only once per battleground.
    /// </summary>
    private bool cleared;
    private bool started;

    // level tiles
    private Tile floorTile;
    private Tile wallTile;


    // bounds for entity placement
    float xMin;
    float xMax;
    float yMin;
    float yMax;

    void Awake() {
        cleared = false;
        started = false;
        generated = false;
        roomManager = transform.parent.GetComponent<RoomManager>();
    }

    void Start()
    {
        // The bounds are inset 2 units from each edge and use localPosition; the spawn methods
        // later add transform.position. For a scale x of 20 at local x 0, xMin is -8 and xMax is
        // 8.
        xMin = -transform.localScale.x/2 + transform.localPosition.x + 2;
        xMax = transform.localScale.x/2 + transform.localPosition.x - 2;
        yMin = -transform.localScale.y/2 + transform.localPosition.y + 2;
        yMax = transform.localScale.y/2 + transform.localPosition.y - 2;

        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>();
        floorTile = levelInfo.getFloorTile();
        wallTile = levelInfo.getWallTile();

        // barrels
        int maxBarrels = (int)((transform.localScale.x+transform.localScale.y-8)*levelInfo.getBarrelSpawnFactor());
        numBarrels = UnityEngine.Random.Range(0, maxBarrels);
        barrelPos = new List<Vector2>();
        barrels = new List<GameObject>();

        // explosive barrels
        int maxExplBarrels = (int)((transform.localScale.x+transform.localScale.y-8)*levelInfo.explBarrelSpawnFactor);
        numExplBarrels = UnityEngine.Random.Range(0, maxExplBarrels);
        explBarrelPos = new List<Vector2>();
        explBarrels = new List<GameObject>();

        // enemies
        maxDifficulty = Mathf.Pow((transform.localScale.x+transform.localScale.y)/40, 2) * levelInfo.getEnemySpawnFactor() * 100;
        enemies = new List<GameObject>();
        enemyPos = new List<Vector2>();
    }

    // Update is called once per frame
    void Update()
    {
        // Requiring started keeps the still-empty list from clearing the room before any enemies
        // exist. The list shrinks only through removeEnemy.
        if(!cleared && started && enemies.Count == 0) {
            cleared = true;
            // Invoke calls clear by name one second later, so renaming clear would break it.
            Invoke("clear", 1f);
        }
    }

    // clear the lockdown
    private void clear() {
        roomManager.changeState("IDLE");
    }

    void OnTriggerEnter2D(Collider2D collision) {
        // lockdown for battlegrounds
        if(collision.gameObject.tag == "Player" && roomManager.getState() == "NEVER" && !started && !roomManager.getIsEntry()) {
            roomManager.changeState("ACTIVE");
        }
    }

    // change state of activator
    public void changeState(string newState) {
        if(newState == "ACTIVE" && !started) {
            started = true;
        }
        // The spawn order matters. Explosive barrels keep their distance from the barrels already
        // placed, and enemies keep theirs from both barrel lists.
        if(newState == "ACTIVE" && !generated) {
            generated = true;
            // spawn entities in ground
            spawnBarrels();
            spawnExplBarrels();
            spawnEnemies();
        } 
        if(newState == "INACTIVE") {
            // turn off barrel lights
            foreach(GameObject barrel in barrels) {
                if(barrel != null) {
                    // The null checks skip barrels that are destroyed but still listed.
                    barrel.GetComponentInChildren(typeof(Light2D)).gameObject.SetActive(false);
                }
            }
        } else if(newState == "IDLE") {
            foreach(GameObject barrel in barrels) {
                if(barrel != null) {
                    // includeInactive must be true here, because INACTIVE switched the light's
                    // object off and it would not be found otherwise.
                    barrel.GetComponentInChildren(typeof(Light2D), true).gameObject.SetActive(true);
                }
            }
        }
    }

    public bool getStarted() {
        return started;
    }

    // spawn enemies on battleground
    private void spawnEnemies() {
        GameObject[] possEnemies = levelInfo.getEnemyPrefabs();

        // spawn enemy until cap is hit
        float spawned = 0f;
        int tries = 0;
        int maxTries = 100;
        // Each pick counts as a try, even when it is skipped, so at most 100 picks happen. With a
        // budget of 50 and difficulties 20 and 40, after 20 + 20 every pick exceeds the budget, so
        // the loop runs until the tries run out.
        while(spawned < maxDifficulty && tries < maxTries) {
            tries ++;
            // select enemy and check if below difficulty cap
            GameObject enemy = possEnemies[UnityEngine.Random.Range(0, possEnemies.Length)];
            float enemyDifficulty = enemy.GetComponent<Enemy>().Difficulty;
            if(enemyDifficulty+spawned > maxDifficulty) {
                continue;
            }

            // The difficulty is counted as soon as the enemy is chosen, before its position is
            // searched.
            spawned += enemyDifficulty;
            
            // find position not overlapping with other position, enemies, barrels, etc.
            bool validPos = false;
            int maxPosTries = 100;
            int posTries = 0;
            Vector2 pos = new Vector2(0, 0);
            while(!validPos && posTries < maxPosTries) {
                posTries ++;
                validPos = true;
                // generate position
                float xCoord = (int)UnityEngine.Random.Range(xMin+3, xMax-3) + transform.position.x;
                float yCoord = (int)UnityEngine.Random.Range(yMin+4, yMax-4) + transform.position.y;
                pos = new Vector2(xCoord, yCoord);
                pos += new Vector2(0.5f, 0.5f);

                Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
                // check if tile is empty
                Tile tile = tilemap.GetTile<Tile>(tilemap.WorldToCell(pos));
                if(tile == null) {
                    validPos = false;
                    continue;
                }
                // check if player is on tile
                if(pos == player.position) {
                    validPos = false;
                }
                // check if tile is hallway or tile is wall
                string name = tile.name;
                // A tile passes if it is the level's floor tile or its name starts with "floor".
                if(!(name == floorTile.name || name.Substring(0, 5) == "floor") ) {
                    validPos = false;
                }

                // A candidate closer than 1 unit to any placed enemy, barrel or explosive barrel
                // is rejected, and a new candidate is drawn, up to 100 per enemy.
                foreach(Vector2 p in enemyPos) {
                    if((pos - p).magnitude < 1) {
                        validPos = false;
                        break;
                    }
                }

                foreach(Vector2 p in barrelPos) {
                    if((pos - p).magnitude < 1) {
                        validPos = false;
                        break;
                    }
                }

                foreach(Vector2 p in explBarrelPos) {
                    if((pos - p).magnitude < 1) {
                        validPos = false;
                        break;
                    }
                }
                
            }
            enemyPos.Add(pos);
            GameObject e = Instantiate(enemy, pos, Quaternion.identity);
            enemies.Add(e);
            // As children of the battleground, the enemies go with it if it is moved or destroyed.
            e.transform.SetParent(transform);
        }
    }

    // spawn barrels that can be destroyed
    private void spawnBarrels() {
        for(int i = 0; i < numBarrels; i ++) {
            // find position for barrel
            bool validPos = false;
            int pMaxTries = 100;
            int pTries = 0;
            Vector2 pos = new Vector2(0, 0);
            while(!validPos && pTries < pMaxTries) {
                pTries ++;
                validPos = true;
                // generate position
                float xCoord = (int)UnityEngine.Random.Range(xMin, xMax) + transform.position.x;
                float yCoord = (int)UnityEngine.Random.Range(yMin, yMax) + transform.position.y;
                pos = new Vector2(xCoord, yCoord);

                Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
                // check if tile is empty
                Tile tile = tilemap.GetTile<Tile>(tilemap.WorldToCell(pos));
                if(tile == null) {
                    validPos = false;
                    continue;
                }
                // check if player is on tile
                if(pos == player.position) {
                    validPos = false;
                }
                // The cell-centre offset is added after the player check but before the spacing
                // check.
                pos += new Vector2(0.5f, 0.5f);
                // check if tile is hallway or tile is wall
                string name = tile.name;
                if(!(name == floorTile.name || name.Substring(0, 5) == "floor") ) {
                    validPos = false;
                }

                // Barrels spawn first, so they only keep their distance from one another.
                foreach(Vector2 p in barrelPos) {
                    if((pos - p).magnitude < 1) {
                        validPos = false;
                        break;
                    }
                }
            }
            barrelPos.Add(pos);
            GameObject b = Instantiate(barrelPrefab, pos, Quaternion.identity);
            barrels.Add(b);
            b.transform.SetParent(transform);
        }
    }

    // spawn barrels that explode
    private void spawnExplBarrels() {
        for(int i = 0; i < numExplBarrels; i ++) {
            // find position for barrel
            bool validPos = false;
            int pMaxTries = 100;
            int pTries = 0;
            Vector2 pos = new Vector2(0, 0);
            while(!validPos && pTries < pMaxTries) {
                pTries ++;
                validPos = true;
                // generate position
                float xCoord = (int)UnityEngine.Random.Range(xMin, xMax) + transform.position.x;
                float yCoord = (int)UnityEngine.Random.Range(yMin, yMax) + transform.position.y;
                pos = new Vector2(xCoord, yCoord);

                Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
                // check if tile is empty
                Tile tile = tilemap.GetTile<Tile>(tilemap.WorldToCell(pos));
                if(tile == null) {
                    validPos = false;
                    continue;
                }
                // check if player is on tile
                if(pos == player.position) {
                    validPos = false;
                }
                // check if tile is hallway or tile is wall
                string name = tile.name;
                if(!(name == floorTile.name || name.Substring(0, 5) == "floor") ) {
                    validPos = false;
                }
                // The spacing check uses cell-centred positions, the same form in which barrelPos
                // is stored.
                pos += new Vector2(0.5f, 0.5f);
                foreach(Vector2 p in barrelPos) {
                    if((pos - p).magnitude < 1) {
                        validPos = false;
                        break;
                    }
                }

                foreach(Vector2 p in explBarrelPos) {
                    if((pos - p).magnitude < 1) {
                        validPos = false;
                        break;
                    }
                }
            }
            explBarrelPos.Add(pos);
            GameObject b = Instantiate(explBarrelPrefab, pos, Quaternion.identity);
            explBarrels.Add(b);
            b.transform.SetParent(transform);
        }
    }

    // remove a barrel that was destroyedd
    public void removeBarrel(GameObject barrel) {
        // List.Remove removes the first match and does nothing if the barrel is not listed.
        barrels.Remove(barrel);
    }

    // remove explsoion barrel that was destroyed
    public void removeExplBarrel(GameObject explBarrel) {
        explBarrels.Remove(explBarrel);
    }

    // remove an enemy that was destroyed
    public void removeEnemy(GameObject enemy) {
        // Emptying this list after the fight has started lets Update schedule clear.
        enemies.Remove(enemy);
    }

    // spawn exit tile on battleground
    public Vector2 spawnExit(Tile exitTile, Tile exitMinimapTile) {
        bool validPos = false;
        Vector2 pos = new Vector2(0, 0);
        Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
        Tilemap minimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        int maxTries = 1000;
        int tries = 0;
        // Up to 1000 candidates are drawn. Only the tile type is checked, with no spacing against
        // entities, because the exit is a tile rather than an object.
        while(!validPos && tries < maxTries) {
            tries ++;
            validPos = true;
            // generate position
            float xCoord = (int)UnityEngine.Random.Range(xMin, xMax) + transform.position.x;
            float yCoord = (int)UnityEngine.Random.Range(yMin, yMax) + transform.position.y;
            pos = new Vector2(xCoord, yCoord);

            
            // check if tile is empty
            Tile tile = tilemap.GetTile<Tile>(tilemap.WorldToCell(pos));
            if(tile == null) {
                validPos = false;
                continue;
            }
            // check if tile is hallway or tile is wall
            string name = tile.name;
            if(!(name == floorTile.name || name.Substring(0, 5) == "floor") ) {
                validPos = false;
            }
        }

        if(!validPos) {
            // After 1000 rejected candidates, a message is logged.
            Debug.Log("exit tile failed to be created.");
        }
        
        // The exit is written to the same cell in the room's tilemap and in its Minimap child. The
        // returned position is the uncentred world point.
        tilemap.SetTile(tilemap.WorldToCell(pos), exitTile);
        minimap.SetTile(minimap.WorldToCell(pos), exitMinimapTile);
        
        return pos;
    }
    
}
