/*
 * A slow, long-range gunner built on Enemy. Its stat multipliers feed the base logic. While
 * chasing, it fires only when the sight ray reaches the player, and it keeps moving until the
 * player is within its scaled sight range.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class AHPTrooper : Enemy
{
    protected override void setIndValues()
    {
        indFireRate = 0.4f;
        indSight = 1.5f;
        indSpeed = 0.8f;
        indHealth = 6;
        indBulletSpeed = 2f;
        indSpread = 0f;
        weaponName = "AHP";
    }

    protected override void chaseAction(RaycastHit2D sight)
    {

        changeFaceDir(angle);
        if (Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player")
        {
            shoot();
            // With indFireRate 0.4 and a level fire rate of 1, the next shot comes 1 / 0.4 = 2.5
            // seconds later.
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }
        //si es que esta mirando al player y la distancia es menor a un limite superior
        if (!(sight.collider.gameObject.tag == "Player") || (sight.collider.gameObject.tag == "Player" && sight.distance > (indSight * enemySight)))
        {
            move();
        }
    }
    
}
