/*
 * An explosive barrel that blows up when something hits it, or when it collides with something
 * while moving faster than 5 units per second. Update records each frame's speed, and both
 * collisions and hits lead to explode. That method acts only once: it removes the barrel from the
 * BattleGround, hides it and schedules scanHits 0.2 seconds later, which damages everything within
 * radius 2 and then destroys the barrel.
 */
using System;
using System.Linq; //?? only seems to matter if defining new functions
using UnityEngine;
using Random = UnityEngine.Random;

public class ExplBarrel : Object
{
    [SerializeField] private GameObject explosionPrefab;

    /// <summary>
    /// Speed from the previous frame, used in onCollision because the collision response may
    /// already have changed the current velocity.
    /// </summary>
    float prevSpeed;
    bool exploded;

    // Update is called once per frame
    void Update()
    {
        prevSpeed = transform.GetComponent<Rigidbody2D>().velocity.magnitude;
    }

    protected override void setIndValues()
    {
        health = 1;
    }

    protected override void onCollision(Collision2D collision){
        if (prevSpeed > 5f)
            explode();
    }

    public override void getHit(int amount=1){
        explode();
    }

    protected void explode(){
        // Guard so that chained blasts, such as two barrels catching each other in scanHits,
        // trigger each barrel only once.
        if (!exploded)
            exploded = true;
        else
            return;

        transform.parent.GetComponent<BattleGround>().removeExplBarrel(gameObject);
        gameObject.SetActive(false);
        SoundManager.Instance.playSound(SoundManager.Sound.explosion,transform.position);
        Invoke("scanHits",.2f);

        // animate the explosion
        GameObject newExpl = Instantiate(explosionPrefab,transform.position, transform.rotation);
        newExpl.transform.position += new Vector3(0f,.5f,0f);
        Destroy(newExpl,.6f);
    }

    //scans for object or player hits
    protected void scanHits(){
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position,2f,-1);

        foreach (Collider2D hit in hits){

            if (hit.gameObject.tag == "Player")
                hit.gameObject.GetComponent<PlayerController>().getHit();
            else if (hit.gameObject.tag == "Object"){
                if (hit.gameObject != gameObject)
                    hit.gameObject.GetComponent<Object>().getHit(4);
            } else if (hit.gameObject.tag == "Enemy")
                hit.gameObject.GetComponent<Enemy>().getHit(4,true);


        }
        Destroy(gameObject);
    }
}
