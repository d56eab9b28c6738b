/*
 * Types out a fixed list of opening lines one letter at a time, waits newTextTime seconds between
 * lines, then fades the text and loads the next scene. letterIndex doubles as a state: a valid
 * index means a line is being typed, the line's length means it is complete, and -1 means the next
 * line is due. Fire1 either completes the current line at once or skips the wait to the next line.
 */
using System;
using System.Collections;
using System.Collections.Generic; //need for "Hashset"
using System.Linq; // used to extend systems
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Opening : MonoBehaviour
{
    private Text text;
    [SerializeField] public float newTextTime;
    [SerializeField] public float letterSpeed;
    private string[] openingScrawl; 
    private string printText;
    private int currIndex;
    private int letterIndex;
    private bool finished;
    private float nextLetterTime;


    // Start is called before the first frame update
    void Start()
    {

        text = GetComponent<Text>();
        openingScrawl = new string[]{"A long time ago on a planet far, far away...", "There was placeholder text...", "For now, this is where the instructions are: ", "'WASD' to move, 'Fire1' to shoot, 'R' to reload.", "'F' to teleport a short distance, '1' to teleport back to spawn.", "'Fire2' to hold enemies, '2' to push held enemies.", "'SPACE' to slow enemies.", "Stair tiles allow you to move to the next floor. The goal is to get as far as possible.", "This game is in early development."};
        currIndex = 0;
        nextLetterTime = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (finished){
            return;
        }
        // Example: with a letterSpeed of 20, one letter prints every 0.05 seconds, so a 40-letter
        // line takes 2 seconds before the newTextTime wait begins.
        if (Time.time > nextLetterTime && !finished){
            //new text just finished printing last letter, then wait for a set amount of time
            if (letterIndex == openingScrawl[currIndex].Length){
                letterIndex = -1;
                nextLetterTime = Time.time + newTextTime;
            } else if (letterIndex == -1){  //start new text
                currIndex += 1;
                text.text = "";
                letterIndex += 1;
            } else {  //print a normal letter
                nextLetterTime = Time.time + 1f/letterSpeed;
                text.text += openingScrawl[currIndex][letterIndex];
                letterIndex += 1;
            }

            //finished with the whole text
            if (currIndex == openingScrawl.Length){
                finished = true;
                StartCoroutine(fadeToBlack());
            }
        }
        if (Input.GetButtonDown("Fire1") && !finished){

            if (letterIndex == -1){  //start new text
                currIndex += 1;
                letterIndex = 0;
                text.text = "";
                nextLetterTime = 0;
            } else {  //whole scrawl printed instantly
                // The next Update sees the full length and starts the newTextTime wait, during
                // which another press jumps to the next line.
                text.text = openingScrawl[currIndex];
                letterIndex = openingScrawl[currIndex].Length;
            }

            //finished with the whole text
            if (currIndex == openingScrawl.Length){
                finished = true;
                StartCoroutine(fadeToBlack());
            }
        }

    }

    IEnumerator fadeToBlack(){
        Color currColor = text.color;
        float fadeSpeed = 5;
        // Alpha drops by 1/300 each frame whatever the frame time, so about 297 frames pass from
        // full opacity before the scene loads.
        while (currColor.a > 0.01){
            currColor.a -= 1/fadeSpeed * 10f/600f;
            text.color = currColor;
            yield return null;
        }
        startGame();
        
    }

    public void startGame(){
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

}
