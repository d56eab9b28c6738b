/*
 * Shows the current floor number from LevelInfo in this object's Text, rewriting the text every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusBar : MonoBehaviour
{
    private LevelInfo levelInfo;
    private Text text;

    void Start()
    {
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        text = GetComponent<Text>();

    }

    // Update is called once per frame
    void Update()
    {
        text.text = "Floor: " + levelInfo.getFloor();
    }
}
