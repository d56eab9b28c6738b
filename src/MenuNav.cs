using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class MenuNav : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        //PlayerPrefs persists, so make sure our volume data is synced up
        SoundManager.Instance.volume = PlayerPrefs.GetFloat("Volume",1);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void startGame(){
        // Delay of 0.4 seconds lets the click sound play before the scene changes.
        Invoke("actuallyStartGame",.4f);
    }

    private void actuallyStartGame(){
        
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
    public void quitGame(){
        Application.Quit();
    }

    public void buttonHover(){
        SoundManager.Instance.playSound(SoundManager.Sound.buttonHover);
    }

    public void buttonClick(){
        SoundManager.Instance.playSound(SoundManager.Sound.buttonClick);
    }


    //literally destroy everything and return to main menu
    public void quitToMenu(){
        // Toggles pause off so timeScale is back to 1 before the menu loads; this assumes the game
        // is currently paused.
        resumeGame();
        SoundManager.Instance.stopMusic();
        // Destroying the persistent singleton resets the run for a new game.
        Destroy(LevelInfo.Instance.gameObject);
        SceneManager.LoadScene(0);
    }

    public void resumeGame(){
        LevelInfo.Instance.pauseGame();
    }
}
