/*
 * Reports a cleared fight to its room. After changeState("ACTIVE") sets started, the first Update
 * that finds numEnemies at zero marks the room cleared and sends IDLE to roomManager; the cleared
 * flag limits that to once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemies : MonoBehaviour
{
    [SerializeField]
    public RoomManager roomManager; 
    List<GameObject> enemies;
    int numEnemies;
    bool cleared;
    bool started;

    void Awake()
    {
        cleared = false;
        started = false;
        enemies = new List<GameObject>();
        numEnemies = enemies.Count;
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!cleared && started && numEnemies == 0)
        {
            cleared = true;
            roomManager.changeState("IDLE");
        }
    }

    public void changeState(string newState)
    {
        if (newState == "ACTIVE")
        {
            spawnEnemies();
            started = true;
        }


    }

    void spawnEnemies()
    {
    }
}
