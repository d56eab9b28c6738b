/*
 * Fades the Image on this object toward a target alpha in unscaled time, so the fade still runs
 * while timeScale is zero. Once the fade ends, it tells the scene's LevelInfo object to advance,
 * reload or handle death. Callers start it through fadeScreen, and the Image it fades is fetched
 * in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeScreen : MonoBehaviour
{
    private Image screen;
    // Start is called before the first frame update
    void Start()
    {
        screen = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void fadeScreen(float alpha, float time, string type) {
        StartCoroutine(fade(alpha, time, type));
    }

    // type = "NEXT" or "LOAD" or "DEATH"
    private IEnumerator fade(float alpha, float time, string type) {
        // The short delay comes before any alpha change, and because WaitForSecondsRealtime is
        // used it is not stretched by timeScale.
        yield return new WaitForSecondsRealtime(0.2f);

        // The rate covers one whole alpha unit per time seconds, so a time of 0.5 moves alpha by 2
        // per second.
        float fadeSpeed = (1/time); //Amount per second/'s (alpha)
        Color newColor = screen.color;

        // The loop stops once alpha is within 0.1 of the target and then snaps to it, so it ends
        // even when a frame's step overshoots.
        while (Mathf.Abs(newColor.a - alpha) > 0.1f) {
            if (newColor.a >= alpha) {
                newColor.a -= fadeSpeed*Time.unscaledDeltaTime;
                screen.color = newColor;
            } else {
                newColor.a += fadeSpeed*Time.unscaledDeltaTime;
                screen.color = newColor;
            }
            yield return null;
        }
        
        newColor.a = alpha;
        screen.color = newColor;


        LevelInfo levelInfo = GameObject.Find("LevelInfo").GetComponent<LevelInfo>();
        // A type string other than these three still fades but calls nothing afterwards.
        if (type == "NEXT") {
            levelInfo.actuallyNextFloor();
        } else if (type == "LOAD") {
            levelInfo.actuallyLoadFloor();
        } else if (type == "DEATH") {
            levelInfo.actuallyDie();
        }
    }
}
