/*
 * Keeps one persistent sound player. Looping music goes through a single long-lived AudioSource,
 * and one-shot effects go through short-lived objects. Awake makes the first instance the shared
 * Instance, keeps it across scene loads, destroys later copies, and sets up the rate-limit timers
 * and the music source. Clips are looked up by enum value in soundArray, and each entry's own
 * volume is multiplied by the global volume. Effects first pass through canPlaySound, which
 * throttles a few sounds by the time since they last played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;
    public SoundAudioClip[] soundArray;
    public float volume;
    private float pitch;

    /// <summary>
    /// Holds the last play time for rate-limited sounds; checkDict refuses any sound that has no
    /// entry here.
    /// </summary>
    private Dictionary<Sound, float> timerDict;

    private GameObject musicPlayer;
    private AudioSource musicSource;
    private SoundAudioClip musicSAC;

    public enum Sound
    {
        laser, 
        enemyLaser,
        doorClose,
        doorOpen,
        door,
        hold,
        blink,
        hit,
        dying,
        playerHit,
        dungeonMusic,
        step1,
        step2,
        metalStep1,
        buttonHover,
        buttonClick,
        batonSwing,
        heal,
        explosion
    }

    [System.Serializable]
    public class SoundAudioClip
    {
        public Sound sound;
        public AudioClip clip;
        public float indVolume;
    }

    /// <summary>
    /// Setting the pitch updates the music at once, while effects pick it up only when they start.
    /// </summary>
    public float Pitch {
        get {
            return pitch;
        }
        set {
            pitch = value;
            if (musicSource != null) {
                musicSource.pitch = value;
            }
        }
    }

    public void playMusic(Sound sound) {
        // Recreates the music object when the reference is null, so music can start without the
        // one made in Awake.
        if (musicPlayer == null) {
            musicPlayer = new GameObject("Music");
            musicSource = musicPlayer.AddComponent<AudioSource>();
        }

        musicSAC = getSAC(sound);
        musicSource.clip = musicSAC.clip;
        // The final volume is the global volume times the entry's own, so 0.5 and 0.8 give 0.4.
        musicSource.volume = volume * musicSAC.indVolume;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void setVolume(float newVolume) {
        volume = newVolume;
        // Music volume is only updated after a track has been chosen, and effects that are already
        // playing keep their volume.
        if (musicSAC != null) {
            musicSource.volume = newVolume * musicSAC.indVolume;
        }
    }

    public void pauseMusic() {
        musicSource.Pause();
    }

    public void unpauseMusic() {
        musicSource.UnPause();
    }

    public void stopMusic() {
        musicSource.Stop();
    }


    public void playSound(Sound sound, Vector2 position) {
        if (!(canPlaySound(sound))) {
            return;
        }

        // Each effect gets its own object, destroyed after the clip's length, so overlapping
        // sounds do not cut each other off.
        GameObject g = new GameObject("Sound");
        g.transform.position = position;
        AudioSource source = g.AddComponent<AudioSource>();
        SoundAudioClip sac = getSAC(sound);
        source.clip = sac.clip;
        source.maxDistance = 100f;
        // The sound is fully 3D, with linear falloff to silence at 100 units and no Doppler shift.
        source.spatialBlend = 1f;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.dopplerLevel = 0f;
        source.volume = volume * sac.indVolume;
        source.pitch = pitch;

        // The hold sound is faded in and then out instead of playing at a flat volume.
        if (sound == Sound.hold) {
            StartCoroutine(decreaseVolume(source));
        }

        source.Play();
        Destroy(g, source.clip.length);
    }

    private IEnumerator decreaseVolume(AudioSource source) {
        if (source == null) {
            yield break;
        }

        // The volume ramps up over length*40 frames and down over length*20. For example, a 0.5 s
        // clip at volume 0.8 rises by 0.04 per frame for 20 frames, then falls by 0.08 per frame
        // for 10.
        float length = source.clip.length;
        float increaseAmount = source.volume / (length * 40);
        float decreaseAmount = source.volume / (length * 20);
        source.volume = 0;
        // Stops early if the source is destroyed first, as at low frame rates.
        for (int i = 0; i < length * 40 && source != null; i+=1) {
            source.volume += increaseAmount;
            yield return null;
        }

        for (int i = 0; i < length * 20 && source != null; i+=1) {
            source.volume -= decreaseAmount;
            yield return null;
        }
    }

    /// <summary>
    /// Works like the positional overload, except the object stays at the world origin.
    /// </summary>
    public void playSound(Sound sound) {
        if (!(canPlaySound(sound))) {
            return;
        }

        GameObject g = new GameObject("Sound");
        AudioSource source = g.AddComponent<AudioSource>();
        SoundAudioClip sac = getSAC(sound);
        source.clip = sac.clip;
        source.maxDistance = 100f;
        source.spatialBlend = 1f;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.dopplerLevel = 0f;
        source.volume = volume * sac.indVolume;
        source.pitch = pitch;

        if (sound == Sound.hold) {
            StartCoroutine(decreaseVolume(source));
        }

        source.Play();
        Destroy(g, source.clip.length);
    }


    /// <summary>
    /// Sounds not listed in the switch are always allowed to play.
    /// </summary>
    private bool canPlaySound(Sound sound) {
        bool canPlay = true;

        switch (sound) {
            case Sound.hold:
                canPlay = checkDict(sound, .3f);
                break;
            case Sound.step1:
                // The step delay is the inverse of player speed times frame time, so faster
                // movement or longer frames shorten the gap between steps.
                canPlay = checkDict(sound, 1 / (LevelInfo.Instance.getPlayerSpeed() * Time.deltaTime));
                break;
            case Sound.step2:
                canPlay = checkDict(sound, 1 / (LevelInfo.Instance.getPlayerSpeed() * Time.deltaTime));
                break;
        }

        return canPlay;
    }

    private bool checkDict(Sound sound, float timeDelay) {
        if (timerDict.ContainsKey(sound)) {
            // The timestamp only moves when play is allowed, so a refused call does not push back
            // the next permitted one.
            if (timerDict[sound] + timeDelay < Time.time) {
                timerDict[sound] = Time.time;
                return true;
            } else {
                return false;
            }
        } else {
            return false;
        }
    }

    /// <summary>
    /// Runs a linear search and returns the first matching entry; if the sound is missing, it logs
    /// an error and returns null.
    /// </summary>
    private SoundAudioClip getSAC(Sound sound) {
        foreach (SoundAudioClip s in soundArray) {
            if (s.sound == sound) {
                return s;
            }
        }
        Debug.LogError("Sound " + sound + " was not found.");
        return null;
    }

    private void Awake() {
        // Only the first instance initialises. The timers start at zero, so each throttled sound
        // may play once its delay has passed since startup.
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);

            timerDict = new Dictionary<Sound, float>();
            timerDict[Sound.hold] = 0f;
            timerDict[Sound.step1] = 0f;
            timerDict[Sound.step2] = 0f;
            timerDict[Sound.metalStep1] = 0f;
            pitch = 1f;

            musicPlayer = new GameObject("Music");
            musicSource = musicPlayer.AddComponent<AudioSource>();
            DontDestroyOnLoad(musicPlayer);
        } else {
            if (Instance != this) {
                Destroy(gameObject);
            }
        }
    }
}
