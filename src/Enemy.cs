using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Base for every enemy: patrols until it sees the player, is alerted for a moment, then chases
/// along a path and shoots. Each kind sets its multipliers of the level values in setIndValues.
/// </summary>
public abstract class Enemy : MonoBehaviour
{
    // Spawn cost, read from the prefab by BattleGround before any enemy runs.
    [field: SerializeField]
    public float Difficulty { get; private set; }

    [SerializeField] protected GameObject blasterEffectPrefab;
    [SerializeField] protected GameObject alertEffectPrefab;

    protected LevelInfo levelInfo;
    protected BulletPool bulletPool;
    protected Rigidbody2D enemy;
    protected Transform player;
    protected Transform aimObject;
    protected Animator animator;
    protected Animator blasterAnimator;

    // Individual multipliers of the level values; the Boss leaves indBulletSpeed unset.
    protected float indFireRate;
    protected float indSight;
    protected float indSpeed;
    protected int indHealth;
    protected float indBulletSpeed = 1f;
    protected float indSpread;
    protected string weaponName;

    protected int health;
    protected string state;
    protected float enemySight;
    protected float faceDir;
    protected float angle;
    protected Vector2 playerPos;
    protected Vector2 lookDir;
    protected Vector2 patrolDir;
    protected float patrolTime;
    protected float nextFireTime;
    protected float alertTime = 1f;
    protected float nextAlertTime;
    protected bool mobile = true;
    protected float nextMobile;
    // Set while hurt as well as while dying; Update does nothing while it is set.
    protected bool dying;

    protected List<Vector2> path;
    protected int currNode = 0;
    protected float nextPathUpdate;
    protected float pathUpdateSpeed = 2f;

    protected abstract void setIndValues();

    // State the enemy starts in.
    protected virtual string firstState => "PATROL";

    void Start()
    {
        // Keeps the sight raycast from hitting the enemy's own collider first.
        Physics2D.queriesStartInColliders = false;
        bulletPool = BulletPool.Instance;
        levelInfo = LevelInfo.Instance;
        enemy = GetComponent<Rigidbody2D>();
        aimObject = enemy.transform.Find("FireObject");
        player = GameObject.FindGameObjectWithTag("Player").transform;
        enemySight = levelInfo.getEnemySight();
        animator = GetComponent<Animator>();
        patrolDir = new Vector2(0, 0);
        state = firstState;
        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();
        setIndValues();
        health = indHealth;
        // After setIndValues, since a kind's changeFaceDir may use objects it finds there.
        changeFaceDir(90.0f);
    }

    // Update is called once per frame
    void Update()
    {
        if (levelInfo.getPaused() || dying)
        {
            return;
        }

        // Runs before the mobility check so an enemy pushed off the floor dies even while immobile.
        checkLocation();
        if (!mobile)
        {
            if (Time.time > nextMobile)
            {
                mobile = true;
            }
            else
            {
                animator.SetFloat("speed", 0f);
                return;
            }
        }
        playerPos = player.position;
        lookDir = playerPos - enemy.position;

        // Minus 90 makes 0 degrees point up, as the sprites do.
        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90;
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir);

        doBehaviour(sight);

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

    protected virtual void doBehaviour(RaycastHit2D sight)
    {
        if (state == "PATROL")
        {
            patrolAction(sight);
        }
        else if (state == "ALERT")
        {
            alertAction(sight);
        }
        else if (state == "CHASE")
        {
            chaseAction(sight);
        }
    }

    protected virtual void patrolAction(RaycastHit2D sight)
    {
        if (Time.time > patrolTime)
        {
            // Walks for 4 to 10 s along one of eight directions, or stands still for (0,0).
            patrolTime = Time.time + Random.Range(4f, 10f);
            patrolDir = new Vector2(Random.Range(-1, 2), Random.Range(-1, 2));
            patrolDir.Normalize();

            // Faces the way it walks.
            angle = Mathf.Atan2(patrolDir.y, patrolDir.x) * Mathf.Rad2Deg - 90;
            changeFaceDir(angle);

            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * Time.deltaTime;
        }

        // Picks a new direction when stopped by a wall.
        if (enemy.velocity.magnitude < levelInfo.getEnemySpeed() * 0.2f * Time.deltaTime)
        {
            patrolTime = 0;
        }
        else
        {
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * Time.deltaTime;
        }

        if (sight.collider != null && sight.collider.gameObject.tag == "Player" && (sight.distance <= enemySight * indSight))
        {
            state = "ALERT";
            nextAlertTime = alertTime + Time.time;

            GameObject alertEffect = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            alertEffect.transform.SetParent(transform);
            alertEffect.transform.position += new Vector3(0, 1, 0);
            Destroy(alertEffect, 1.0f);
        }
    }

    protected void alertAction(RaycastHit2D sight)
    {
        // Stands still facing the player until the alert is over.
        changeFaceDir(angle);
        enemy.velocity = new Vector2(0, 0);
        if (Time.time > nextAlertTime)
        {
            state = "CHASE";
        }
    }

