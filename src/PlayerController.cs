/*
 * Moves the player with WASD or the arrow keys and aims the "FireObject" child at the mouse.
 * Update turns key state into a movement vector and animator parameters, and FixedUpdate applies
 * it as velocity and turns the gun. It also holds the state that abilities change: a timed freeze
 * (mobile and nextMobileTime), a timed vanish that hides the sprites and disables colliders, and a
 * fighting flag. Health changes go to LevelInfo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private float xMove;
    private float yMove;
    private Vector2 mousePos;

    private Vector2 movement;
    public Rigidbody2D player;
    public Camera cam;
    private LevelInfo levelInfo;
    private Animator animator;
    /// <summary>
    /// While true, getHit does nothing.
    /// </summary>
    private bool vanished;
    private bool mobile = true;
    private float nextMobileTime;
    private bool isFighting;

    void Start()
    {
        player = GetComponent<Rigidbody2D>();
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // While frozen, movement is zeroed each frame, so FixedUpdate stops the player. Once the
        // time has passed, this same frame goes on to read input.
        if (!mobile)
        {
            if (Time.time > nextMobileTime)
            {
                mobile = true;
            }
            else
            {
                movement = Vector2.zero;
                animator.SetFloat("speed", movement.magnitude);
                return;
            }
        }

        // Pause keys are read before the paused check, so they also work while the game is paused.
        if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
        {
            levelInfo.pauseGame();
        }

        if (levelInfo.getPaused())
        {
            return;
        }

        // Right beats left and up beats down when both are held. Each axis ends up as -1, 0 or 1.
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
        {
            xMove = 1;
        } else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
        {
            xMove = -1;
        } else
        {
            xMove = 0;
        }

        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
        {
            yMove = 1;
        } else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
        {
            yMove = -1;
        } else
        {
            yMove = 0;
        }

        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);

        movement = new Vector2(xMove, yMove);

        // Normalized inputs are only 0, ±0.707 or ±1. With the 0.5 and 0.1 thresholds, a diagonal
        // sets both moveX and moveY to ±1.
        if (Mathf.Abs(movement.normalized.x) <= .5)
        {
            animator.SetFloat("moveX", 0);
        }
        else if (movement.normalized.x > 0)
        {
            animator.SetFloat("moveX", 1);
        }
        else if (movement.normalized.x < 0)
        {
           animator.SetFloat("moveX", -1);
        }

        if (Mathf.Abs(movement.normalized.y) <= .1)
        {
            animator.SetFloat("moveY", 0);
        }
        else if (movement.normalized.y > 0)
        {
            animator.SetFloat("moveY", 1);
        }
        else if (movement.normalized.y < 0)
        {
            animator.SetFloat("moveY", -1);
        }
        animator.SetFloat("speed", movement.magnitude);
    }


    private void OnCollisionEnter2D(Collision2D collision)
    {

    }

    public void getHit()
    {
        // Hits while vanished are ignored entirely.
        if (!vanished) { 
            levelInfo.takeDamage();
        }
    }

    public void getHealed(int amount)
    {
        levelInfo.getHealed(amount);
    }


    public Vector2 getPlayerPos()
    {
        return player.transform.position;
    }

    public void changePos(Vector2 pos)
    {
        player.transform.position = pos;
    }

    public void immobilize(float time)
    {
        mobile = false;
        // Each call replaces the end time, so a shorter freeze can cut a longer one short.
        nextMobileTime = Time.time + time;
    }

    public bool isVanished()
    {
        return vanished;
    }

    public bool getIsFighting()
    {
        return isFighting;
    }

    public void setIsFighting(bool fight)
    {
        isFighting = fight;
    }

    /// <summary>
    /// Hides the player for the given time: the layer changes to Ignore Raycast, CircleCollider2Ds
    /// are disabled and sprite alpha is set to 0. Each call starts its own reappear, and the first
    /// to finish makes the player visible again.
    /// </summary>
    public void vanish(float time)
    {
        vanished = true;
        SpriteRenderer ren = GetComponent<SpriteRenderer>();
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");


        foreach (CircleCollider2D col in GetComponents<CircleCollider2D>())
        {
            col.enabled = false;
        }

        var tempColor = ren.color;
        tempColor.a = 0f;
        ren.color = tempColor;

        // GetComponentsInChildren also returns this object's own renderer, so it is set twice.
        foreach (SpriteRenderer sp in GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            tempColor = sp.color;
            tempColor.a = 0f;
            sp.color = tempColor;
        }

        StartCoroutine(reappear(time));

    }

    /// <summary>
    /// Undoes vanish after the delay: Default layer, colliders back on, and full alpha on this
    /// object's sprites and its children's.
    /// </summary>
    IEnumerator reappear(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(true);
        gameObject.layer = LayerMask.NameToLayer("Default");        

        foreach (CircleCollider2D col in GetComponents<CircleCollider2D>())
        {
            col.enabled = true;
        }

        vanished = false;
        SpriteRenderer ren = GetComponent<SpriteRenderer>();
        var tempColor = ren.color;
        tempColor.a = 1f;
        ren.color = tempColor;

        foreach (SpriteRenderer sp in GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            tempColor = sp.color;
            tempColor.a = 1f;
            sp.color = tempColor;
        }
    }

    public bool isMobile()
    {
        return mobile;
    }

    void FixedUpdate()
    {
        movement.Normalize();
        // Normalizing first keeps diagonal moves from being faster. In FixedUpdate, Time.deltaTime
        // is the fixed step, so getPlayerSpeed is scaled by that step.
        player.velocity = new Vector2(movement.x * levelInfo.getPlayerSpeed(), movement.y * levelInfo.getPlayerSpeed()) * Time.deltaTime;

        if (player.velocity.magnitude > 0.5f)
        {
            // The step sound plays on every physics step while moving faster than 0.5.
            SoundManager.Instance.playSound(SoundManager.Sound.step1, player.position);
        }
        Vector2 dir = mousePos - player.position;
        // The −90 makes 0 mean the mouse is straight above the player. Example: mouse to the right
        // gives −90, to the left 90, and below −180. The range is (−270, 90].
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
        Transform gun = player.transform.Find("FireObject");

        // The gun's z becomes 1 when the mouse is in the upper half and −1 otherwise.
        if (Mathf.Abs(angle) < 90f)
        {
            gun.position = new Vector3(gun.position.x, gun.position.y, 1);
        }
        else
        {
            gun.position = new Vector3(gun.position.x, gun.position.y, -1);
        }

        // Angles between −180 and 0 mean the mouse is right of the player. The gun sprite is
        // mirrored on the left.
        if (angle < 0 && angle > -180f)
        {
            gun.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            gun.localScale = new Vector3(-1, 1, 1);
        }

        changeFaceDir(angle);

        // Rotates by the difference from the gun's current z angle, so the gun ends at the target
        // angle around the player rather than adding to it each step.
        gun.RotateAround(player.transform.position, Vector3.forward, angle - gun.eulerAngles.z);
    }

    /// <summary>
    /// Maps the aim angle to animator "faceDir" bands: above 30 gives 0.5, ±30 gives 1, down to −90
    /// gives 1.5, down to −150 gives 2, down to −210 gives 3, and below that 0. Example: mouse
    /// straight right (−90) gives 2.
    /// </summary>
    private void changeFaceDir(float angle)
    {
        float faceDir = 3;

        if (angle > 30)
        {
            faceDir = .5f;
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
            faceDir = 2f;
        }
        else if (angle > -210)
        {
            faceDir = 3f;
        }
        else
        {
            faceDir = 0f;
        }

        animator.SetFloat("faceDir", faceDir);
    }
}
