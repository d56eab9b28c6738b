using System;
using System.Linq; //?? only seems to matter if defining new functions
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Enemy variant whose stats are per-type multipliers; health is 3 and the weapon is looked up by
/// the name "blaster".
/// </summary>
public class Trooper : Enemy
{
    protected override void setIndValues()
    {
        indFireRate = 1;
        indSight = 1;
        indSpeed = 1;
        indHealth = 3;
        indBulletSpeed = 1;
        weaponName = "blaster";
    }

    
}
