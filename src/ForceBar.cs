/*
 * Shows a force meter as a UI fill whose width tracks LevelInfo's current and maximum force, and
 * can blink both the bar and the fill red. Start caches the Fill and Bar images found by name,
 * along with their colours. Update then polls LevelInfo every frame and resizes the fill only when
 * either value has changed. The flash coroutine puts the cached colours back when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ForceBar : MonoBehaviour
{
    private GameObject fill;
    private GameObject bar;
    private LevelInfo levelInfo;
    private float currForce;
    private float maxForce;
    private float barSize;

    private Image fillImage;
    private Image barImage;
    private Color origColor;
    private Color barColor;

    // Start is called before the first frame update
    void Start()
    {
        fill = GameObject.Find("Fill");
        bar = GameObject.Find("Bar");
        fillImage = fill.GetComponent<Image>();
        barImage = bar.GetComponent<Image>();
        origColor = fillImage.color;
        barColor = barImage.color;

        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        barSize = gameObject.GetComponent<RectTransform>().rect.width;
        currForce = levelInfo.getForceBar();
        maxForce = levelInfo.getMaxForceBar();
        updateBar(currForce/maxForce);
    }

    // Update is called once per frame
    void Update()
    {
        // Both values are compared, so a change to the maximum alone also resizes the fill.
        if (levelInfo.getForceBar() != currForce || levelInfo.getMaxForceBar() != maxForce) {
            currForce = levelInfo.getForceBar();
            maxForce = levelInfo.getMaxForceBar();
            updateBar(currForce/maxForce);
        }
    }

    private void updateBar(float percentage) {
        // The width is re-read on each update, so a resized bar still scales the fill correctly.
        barSize = gameObject.GetComponent<RectTransform>().rect.width;
        // Pulls the fill's right edge in by the empty share of the bar: a 200 px bar at 30 of 120
        // force (0.25) gives an x offset of -150.
        fill.GetComponent<RectTransform>().offsetMax = new Vector2( -barSize * (1f-percentage), fill.GetComponent<RectTransform>().offsetMax.y);
    }

    public void flashRed() {
        StartCoroutine(flash(0.35f));
    }

    private IEnumerator flash(float time) {
        float currTime = 0f;
        float interval = 0.075f;
        float nextInterval = 0f;
        bool flash = false;

        Color newColor = new Color(124/255f, 0, 30/255f, 1);
        while (currTime < time) {
            // This uses scaled deltaTime, so the flash stalls while timeScale is zero.
            currTime += Time.deltaTime;

            // Colours swap at most every 0.075 s over 0.35 s in total, and the first swap, to red,
            // happens on the first frame.
            if (currTime > nextInterval) {
                nextInterval = currTime + interval;

                if (flash) {
                    barImage.color = barColor;
                    fillImage.color = origColor;
                } else {
                    barImage.color = newColor;
                    fillImage.color = newColor;
                }

                flash = !flash;
            }

            yield return null;
        }

        // Restores the cached colours whichever phase the last swap left the bar in.
        fillImage.color = origColor;
        barImage.color = barColor;
    }
}
