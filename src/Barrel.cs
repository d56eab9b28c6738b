/*
 * A destructible crate that loses health with each hit. It swaps to a more damaged sprite at 4, 3,
 * 2 and 1 health. At zero or below it unregisters from its parent BattleGround and destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Barrel : Object
{
    [SerializeField] private Sprite box0;
    [SerializeField] private Sprite box1;
    [SerializeField] private Sprite box2;
    [SerializeField] private Sprite box3;
    [SerializeField] private Sprite box4;

    protected override void setIndValues()
    {
        //Bomb hits only damage it for 1
        health = 6;
    }

    public override void getHit(int amount = 1)
    {
        // Starting from 6, a health of 5 matches no branch, so the first single hit keeps the
        // current sprite.
        health -= amount;
        if (health <= 0)
        {
            // The parent must carry a BattleGround component. It is told about the barrel before
            // the barrel is destroyed.
            transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            Destroy(gameObject);
        } else if (health == 1)
        {
            GetComponent<SpriteRenderer>().sprite = box4;
        } else if (health == 2)
        {
            GetComponent<SpriteRenderer>().sprite = box3;
        }
        else if (health == 3)
        {
            GetComponent<SpriteRenderer>().sprite = box2;
        }
        else if (health == 4)
        {
            GetComponent<SpriteRenderer>().sprite = box1;
        }

    }
}
