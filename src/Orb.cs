/*
 * Removes itself on its first collision with any other collider.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement; //needed to reload scenes

public class Orb : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision){

        Destroy(gameObject);
    }
}
