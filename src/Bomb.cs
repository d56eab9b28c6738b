/*
 * Handles projectile collisions for both sides. The projectile's own tag decides whether it hurts
 * enemies or the player. Walls, corridors, props and the boss react to any projectile. Each
 * handled hit spawns an effect and deactivates the projectile instead of destroying it.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
    public GameObject hitEffect;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            if (gameObject.tag == "Projectile")
            {
                collision.gameObject.GetComponent<Enemy>().getHit();
                // The knockback is half the projectile's current velocity, pushing the enemy along
                // the shot's path.
                collision.gameObject.GetComponent<Enemy>().knockback(0.5f * transform.GetComponent<Rigidbody2D>().velocity);
                spawnEffect();
            }
        } else if (collision.gameObject.tag == "Player")
        {
            if (gameObject.tag == "EnemyProjectile")
            {
                collision.gameObject.GetComponent<PlayerController>().getHit();
                spawnEffect();
            }
        }

        if (collision.gameObject.tag == "Map" || collision.gameObject.tag == "Corridor")
        {
            spawnEffect();
        }
        else if (collision.gameObject.tag == "Object")
        {
            spawnEffect();
            collision.gameObject.GetComponent<Object>().getHit();
        }
        else if (collision.gameObject.tag == "Boss")
        {
            spawnEffect();
            collision.gameObject.GetComponent<Boss>().getHit();
        }
    }

    public void spawnEffect()
    {
        GameObject obj = Instantiate(hitEffect, transform.position, transform.rotation);
        // The effect is turned a further 90 degrees about Z relative to the projectile.
        obj.transform.Rotate(new Vector3(0f, 0f, 90f));
        Destroy(obj, 0.4f);
        // Deactivating keeps the object alive, so a pooled copy can be handed out again by
        // spawnFromPool.
        gameObject.SetActive(false);
    }

}
