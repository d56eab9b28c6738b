/*
 * A twin-pistol miniboss that alternates between ATTACK and SPIN. In ATTACK it aims both pistols
 * at the player, fires paired shots and sometimes sidesteps with short dashes. Once
 * nextActionChange passes while the player is in sight, it switches to SPIN. In SPIN it makes one
 * dash and sprays shots, turning the pistols 50 degrees per shot, until the timer returns it to
 * ATTACK. changeFaceDir moves both aim objects together. getHit staggers it only outside SPIN.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DualieTrooper : Miniboss
{
    /// <summary>
    /// The second pistol's animator, looked up in setIndValues.
    /// </summary>
    Animator blasterAnimator2;
    private Transform aimObject2;
    private float nextSpinShoot;
    private float spinAngle;
    /// <summary>
    /// At 20 shots per second, a spin shot fires every 0.05 seconds.
    /// </summary>
    private float spinShootRate = 20f;
    private float spinReloadTime = 2f;
    private float spinDur = 1f;
    private float spinDashDur = 0.8f;
    private float attackDashDur = 0.3f;
    private float nextMoveTime;

    protected override void setIndValues()
    {
        weaponName = "blaster";
        indHealth = 11;
        indSpeed = 2f;
        indFireRate = 1.2f;
        indBulletSpeed = 1.2f;
        // These lookups read enemy, so the Rigidbody2D reference must be assigned before
        // setIndValues runs.
        nextActionChange = Time.time + 3f;
        aimObject2 = enemy.transform.Find("FireObject 2");
        blasterAnimator2 = aimObject2.Find("Weapon").GetComponent<Animator>();
    }

    protected override void shoot()
    {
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
        // The second pistol fires 0.12 seconds later. Invoke finds shoot2 by its string name, so
        // renaming the method breaks this call without a compile error.
        Invoke("shoot2", 0.12f);
    }

    private void shoot2()
    {
        float range = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float angle = (Random.value - 0.5f) * range * 90;
        Quaternion rot = new Quaternion();
        rot.eulerAngles = aimObject2.eulerAngles + new Vector3(0f, 0f, angle);
        bulletPool.spawnFromPool("EnemyBullet", aimObject2.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, rot);
        GameObject obj = Instantiate(blasterEffectPrefab, aimObject2.position, aimObject2.rotation);
        obj.transform.Rotate(new Vector3(0f, 0f, 90f));
        obj.transform.position += obj.transform.up * (-0.1f) + obj.transform.right * 0.2f;
        Destroy(obj, 0.15f);
        blasterAnimator2.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }

    /// <summary>
    /// angle is the Atan2 angle minus 90, so 0 aims up, -90 right, -180 down and 90 left. The same
    /// angle is applied to both aim objects.
    /// </summary>
    protected override void changeFaceDir(float angle)
    {
        

        // Within 90 degrees of straight up, both pistols get z = 1; otherwise they get z = -1.
        if (Mathf.Abs(angle) < 90)
        {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1);
            aimObject2.position = new Vector3(aimObject2.position.x, aimObject2.position.y, 1);
        }
        else
        {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1);
            aimObject2.position = new Vector3(aimObject2.position.x, aimObject2.position.y, -1);
        }

        // Aiming into the right half (-180 < angle < 0) keeps normal scale; any other angle
        // mirrors the pistols on X.
        if (angle < 0 && angle > -180)
        {
            aimObject.localScale = new Vector3(1, 1, 1);
            aimObject2.localScale = new Vector3(1, 1, 1);
        } else
        {
            aimObject.localScale = new Vector3(-1, 1, 1);
            aimObject2.localScale = new Vector3(-1, 1, 1);
        }

        // Examples: up (0) gives 1, right (-90) gives 2, down (-180) gives 3 and left (90) gives
        // 0.5. Angles at or below -210 give 0.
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

        //Rotando la FirePoint
        aimObject.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject.eulerAngles.z);
        aimObject2.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject2.eulerAngles.z);
    }

    protected override void changeAction(string newState)
    {
        state = newState;
        if (newState == "SPIN")
        {
            // The SPIN dash heads roughly toward the player, within ±45 degrees. Spin shots start
            // halfway through it.
            dash((Random.value - 0.5f) * 90, spinDashDur);
            nextSpinShoot = Time.time + (spinDashDur/2);
        }
        else if (newState == "ATTACK")
        {
            // Entering ATTACK holds fire for spinReloadTime, which is 2 seconds.
            nextFireTime = Time.time + spinReloadTime;
        }
    }

    private void spinAction(RaycastHit2D sight)
    {
        if (Time.time > nextActionChange)
        {
            // The next spin comes after a random interval drawn from actionChangeLimits.
            nextActionChange = Time.time + Random.Range(actionChangeLimits[0], actionChangeLimits[1]);

            changeAction("ATTACK");
        }
        if (Time.time > nextSpinShoot)
        {
            // Each shot turns the pistols 50 degrees, wrapping past 360; for example, 350 + 50
            // becomes 40.
            spinAngle += 50f;
            if (spinAngle > 360) 
            {
                spinAngle -= 360;
            }
            changeFaceDir(spinAngle);
            shoot();
            nextSpinShoot = Time.time + 1f / spinShootRate;
        }
    }

    private void attackAction(RaycastHit2D sight)
    {
        
        changeFaceDir(angle);
        if (Time.time > nextActionChange && sight.collider.gameObject.tag == "Player")
        {
            // This makes the spin last spinDur + spinDashDur = 1.8 seconds before spinAction sends
            // it back to ATTACK.
            nextActionChange = Time.time + spinDur + spinDashDur;

            changeAction("SPIN");
        } 
        else if (Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player")
        {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }
        // While the player is in sight, a sidestep dash is tried with a chance of 0.35 / 12, about
        // 2.9%, every frame.
        if (Random.value < (0.35f / 12) && Time.time > nextMoveTime && sight.collider.gameObject.tag == "Player")
        {
            if (Random.value < 0.5)
            {
                dash(90, attackDashDur);
            }
            else
            {
                dash(-90, attackDashDur);
            }
            // move is skipped until the dash ends, so it does not overwrite the dash velocity.
            nextMoveTime = Time.time + attackDashDur;
        }
        if (Time.time > nextMoveTime)
        {
            move();
        }
    }

    private void dash(float dashAngle, float dashDur)
    {
        // Adding 90 turns the shifted angle back into a world direction. A dashAngle of 0 heads
        // straight at the player, and ±90 is a sidestep.
        StartCoroutine(dashing(angle + dashAngle + 90f, dashDur));
    }

    IEnumerator dashing(float dashDir, float dashDur)
    {
        float dashSpeed = 10;
        // Lasts dashDur seconds at 10 units per second, whatever the frame rate.
        for (float t = 0; t < dashDur; t += Time.deltaTime)
        {
            Vector2 dir = new Vector2(Mathf.Cos(dashDir * Mathf.Deg2Rad), Mathf.Sin(dashDir * Mathf.Deg2Rad)) * dashSpeed;

            enemy.velocity = dir;
            yield return null;
        }
        // At the end of the dash the velocity is zeroed, whatever movement was set during it.
        enemy.velocity = new Vector2(0, 0);
    }

    protected override void doBehaviour(RaycastHit2D sight)
    {
        // DEFAULT is handled the same as ATTACK. ALERT goes to the base alertAction.
        if (state == "ALERT")
        {
            alertAction(sight);
        }
        else if (state == "DEFAULT" || state == "ATTACK")
        {
            attackAction(sight);
        }
        else if (state == "SPIN")
        {
            spinAction(sight);
        }
    }

    public override void getHit(int amount = 1, bool byPlayer = true)
    {
        // Health drops by any amount, but only a positive amount triggers the reactions below.
        health -= amount;
        if (amount > 0)
        {
            if (state != "SPIN")
            {
                // Outside SPIN a hit sets dying as a stagger. stopDying is invoked 0.2 seconds
                // later for the hits that do not kill.
                dying = true;
            }
            if (byPlayer) //Si no estaba siguiendo, comenzar a seguir
            {
                nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
                // A hit from the player re-paths toward the last recorded playerPos and restarts
                // at the first node.
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }

            // When faceDir is 0.5 or below, the sprite is flipped on X for the hurt pose. flipBack
            // is scheduled only for non-lethal hits outside SPIN.
            if (faceDir <= 0.5)
            {
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }

            if (health <= 0)
            {
                dying = true;
                animator.Play("st_dying");
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                if (byPlayer)
                {
                    // Force is restored only when the player lands the killing hit.
                    levelInfo.restoreForce(5);
                }

                transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject);

                //Se desactiva el enemigo
                CircleCollider2D[] cols = GetComponents<CircleCollider2D>();
                foreach (CircleCollider2D col in cols)
                {
                    col.enabled = false;
                }

                BoxCollider2D[] bocols = GetComponents<BoxCollider2D>();
                foreach (BoxCollider2D col in bocols)
                {
                    col.enabled = false;
                }

                Destroy(gameObject, 0.8f);
            }
            else
            {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);

                if (state != "SPIN")
                {
                    Invoke("flipBack", 0.5f);
                    Invoke("stopDying", 0.2f);
                    animator.Play("st_hurt");
                }
            }
        }
    }
}
