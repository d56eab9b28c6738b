using System;
using UnityEngine;



/// <summary>
/// Base for breakable props; subclasses set their health in setIndValues, which runs after Start
/// schedules makeValid.
/// </summary>
public abstract class Object : MonoBehaviour
{
    protected int health = 6;
    protected bool valid;

    protected abstract void setIndValues();



    // Start is called before the first frame update
    void Start()
    {
        // For 0.3 seconds after spawning the object is invalid, so one that spawned overlapping
        // the map gets removed.
        Invoke("makeValid",.3f);
        setIndValues();
    }


    // makes it valid after momvement 
    private void makeValid(){
        valid = true;
    }


    //automatically called
    void OnCollisionEnter2D(Collision2D collision){
        onCollision(collision);
    }

    //when it collides with something (basic default is destroying it with map)
    protected virtual void onCollision(Collision2D collision){
        // The projectile checks are redundant given the "Map" check; only map contact counts.
        if (collision.gameObject.tag != "Projectile" && collision.gameObject.tag != "EnemyProjectile" && collision.gameObject.tag == "Map"){
            if (!valid)
            Destroy(gameObject);
        }
    }

    //basic behavior is to remove from  count
    public virtual void getHit(int amount = 1){
        health -= amount;
        if (health <= 0){
            // Assumes the parent holds the BattleGround that tracks barrel counts.
            transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            Destroy(gameObject);
        }
    }







}
