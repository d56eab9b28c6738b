/*
 * Turns mouse and key input into the player's abilities: dragging physics bodies toward the
 * cursor, pushing them away, a timed sense effect, a delayed blink onto floor tiles, and an echo
 * that hides the player and moves them to the world origin. Update runs once per frame and stops
 * early while the game is paused or the player is immobile. It then handles at most one newly
 * pressed ability per frame. Every ability pays from the force bar in LevelInfo through useForce,
 * plays its icon animation, and uses PlayerController to move, hide or freeze the player. Blink
 * and echo finish their work in coroutines after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;

public class Abilities : MonoBehaviour
{
    public Camera cam;
    private Vector2 mousePos;
    private LevelInfo levelInfo;
    private PlayerController playerController;

    [SerializeField] private GameObject blinkEffectPrefab;
    [SerializeField] private GameObject echoEffectPrefab;
    [SerializeField] private GameObject reEchoEffectPrefab;
    [SerializeField] private GameObject reverseBlinkEffectPrefab;
    [SerializeField] public float forceStrength;
    /// <summary>
    /// Rigidbodies grabbed by hold. While Fire2 is held they are steered every frame. The list is
    /// emptied on release, by push, or when the force bar can no longer pay for a frame.
    /// </summary>
    private List<Rigidbody2D> dragging;

    /// <summary>
    /// Selects what Space does; only "SENSE" is handled. nextSecondary is the Time.time before
    /// which Space does nothing.
    /// </summary>
    private string secondary;
    private float secondaryCd;
    private float nextSecondary;

    /// <summary>
    /// Base price that every cost scales: blink 1×, push 2×, sense 3×, heal 5×, and holding
    /// forceCost / 0.5 = 20 per second, charged per frame.
    /// </summary>
    private float forceCost = 10;

    [SerializeField] private GameObject abilityIcons;
    private Animator ability1;
    private Animator ability2;
    private Animator ability3;
    private Animator ability4;

    /// <summary>
    /// In world units. reBlink clamps the target point to this distance from the player.
    /// </summary>
    private int maxBlinkDist = 3;

    /// <summary>
    /// Keeps the hold icon from restarting its animation more than once per 0.5 s.
    /// </summary>
    private float abilityAnimationTimer = 0.5f;
    private float nextAbilityAnimation;

    // Start is called before the first frame update
    void Start()
    {
        playerController = GetComponent<PlayerController>();
        dragging = new List<Rigidbody2D>();

        secondary = "SENSE";
        secondaryCd = 1f;
        nextSecondary = 0;

        // Needs an object tagged "LevelInfo" in the scene, and children named "Ability 1" to
        // "Ability 4", each with an Animator, under abilityIcons.
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        ability1 = abilityIcons.transform.Find("Ability 1").GetComponent<Animator>();
        ability2 = abilityIcons.transform.Find("Ability 2").GetComponent<Animator>();
        ability3 = abilityIcons.transform.Find("Ability 3").GetComponent<Animator>();
        ability4 = abilityIcons.transform.Find("Ability 4").GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (levelInfo.getPaused() || !playerController.isMobile())
        {
            return;
        }
        // The cursor in world space. push and hold read this value, and the held-drag loop steers
        // bodies toward it.
        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);

        if (Input.GetButtonUp("Fire2"))
        {
            // Clears the list on the release frame. The next press then starts a new grab instead
            // of adding to the old one.
            dragging.Clear();
        }

        if (Input.GetButton("Fire2"))
        {
            for (int i = 0; i < dragging.Count; i++)
            {

                Vector2 forceVec = new Vector2(0, 0);
                // Reading a Rigidbody2D whose object has been destroyed throws
                // MissingReferenceException. That entry is skipped here but stays in the list
                // until the next clear.
                try
                {
                    forceVec = mousePos - dragging[i].position;
                } catch (MissingReferenceException e)
                {
                    continue;
                }

                if (dragging[i].tag == "Enemy")
                {
                    dragging[i].GetComponent<Enemy>().immobilize(forceStrength / 1000);
                }

                float mag = forceVec.magnitude;

                forceVec.Normalize();

                // Example with forceStrength 100, mass 1 and the body 1 unit away: the Pow(1f, …)
                // factor is 1, 0.3 × 100^1.2 ≈ 75.4, and mag² is clamped to 1. A fully horizontal
                // pull gives 75.4, which the clamp cuts to 40. Distances beyond √3 stop adding
                // force.
                float xForce = Mathf.Clamp(0.3f * forceVec.x * Mathf.Pow(1f, 1 / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / dragging[i].mass * Mathf.Clamp(mag * mag, 0f, 3f), -40, 40);
                float yForce = Mathf.Clamp(0.3f * forceVec.y * Mathf.Pow(1f, 1 / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / dragging[i].mass * Mathf.Clamp(mag * mag, 0f, 3f), -40, 40);


                // Sets the velocity outright, so a dragged body's own momentum is replaced every
                // frame.
                dragging[i].velocity = new Vector2(xForce, yForce);
            }

            // If the bar can't cover this frame's share (20 per second × deltaTime), every body is
            // dropped at once. Otherwise, while something is held, the bar is charged, the hold
            // sound plays and the icon animates.
            if (levelInfo.getForceBar() < forceCost / 0.5f * Time.deltaTime) {
                dragging.Clear();
            } else if (dragging.Count > 0)
            {
                if (Time.time > nextAbilityAnimation)
                {
                    nextAbilityAnimation = Time.time + abilityAnimationTimer;
                    ability4.Play("abilityUse");
                }

                levelInfo.useForce(forceCost / 0.5f * Time.deltaTime);
                SoundManager.Instance.playSound(SoundManager.Sound.hold, mousePos);
            } 
        }

        // The order of these checks sets priority. Each handled key returns, so only the first
        // match runs in a frame.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            echo();
            return;
        }

        // Pressing Q ends this frame's input handling, so Fire2, Space, 2 and F are not checked on
        // that frame.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            return;
        }
            

        if (Input.GetButtonDown("Fire2"))
        {
            // On the press frame the held branch above found an empty list. hold fills it, so
            // steering starts on the next frame.
            hold(mousePos);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {

            // Costs 30 force. Example with forceStrength 100: the cooldown is 1 + 1 = 2 s, and
            // activateSense gets 3.5 and 1. If the bar can't pay, neither the cooldown nor the
            // icon changes.
            if (secondary == "SENSE" && Time.time >= nextSecondary)
            {
                if (!levelInfo.useForce(forceCost * 3))
                {
                    return;
                }
                ability1.Play("abilityUse");
                nextSecondary = Time.time + secondaryCd + forceStrength / 100;
                levelInfo.activateSense(forceStrength / 200 + 3, forceStrength / 100);
            }

            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            push();
            return;
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            blink();
            return;
        }
    }

    private void push()
    {
        // The radius grows with forceStrength; 300 gives 1 unit.
        Collider2D[] targets = Physics2D.OverlapCircleAll(mousePos, forceStrength / 300);

        if (targets.Length == 0)
        {
            return;
        }

        // Force is charged only when at least one collider of any tag overlaps the circle.
        // Untagged hits still cost 20 even if nothing is pushed.
        if (!levelInfo.useForce(forceCost * 2))
        {
            return;
        }
        ability3.Play("abilityUse");

        foreach(Collider2D target in targets)
        {
            if (target.gameObject.tag == "Object" || target.gameObject.tag == "Enemy")
            {
                SoundManager.Instance.playSound(SoundManager.Sound.hold, mousePos);

                // Every target gets the same velocity, pointing from the player toward the cursor
                // with length forceStrength / 15. The target's own position plays no part.
                Vector2 localVel = mousePos - playerController.getPlayerPos();
                localVel.Normalize();

                target.GetComponent<Rigidbody2D>().velocity = localVel * forceStrength/15;

                if (target.tag == "Enemy")
                {
                    target.GetComponent<Enemy>().immobilize(forceStrength / 1000);
                }
            }
        }
        // Bodies that were being dragged are released, so the push is not overwritten by the next
        // frame's drag.
        dragging.Clear();
    }

    private void heal()
    {
        // Does nothing at full health. Otherwise it costs 50 force and heals 1.
        if (levelInfo.getPlayerHealth() == levelInfo.getMaxPlayerHealth())
        {
            return;
        }

        if (!levelInfo.useForce(forceCost * 5))
        {
            return;
        }

        SoundManager.Instance.playSound(SoundManager.Sound.heal, playerController.getPlayerPos());
        playerController.getHealed(1);
    }

    private void hold(Vector2 mousePos)
    {

        // Charges one frame's hold cost before grabbing, even if the circle turns out empty.
        if (!levelInfo.useForce(forceCost / 0.5f * Time.deltaTime)) {
            return;
        }

        // A small radius: forceStrength 100 gives 0.1 units, so the cursor must be almost on the
        // body. Only "Object" and "Enemy" colliders are added.
        Collider2D[] targets = Physics2D.OverlapCircleAll(mousePos, forceStrength/1000);
        foreach (Collider2D target in targets)
        {
            if (target.gameObject.tag == "Object" || target.gameObject.tag == "Enemy")
            {
                dragging.Add(target.gameObject.GetComponent<Rigidbody2D>());
            }
        }
    }

    private void echo()
    {

        // Refused while fighting. Otherwise it costs no force.
        if (playerController.getIsFighting())
        {
            return;
        } 


        Vector2 pos = new Vector2(0,0);

        // The player is frozen for 3 s and hidden for 2.6 s. reEcho moves them at 1 s and restores
        // the camera at 2.2 s, so they reappear at 2.6 s and can move again at 3 s.
        playerController.immobilize(3);
        playerController.vanish(2.6f);

        Destroy(Instantiate(echoEffectPrefab, playerController.getPlayerPos() + new Vector2(0, 0.5f), Quaternion.identity), 1.2f);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, playerController.getPlayerPos());
        StartCoroutine(reEcho(pos, 1, 1.2f));
    }

    IEnumerator reEcho(Vector2 pos, float delay, float time)
    {

        yield return new WaitForSeconds(delay);

        // Needs an object named "CameraPos" with a CameraTarget. Its threshold is set to 0 for the
        // delay and then put back to the value saved here.
        CameraTarget cam = GameObject.Find("CameraPos").GetComponent<CameraTarget>() ;
        float origThresh = cam.threshold;
        cam.setThreshold(0);
        playerController.changePos(pos);
        yield return new WaitForSeconds(time);
        cam.setThreshold(origThresh);
        // The effect and sound play at the world origin, where the player was moved.
        GameObject obj = Instantiate(reEchoEffectPrefab, new Vector2(0, 0.3f), Quaternion.identity);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, new Vector2(0, 0));
        Destroy(obj, 0.6f);
    }

    private void blink()
    {
        // Costs 10 force. If that can't be paid, nothing happens.
        if (!levelInfo.useForce(forceCost))
        {
            return;
        }

        ability2.Play("abilityUse");

        Vector2 curPos = playerController.getPlayerPos();
        float timeDelay = 1f;
        SoundManager.Instance.playSound(SoundManager.Sound.blink, curPos);
        // Frozen 0.3 s longer than hidden, so the player can't move in the moment they reappear.
        playerController.immobilize(timeDelay + 0.3f);
        playerController.vanish(timeDelay);

        Destroy(Instantiate(blinkEffectPrefab, curPos + new Vector2(0, 0.25f), Quaternion.identity), 0.6f);
        StartCoroutine(reBlink(timeDelay));
    }

    IEnumerator reBlink(float time) { 
        yield return new WaitForSeconds(time);
        // The cursor is read again after the delay, so the destination is where the mouse is when
        // the player reappears, not where it was when F was pressed.
        Vector2 mouseCurPos = cam.ScreenToWorldPoint(Input.mousePosition);
        Vector2 curPos = playerController.getPlayerPos();
        Vector2 diff = mouseCurPos - curPos;
        Vector2 posAt = mouseCurPos;


        // Example: with the cursor 5 units to the right, posAt becomes 3 units to the right of the
        // player.
        if (diff.magnitude > maxBlinkDist)
        {
            posAt = diff.normalized * maxBlinkDist + curPos;
        }

        bool found = false;
        bool hallway = false;
        // Steps back toward the player by a third of a unit at a time, up to maxBlinkDist·3 tries,
        // covering the full blink range; a hit keeps the checked point.
        int loops = maxBlinkDist * 3;
        while (!found && loops > 0)
        {

            // Each direct child of "Grid" must carry a Tilemap. Children tagged "Corridor" under
            // those children are checked as well, and a match there marks the spot as a hallway.
            foreach (Transform child in GameObject.Find("Grid").transform)
            {
                Tilemap tiles = child.GetComponent<Tilemap>();
                // A cell counts as landable only if its tile has the same name as the level's
                // floor tile.
                if (tiles.GetTile<Tile>(tiles.WorldToCell(posAt)) != null &&  tiles.GetTile<Tile>(tiles.WorldToCell(posAt)).name == levelInfo.getFloorTile().name)
                {
                    found = true;
                    break;
                }

                foreach (Transform node in child)
                {
                    if (node.tag == "Corridor")
                    {
                        Tilemap corridorTiles = node.GetComponent<Tilemap>();
                        if (corridorTiles.GetTile<Tile>(corridorTiles.WorldToCell(posAt)) != null && corridorTiles.GetTile<Tile>(corridorTiles.WorldToCell(posAt)).name == levelInfo.getFloorTile().name)
                        {
                            found = true;
                            hallway = true;
                            break;
                        }
                    }
                    
                }

                
            }

            loops -= 1;
            if (!found)
                posAt -= diff.normalized / 3;
        }

        // Hallway spots are refused during a fight, so the player stays where they are.
        if (hallway && playerController.getIsFighting())
        {
            found = false;
        }

        if (found)
        {
            playerController.changePos(posAt);
        }

        // The effect and sound play at the last checked point even when no move happened.
        Destroy(Instantiate(reverseBlinkEffectPrefab, posAt + new Vector2(0, 0.25f), Quaternion.identity), 0.3f);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, posAt);
    }
}
