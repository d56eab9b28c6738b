/*
 * Fires the player's blaster each frame a press arrives, unless the game is paused or the player
 * is immobile. Shots use pooled bullets with a random spread and are limited by a fire-rate
 * cooldown and a magazine. An empty magazine, or pressing R, starts a timed reload that reports
 * its progress to the weapon's WeaponUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shooting : MonoBehaviour
{
    public Transform firePoint;
    public GameObject bulletPrefab;
    [SerializeField] private GameObject blasterEffectPrefab;
    private PlayerController playerController;
    private LevelInfo levelInfo;
    private Animator blasterAnimator;
    /// <summary>
    /// Scales the random deviation, which reaches up to ±45 degrees at 1.
    /// </summary>
    [Range(0, 1)] public float spread = 0; 
    /// <summary>
    /// Starts at 0, so the first shot is never delayed.
    /// </summary>
    private float nextFireTime;
    private BulletPool bulletPool;
    public int maxAmmo = 12;
    private int ammo;
    private bool reloading;
    [SerializeField] private GameObject currWeapon;
    private WeaponUI weaponUI;
    void Start() {
        bulletPool = BulletPool.Instance;
        playerController = GetComponent<PlayerController>();
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        // This needs a child path FireObject/Weapon with an Animator.
        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();
        ammo = maxAmmo;
        weaponUI = currWeapon.GetComponent<WeaponUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if(levelInfo.getPaused() || !playerController.isMobile()) {
            return;
        }

        // if fired
        if (Time.time >= nextFireTime && !reloading && ammo > 0 && Input.GetButtonDown("Fire1")) {
            shoot();
            ammo --;
            weaponUI.updateAmmo(ammo);
            if(ammo == 0) {
                // Emptying the magazine starts a reload at once, and the cooldown is still set
                // below.
                reload();
            }  
            nextFireTime = Time.time + 1 / levelInfo.getPlayerFireRate();
        }

        // if reloading
        if(Input.GetKeyDown(KeyCode.R) && ammo < maxAmmo && !reloading) {
            reload();
        }
    }

    // if reloading
    private void reload() {
        reloading = true;
        weaponUI.readyReloadBar();
        StartCoroutine(doReload(levelInfo.playerReloadSpeed));
    }

    private IEnumerator doReload(float dur) {
        float time = 0;

        // Each frame sends only its own share of the reload. A 0.02 s frame in a 1.5 s reload
        // sends about 0.0133, and the loop ends on the first frame where the total reaches the
        // duration.
        while(time<dur) {
            float step = Time.deltaTime;
            weaponUI.updateReloadBar(step/dur, false);
            time += step;
            yield return null;
        }

        ammo = maxAmmo;
        reloading = false;
        weaponUI.updateReloadBar(0, true);
        weaponUI.updateAmmo(ammo);
    }

    private void shoot() {
        spread = Mathf.Clamp01(spread);
        // With Random.value at 0.9 and spread at 0.5, the angle is (0.9 - 0.5) * 0.5 * 90 = 18
        // degrees.
        float randomAngle = (Random.value - 0.5f) * spread * 90;
        Quaternion rotation = default(Quaternion);
        rotation.eulerAngles = firePoint.eulerAngles + new Vector3(0, 0, randomAngle);
        bulletPool.spawnFromPool("PlayerBullet", firePoint.position, levelInfo.getBulletSpeed(), rotation);
        
        GameObject effect = Instantiate(blasterEffectPrefab, firePoint.position, firePoint.rotation);
        // The muzzle effect is turned 90 degrees, then nudged 0.1 along its own down and right. It
        // is removed after 0.15 s.
        effect.transform.Rotate(new Vector3(0, 0, 90));
        effect.transform.position += (effect.transform.up*(-0.1f)) + (effect.transform.right * 0.1f);
        Destroy(effect, 0.15f);
        blasterAnimator.Play("blaster");

        SoundManager.Instance.playSound(SoundManager.Sound.laser, playerController.getPlayerPos());
    }
}
