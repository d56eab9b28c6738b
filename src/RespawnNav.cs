/*
 * Drives the menu shown after death: a child Panel fades out at start, and the buttons reload the
 * previous scene in build order, return to scene 0 or quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RespawnNav : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(fade());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator fade(){
        
        Image panel = transform.Find("Panel").GetComponent<Image>();
        Color newColor = panel.color;

        float fadeSpeed = 1;

        // Alpha falls by one per second, so a fully opaque panel is removed after about 0.9
        // seconds.
        while (newColor.a > .1f){
            newColor.a -= fadeSpeed * Time.deltaTime;
            panel.color = newColor;
            yield return null;
        }
        Destroy(transform.Find("Panel").gameObject);
    }

    public void respawnGame(){
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }

    public void buttonClick(){
        SoundManager.Instance.playSound(SoundManager.Sound.buttonClick);
    }

    public void mainMenu(){
        SceneManager.LoadScene(0);
    }

    public void quitGame(){
        Application.Quit();
    }
}
