/*
 * Keeps run-wide state and tuning in one persistent singleton: player health and force energy, the
 * floor number, the pause state, and the speeds that other code reads through the getters. Every
 * scene load calls loadFloor on the surviving instance, which freezes time and starts a fade; the
 * actually* methods finish floor loads, floor changes and deaths. activateSense divides the
 * movement and fire-rate values, the velocities of live projectiles and the sound pitch by a
 * factor, and its coroutine eases them back. takeDamage and the invincible coroutine share
 * isInvinc to give a blinking grace period after a hit.
 */
using System;
using System.Collections.Generic;
using System.Collections; //need for "IEnumerator"
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement; //needed to reload scenes
using UnityEngine.Tilemaps;


public class LevelInfo : MonoBehaviour
{

    /// <summary>
    /// Floors reached in this run; compared with bossFloor and raised only by actuallyNextFloor.
    /// </summary>
    private int floor = 1;

    //// public -> tag "[SerializeField]"
    public static LevelInfo Instance;
    [SerializeField] public Font font;
    [SerializeField] public Tile floorTile;
    [SerializeField] public Tile wallTile;
    [SerializeField] public Tile minimapTile;
    [SerializeField] public Tile exitMinimapTile;
    [SerializeField] public Tile exitTile;
    [SerializeField] public GameObject[] enemyPrefabs;
    [Range(0.0f,1f)] public float barrelSpawnFactor;
    [Range(0.0f,1f)] public float explBarrelSpawnFactor;
    [Range(0.0f,1f)] public float enemySpawnFactor;
    [Range(0.0f,1f)] public float enemySpread;
    [SerializeField] public float enemyFireRate;
    [SerializeField] public float bulletSpeed;
    [SerializeField] public float enemyBulletSpeed;
    [SerializeField] public float enemySight;
    [SerializeField] public int maxHealth; //stickler for consistency
    [SerializeField] public int maxForceBar;
    [SerializeField] public float enemySpeed;
    [SerializeField] public float playerSpeed;
    [SerializeField] public float playerFireRate;
    [SerializeField] public float playerReloadSpeed;
    [SerializeField] public int maxRooms;
    [SerializeField] public int bossFloor;

    
    /// <summary>
    /// Only stored here; other code sets it through setMaxRoomsReached.
    /// </summary>
    private bool maxRoomsReached;
    private int playerHealth;
    private float forceBar;
    private bool isInvinc;

    /// <summary>
    /// Read by pause(), which maps true to a time scale of 0 and false to 1.
    /// </summary>
    private bool paused;
    // The running force sense and the values it restores.
    private Coroutine senseRoutine;
    private float[] senseOrigValues;

