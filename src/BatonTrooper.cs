/*
 * A melee enemy. Its shoot is a swing that hits everything in a 0.5-unit circle at the aim point.
 * On patrol it walks in random axis or diagonal directions for random spans and turns ALERT when
 * it sees the player in range. While chasing it always advances and swings only when the player is
 * under 2 units away.
 */
using UnityEngine;

public class BatonTrooper : Enemy
{

    // Set individual values, like speed, firerate, health etc.
    protected override void setIndValues()
    {
        indFireRate = 1f;
        indSight = 1.5f;
        indSpeed = 2.5f;
        indHealth = 8;
        weaponName = "baton";
    }

    protected override void shoot()
    {
        // Every collider in the circle is handled, so one swing can hit the player and several
        // Object-tagged props together.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(aimObject.position, 0.5f);
        foreach (Collider2D collider in colliders)
        {
            if (collider.gameObject.tag == "Player")
            {
                collider.gameObject.GetComponent<PlayerController>().getHit();
            } else if (collider.gameObject.tag == "Object")
            {
                collider.gameObject.GetComponent<Object>().getHit();
            }
        }
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.batonSwing);
    }

    protected override void patrolAction(RaycastHit2D sight)
    {
        if (Time.time > patrolTime)
        {
            float patrolLimits = Random.Range(4f, 10f);
            patrolTime = Time.time + patrolLimits; //Cuanto tiempo caminara
            // Integer Random.Range excludes its upper bound, so each axis is -1, 0 or 1. A (0,0)
            // pick stays zero after Normalize, and the stall check below then forces a new pick.
            patrolDir = new Vector2(Random.Range(-1, 2), Random.Range(-1,2));
            patrolDir.Normalize();

            //Rotano para que mire a la direccion que camina
            angle = Mathf.Atan2(patrolDir.y, patrolDir.x) * Mathf.Rad2Deg - 90;
            changeFaceDir(angle);

            // Velocity here is the level speed times Time.deltaTime, so it is reapplied every
            // frame rather than set once.
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * Time.deltaTime;
        }

        //Rebota si colisiona con la pared        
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
            // The alert lasts alertTime seconds from now.
            nextAlertTime = alertTime + Time.time;

            //ALERT EFFECT
            GameObject alertEffect = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            alertEffect.transform.SetParent(transform);
            alertEffect.transform.position += new Vector3(0, 1, 0);
            Destroy(alertEffect, 1.0f);
        }

    }

    protected override void chaseAction(RaycastHit2D sight)
    {

        changeFaceDir(angle);
        if (Time.time >= nextFireTime && sight.distance < 2 && sight.collider.gameObject.tag == "Player") //disparar (atacar) si el jugador esta muy cerca
        {
            shoot();
            // This delay ignores indFireRate. A level fire rate of 2 gives one swing every 0.5
            // seconds.
            nextFireTime = Time.time + 1 / levelInfo.getEnemyFireRate() ;
        }
        move();
    }

}
