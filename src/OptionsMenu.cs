/*
 * Fills the resolution dropdown from Screen.resolutions with size and aspect labels, and restores
 * the saved resolution, volume and fullscreen choice from PlayerPrefs, applying each at start. The
 * public setters apply a new choice and save it under the same keys Start reads, so settings carry
 * over between runs.
 */
using System;
using System.Collections.Generic;  //needed to create "Lists"
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class OptionsMenu : MonoBehaviour
{
    [SerializeField] public Dropdown dropdown;
    [SerializeField] public Toggle toggle;
    [SerializeField] public Slider slider;
    private Resolution[] resolutions;


    // Start is called before the first frame update
    void Start()
    {

        resolutions = Screen.resolutions;

        dropdown.ClearOptions();
        List<string> options = new List<string>();
        int currResIndex = 0;

        float actualResX = PlayerPrefs.GetFloat("ResX",Screen.currentResolution.width);
        float actualResY = PlayerPrefs.GetFloat("ResY",Screen.currentResolution.height);

        for (int i = 0; i < resolutions.Length; i += 1){
            string newOption = resolutions[i].width + " x " + resolutions[i].height + " " + getAspectRatio(resolutions[i].width,resolutions[i].height);
            options.Add(newOption);
            // If no listed mode matches the saved size, entry 0 stays selected and is applied.
            if (resolutions[i].width == actualResX && resolutions[i].height == actualResY){
                currResIndex = i;
            }

        }

        //grab current info from PlayerPrefs
        slider.value = PlayerPrefs.GetFloat("Volume",1);
        SoundManager.Instance.volume = slider.value;

        dropdown.AddOptions(options);
        dropdown.value = currResIndex;
        dropdown.RefreshShownValue();

        // Applied at start so the screen matches the saved choice even if the user never changes
        // it.
        setResolution(currResIndex);
        if (PlayerPrefs.GetInt("FullScreen",1) == 1)
            toggle.isOn = true;
        else
            toggle.isOn = false;
        Screen.fullScreen = toggle.isOn;
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    //pretty basic implementation
    private string getAspectRatio(int width, int height){
        int n1 = width;
        int n2 = height;

        int count = 0;
        // Euclid's algorithm, capped at 10 steps. Example: 1920x1080 takes 4 steps to reach 120,
        // giving (16:9); 1366x768 reduces only to 2, and 683 exceeds 20, so the label is empty.
        while (n2 != 0 && count < 10){
            count += 1;
            int temp = n2;
            n2 = n1 % n2;
            n1 = temp;
        }
        //estimate of screen shape, ugly
        if (count == 10 || width/n1 > 20)
            return "";
        return "(" + width/n1 + ":" + height/n1 + ")";

    }

    public void setResolution(int resInd){
        // resInd indexes the same array the dropdown was built from, so dropdown positions map
        // straight to modes.
        Resolution res = resolutions[resInd];
        Screen.SetResolution(res.width,res.height,Screen.fullScreen);
        PlayerPrefs.SetFloat("ResX",res.width);
        PlayerPrefs.SetFloat("ResY",res.height);

    }

    public void setVolume(float volume){
        SoundManager.Instance.setVolume(volume);
        PlayerPrefs.SetFloat("Volume",volume);
    }

    public void setFullScreen(bool isFullScreen){
        Screen.fullScreen = isFullScreen;
        if (isFullScreen)
            PlayerPrefs.SetInt("FullScreen",1);
        else
            PlayerPrefs.SetInt("FullScreen",0);
    }
}