    /// <summary>
    /// The first instance survives scene loads and later copies destroy themselves; loadFloor is
    /// called on the surviving instance in every case, so each scene load, the first included,
    /// starts with a paused fade.
    /// </summary>
    void Awake()
    {
        if (Instance == null){
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
            Destroy(gameObject);

        Instance.loadFloor();
        
    }

    // Starts the game with full health
    void Start(){

        // Runs once for the persistent instance, so health and force carry over between floors
        // instead of refilling.
        playerHealth = maxHealth;
        forceBar = maxForceBar;
        SoundManager.Instance.playMusic(SoundManager.Sound.dungeonMusic);
    }

    void quitGame(){
        Application.Quit();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void pause(){
        if(paused)
            Time.timeScale = 0;
        else
            Time.timeScale = 1;
    }

    //called as a button in the Pause Menu
    public void pauseGame(){
        
        // The menu is shown by a lookup under Canvas and hidden by a global Find, which finds it
        // only because it is active while paused.
        paused = !paused;
        if(paused){
            Time.timeScale = 0;
            GameObject.Find("Canvas").transform.Find("PauseMenu").gameObject.SetActive(true);
            SoundManager.Instance.pauseMusic();
        }
        else{
            Time.timeScale = 1;
            GameObject.Find("PauseMenu").SetActive(false);
            SoundManager.Instance.unpauseMusic();
        }
    }

    //grabs paused value
    public bool getPaused(){
        return paused;
    }

    //activates player-aided force sense on the battleground
    public void activateSense(float factor, float time){
        // The seventh entry stands for the pitch, but the restore uses 1 directly instead of
        // reading it.
        float[] origValues = {enemySpeed, enemyBulletSpeed, bulletSpeed,enemyFireRate, playerSpeed, playerFireRate, 1f};
        // A sense still running is replaced, and the values it would restore are kept.
        if (senseRoutine != null){
            StopCoroutine(senseRoutine);
            // Example: with enemySpeed 4 and two senses of factor 2, the first leaves 2 and the
            // second 1, and the restore still aims for 4, not 2.
            origValues = senseOrigValues;
        }
        senseOrigValues = origValues;

        // A factor of 2 halves every value; the factor must be nonzero.
        enemySpeed /= factor;
        enemyBulletSpeed /= factor;
        bulletSpeed /= factor;
        enemyFireRate /= factor;
        playerSpeed /= factor;
        playerFireRate /= factor;

        SoundManager.Instance.Pitch /= factor;

        //changing speed of both types of projectiles
        GameObject[] enemyBullets = GameObject.FindGameObjectsWithTag("EnemyProjectile");
        GameObject[] playerBullets = GameObject.FindGameObjectsWithTag("Projectile");
        foreach (GameObject bullet in enemyBullets){
            // Projectiles already in flight are slowed as well as the settings.
            bullet.GetComponent<Rigidbody2D>().velocity /= factor;
        }

        foreach (GameObject bullet in playerBullets){
            bullet.GetComponent<Rigidbody2D>().velocity /= factor;
        }

        senseRoutine = StartCoroutine(deactivateSense(factor,time,origValues));
        
    }

    //slowly returns time to normal
    IEnumerator deactivateSense(float factorFull, float time, float[] origValues){

        // For a sense time of 3, values stay fully slowed for 2 seconds before easing starts.
        yield return new WaitForSeconds(time*2f/3f);  //completely uncalled for, I know, but I like the effect

        // Each gap runs from the current slowed value up to the original; the pitch gap is 1 −
        // 1/factor, as if the pitch had started at 1.
        float[] changeValues = {origValues[0] - enemySpeed, origValues[1] - enemyBulletSpeed, origValues[2] - bulletSpeed,origValues[3] - enemyFireRate, origValues[4] - playerSpeed, origValues[5] - playerFireRate, 1f - 1f/factorFull};

        float factor = 0;
        //floats wee bit off, doesn't need to be exactly at the original speed 
        for(int i = 0; i < (time * 20f); i++){  //20 is the number of intervals
            factor = factorFull / (time* 20f);
            enemySpeed += changeValues[0] * factor / factorFull; 
            enemyBulletSpeed += changeValues[1] * factor / factorFull;
            bulletSpeed += changeValues[2] * factor / factorFull;
            enemyFireRate += changeValues[3] * factor / factorFull;
            playerSpeed += changeValues[4] * factor / factorFull;
            playerFireRate += changeValues[5]* factor / factorFull;
            SoundManager.Instance.Pitch += changeValues[6] * factor / factorFull;


            //changing speed of both types of projectiles

            //main changes:
            //dividing by magnitude so its pretty accurate size wise over the project for some reason? check rbody for more info
            //change in bullet factor didn't seem to matter, but enemy did, to keep boss speed in check
            GameObject[] enemyBullets = GameObject.FindGameObjectsWithTag("EnemyProjectile");
            GameObject[] playerBullets = GameObject.FindGameObjectsWithTag("Projectile");
            foreach (GameObject bullet in enemyBullets){
                // Every tagged projectile found this frame, including ones fired since the sense
                // began, gains the same step along its own direction as the matching speed
                // setting.
                Vector2 normVel = (bullet.GetComponent<Rigidbody2D>().velocity).normalized;
                bullet.GetComponent<Rigidbody2D>().velocity += normVel * changeValues[1] * factor / factorFull;
            }

            foreach (GameObject bullet in playerBullets){
                Vector2 normVel = bullet.GetComponent<Rigidbody2D>().velocity.normalized;
                bullet.GetComponent<Rigidbody2D>().velocity += normVel * changeValues[2] * factor / factorFull;
            }
            yield return null;
        }
        //floats wee bit off, this should fix it
        enemySpeed = origValues[0];
        enemyBulletSpeed = origValues[1];
        bulletSpeed = origValues[2];
        enemyFireRate = origValues[3];
        playerSpeed = origValues[4];
        playerFireRate = origValues[5];
        SoundManager.Instance.Pitch = 1f;
        // Clearing the handle makes the next activateSense store fresh originals instead of
        // reusing these.
        senseRoutine = null;

    }


    public bool onBossFloor(){
        return (floor == bossFloor);
    }
    
    public GameObject[] getEnemyPrefabs(){
        return enemyPrefabs;
    }

    public float getBarrelSpawnFactor(){
        return barrelSpawnFactor;
    }
    public float getEnemySpawnFactor(){
        return enemySpawnFactor;
    }
    public float getEnemySpread(){
        return enemySpread;
    }

    public float getEnemyFireRate(){
        return enemyFireRate;
    }
    public float getBulletSpeed(){
        return bulletSpeed;
    }
    public float getEnemyBulletSpeed(){
        return enemyBulletSpeed;
    }

    public float getEnemySight(){
        return enemySight;
    }
    public float getEnemySpeed(){
        return enemySpeed;
    }
    public float getPlayerSpeed(){
        return playerSpeed;
    }
    public float getPlayerFireRate(){
        return playerFireRate;
    }
    public int getPlayerHealth(){
        return playerHealth;
    }
    public int getMaxPlayerHealth(){
        return maxHealth;
    }
    
    public float getForceBar(){
        return forceBar;
    }
    public float getMaxForceBar(){
        return maxForceBar;
    }
    public float getFloor(){
        return floor;
    }
    

    public Tile getExitTile(){
        return exitTile;
    }    
    public Tile getFloorTile(){
        return floorTile;
    }

    public Tile getWallTile(){
        return wallTile;
    }
    public Tile getMinimapTile(){
        return minimapTile;
    }
    
    public Tile getExitMinimapTile(){
        return exitMinimapTile;
    }
    public Font getFont(){
        return font;
    }


    public int getMaxRooms(){
        return maxRooms;
    }

    public void setMaxRoomsReached(bool newBool){
        maxRoomsReached = newBool;
    }
    //whether the ground is at its limit
    public bool getMaxRoomsReached(){
        return maxRoomsReached;
    }

    // uses the energy resourcec (checks for if you can first)
    public bool useForce(float amount){
        
        //can't use force
        if (forceBar < amount){
            // Example: with forceBar 3, a request for 5 fails, flashes the bar and leaves forceBar
            // at 3.
            blinkBar();
            return false;
        }
        
        forceBar -= amount;
        return true;
    }
    public void restoreForce(float amount){
        // Clamped, so restoring 5 at 8 of a maximum of 10 leaves 10.
        forceBar += amount;
        if (forceBar > maxForceBar)
            forceBar = maxForceBar;
    }

    //for processing and testing
    public void setGodMode(){
        maxHealth = 9999;
        playerHealth = 9999;
        maxForceBar = 9999;
        forceBar = 9999f;
    }


    //blinks the energy bar red when you put in a 
    // command you don't have enough energy for
    private void blinkBar(){
        GameObject.Find("ForceBar").GetComponent<ForceBar >().flashRed();
    }

    //player gets hurt, restarts level if they die
    public void takeDamage(){

        // While invincible, a hit is ignored completely, with no sound and no shake.
        if (!isInvinc){   //not invincible
            playerHealth -= 1;
            SoundManager.Instance.playSound(SoundManager.Sound.playerHit, GameObject.Find("hero1").transform.position);

            // Reaching zero hands off to die and skips the shake and the grace period.
            if (playerHealth ==0){
                die();
                return;
            }

            ScreenShake.Instance.shake(2f,.3f);


            //brief invincibility period
            StartCoroutine(invincible(1.5f));

        }
    }

    public void getHealed(int amount){
        playerHealth += amount;
        if (playerHealth > maxHealth)
            playerHealth = maxHealth;
    }

    //it blinks
    IEnumerator invincible(float time){
        float currTime = 0;
        // Stays true for the whole loop, so takeDamage ignores hits until the blinking ends.
        isInvinc = true;
        float interval = .1f;
        SpriteRenderer player = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        Color newColor = player.color;
        float nextInterval = 0;
        while (currTime < time){
            currTime += Time.deltaTime;
            // Alpha flips about every 0.1 seconds, so a 1.5-second window gives roughly 15 flips.
            // It returns to visible only while the player is not vanished, and it always ends at
            // full alpha.
            if (currTime > nextInterval){
                nextInterval = currTime + interval;
                if (newColor.a == 0 && !GameObject.Find("hero1").GetComponent<PlayerController>().isVanished()){
                    newColor.a = 1;
                }
                else
                    newColor.a = 0;

                player.color = newColor;
            }
            yield return null;
        }
        newColor.a = 1;
        player.color = newColor;
        isInvinc = false;
        
    }

    public void nextFloor(){
        // Time stays frozen while the fade runs; actuallyNextFloor undoes this.
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1,.5f,"NEXT");
        

    }
    public void actuallyNextFloor(){

        paused = false;
        pause();

        // Reloading the active scene creates a new LevelInfo copy whose Awake calls loadFloor on
        // this instance again.
        floor++;
        // Cleared here so the new floor starts without damage immunity.
        isInvinc = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void loadFloor(){

        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0,1,"LOAD");
        

    }
    public void actuallyLoadFloor(){

        paused = false;
        pause();
        // Each floor load raises difficulty: a spawn factor of 0.5 becomes 0.6, capped at 1, and
        // maxRooms 10 becomes 13.
        enemySpawnFactor = Mathf.Clamp01(enemySpawnFactor * 1.2f);
        maxRooms = (int)(maxRooms * 1.2f) + 1;
    }



    //fades the screen out, then the game is reloaded
    private void die(){
        // Frozen like a floor change; actuallyDie unpauses, destroys this object and loads the
        // next scene in build order.
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1,1.5f,"DEATH");

    }

    public void actuallyDie(){
        paused = false;
        pause();
        Destroy(Instance.gameObject);
        Destroy(gameObject);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        SoundManager.Instance.stopMusic();
    }
}