    protected virtual void chaseAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);
        if (Time.time >= nextFireTime && sight.collider != null && sight.collider.gameObject.tag == "Player")
        {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }
        move();
    }

    protected void move()
    {
        if (Time.time > nextPathUpdate)
        {
            nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
            path = Pathfinding.Instance.findVectorPath(enemy.position, playerPos, true);
            currNode = 0;
        }

        // Path points are cell corners, so the enemy heads for the cell centre and moves on to
        // the next point once close to it.
        Vector2 centre = new Vector2(0.5f, 0.5f);
        if (path != null && currNode < path.Count && (path[currNode] + centre - enemy.position).magnitude < 0.2f)
        {
            currNode++;
        }

        // Straight at the player when there is no path left.
        Vector2 dir = playerPos - enemy.position;
        if (path != null && currNode < path.Count)
        {
            dir = path[currNode] + centre - enemy.position;
        }
        enemy.velocity = dir.normalized * levelInfo.getEnemySpeed() * indSpeed * Time.deltaTime;
    }

    protected virtual void shoot()
    {
        // Up to 45 degrees either way at full level spread and indSpread 1.
        float range = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float angle = (Random.value - 0.5f) * range * 90;
        Quaternion rot = new Quaternion();
        rot.eulerAngles = aimObject.eulerAngles + new Vector3(0f, 0f, angle);

        bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, rot);
        GameObject obj = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        obj.transform.Rotate(new Vector3(0f, 0f, 90f));
        obj.transform.position += obj.transform.up * (-0.1f) + obj.transform.right * 0.2f;
        Destroy(obj, 0.15f);
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }

    protected virtual void changeFaceDir(float angle)
    {
        // Z ordering puts the gun in front of or behind the body depending on facing.
        if (Mathf.Abs(angle) < 90)
        {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1);
        }
        else
        {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1);
        }

        if (angle < 0 && angle > -180)
        {
            aimObject.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            aimObject.localScale = new Vector3(-1, 1, 1);
        }

        if (angle > 30)
        {
            faceDir = 0.5f;
        }
        else if (Mathf.Abs(angle) <= 30)
        {
            faceDir = 1;
        }
        else if (angle > -90)
        {
            faceDir = 1.5f;
        }
        else if (angle > -150)
        {
            faceDir = 2;
        }
        else if (angle > -210)
        {
            faceDir = 3;
        }
        else
        {
            faceDir = 0;
        }

        aimObject.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject.eulerAngles.z);
    }

    protected virtual void checkLocation()
    {
        // The room's tilemap is the parent of this enemy's BattleGround.
        Tilemap tilemap = transform.parent.parent.GetComponent<Tilemap>();
        Tile tile = tilemap.GetTile<Tile>(tilemap.WorldToCell(enemy.transform.position));
        // A cell with no tile counts as neither floor nor exit.
        if (tile == null || (tile.name != levelInfo.getFloorTile().name && tile.name != levelInfo.getExitTile().name))
        {
            // Destroy is delayed 0.8 s so the dying animation can play.
            Destroy(gameObject, 0.8f);
            animator.Play("st_dying");
            dying = true;
            health = 0;
            transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject);
        }
    }

    public virtual void getHit(int amount = 1, bool byPlayer = true)
    {
        health -= amount;
        if (amount > 0)
        {
            dying = true;
            if (byPlayer)
            {
                // Starts chasing the player at once, with a fresh path.
                state = "CHASE";
                nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }

            if (faceDir <= 0.5)
            {
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }

            if (health <= 0)
            {
                animator.Play("st_dying");
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                if (byPlayer)
                {
                    // Kills by the player restore 5 force.
                    levelInfo.restoreForce(5);
                }

                // The Boss has no BattleGround above it.
                BattleGround bg = transform.parent.GetComponent<BattleGround>();
                if (bg != null)
                {
                    bg.removeEnemy(gameObject);
                }

                // Disables the enemy
                foreach (CircleCollider2D col in GetComponents<CircleCollider2D>())
                {
                    col.enabled = false;
                }
                foreach (BoxCollider2D col in GetComponents<BoxCollider2D>())
                {
                    col.enabled = false;
                }

                Destroy(gameObject, 0.8f);
            }
            else
            {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
                // Sprite flip and the hurt flag are reset shortly after the hurt animation.
                Invoke("flipBack", 0.5f);
                Invoke("stopDying", 0.2f);
                animator.Play("st_hurt");
            }
        }
    }

    public void knockback(Vector2 force)
    {
        enemy.velocity += force;
        // Keeps Update from overwriting the push next frame.
        immobilize(0.2f);
    }

    public void immobilize(float time)
    {
        mobile = false;
        nextMobile = Time.time + time;
    }

    private void flipBack()
    {
        enemy.GetComponent<SpriteRenderer>().flipX = false;
    }

    private void stopDying()
    {
        // A later hit may have killed it in the meantime.
        if (health > 0)
        {
            dying = false;
        }
    }
}
