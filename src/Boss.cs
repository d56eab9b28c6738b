/*
 * A boss that uses its own Start and Update instead of Enemy's. It stays in CHASE, fires on a
 * fixed timer, and advances only while farther than half its scaled sight range. Its walk
 * animation is driven from its velocity. Each frame it checks the tile beneath it and starts dying
 * when it is off the floor and exit tiles. It does nothing while the game is paused, while it is
 * dying, or until nextMobile passes.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class Boss : Enemy
{

    private void Start()
    {
        // With this setting, the sight ray cast from inside the boss ignores the boss's own
        // collider.
        Physics2D.queriesStartInColliders = false;
        bulletPool = BulletPool.Instance;        
        levelInfo = LevelInfo.Instance;
        enemy = GetComponent<Rigidbody2D>();
        aimObject = enemy.transform.Find("FireObject");
        player = GameObject.FindGameObjectWithTag("Player").transform;
        enemySight = levelInfo.getEnemySight();
        animator = GetComponent<Animator>();
        faceDir = 3f;
        changeFaceDir(90.0f);
        patrolDir = new Vector2(0, 0);
        state = "CHASE";
        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();
        // setIndValues must run before this line, because health is derived from indHealth: 3 × 2
        // = 6.
        setIndValues();
        health = 3 * indHealth;
        
    }

    protected override void setIndValues()
    {
        indFireRate = 5f;
        indSight = 0.8f;
        indSpeed = 0.7f;
        indHealth = 2;
        indSpread = 2f;
        weaponName = "minigun";
    }
    protected void chaseAction(RaycastHit2D sight)
    {
        
        changeFaceDir(angle);
        if (Time.time >= nextFireTime)
        {
            shoot();
            // indFireRate 5 with a level fire rate of 1 gives 0.2 seconds between shots.
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }
        // With an enemySight of 10, the boss advances only while the first ray hit is at least 10
        // × 0.8 × 0.5 = 4 units away.
        if (sight.distance >= enemySight * indSight * 0.5f)
        {
            // Normalizing makes the speed independent of the distance to the player.
            lookDir.Normalize();
            enemy.velocity = new Vector2(lookDir.x * levelInfo.getEnemySpeed(), lookDir.y * levelInfo.getEnemySpeed()) * indSpeed * Time.deltaTime;
        }
        else
        {
            // Inside that distance it stands still but keeps firing.
            enemy.velocity = new Vector2(0, 0);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (levelInfo.getPaused() || dying)
        {
            return;
        }

        checkLocation();
        if (!mobile)
        {
            if (Time.time > nextMobile)
            {
                mobile = true;
            }
            else
            {
                // While immobile, the animation speed is forced to zero and the rest of the frame
                // is skipped.
                animator.SetFloat("speed", 0f);
                return;
            }
        }
        playerPos = player.position;
        lookDir = playerPos - enemy.position; //obtenemos el vector de diferencia

        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90;
        // The ray has no length limit, so sight.distance is the distance to the first collider in
        // the player's direction.
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir);

        // Dependiendo del comportamiento del Enemy
        if (state == "CHASE")
        {
            chaseAction(sight);
        }

        // Horizontal motion counts only above 0.5 of the unit direction, vertical above 0.1. For
        // example, a direction of (0.3, 0.95) gives moveX 0 and moveY 1.
        if (Mathf.Abs(enemy.velocity.normalized.x) <= 0.5)
        {
            animator.SetFloat("moveX", 0);
        }
        else if (enemy.velocity.normalized.x > 0)
        {
            animator.SetFloat("moveX", 1);
        }
        else if (enemy.velocity.normalized.x < 0)
        {
            animator.SetFloat("moveX", -1);
        }
        if (Mathf.Abs(enemy.velocity.normalized.y) <= 0.1)
        {
            animator.SetFloat("moveY", 0);
        }
        else if (enemy.velocity.normalized.y > 0)
        {
            animator.SetFloat("moveY", 1);
        }
        else if (enemy.velocity.normalized.y < 0)
        {
            animator.SetFloat("moveY", -1);
        }
        animator.SetFloat("faceDir", faceDir);
        animator.SetFloat("speed", Mathf.Abs(enemy.velocity.magnitude));
    }


    protected override void checkLocation()
    {
        Tilemap tilemap = transform.parent.GetComponent<Tilemap>();
        // Any tile other than the level floor or exit kills the boss, and so does a cell with no
        // tile.
        if (tilemap.GetTile<Tile>(tilemap.WorldToCell(enemy.transform.position)) == null
            || tilemap.GetTile<Tile>(tilemap.WorldToCell(enemy.transform.position)).name != levelInfo.getFloorTile().name
            && tilemap.GetTile<Tile>(tilemap.WorldToCell(enemy.transform.position)).name != levelInfo.getExitTile().name)
        {
            // The 0.8-second delay lets st_dying play, and the dying flag stops Update from the
            // next frame.
            Destroy(gameObject, 0.8f);
            animator.Play("st_dying");
            dying = true;
        }
    }
}
