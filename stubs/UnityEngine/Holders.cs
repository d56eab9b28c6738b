// Stand-in for Unity's renderer, animator, camera and audio components: plain holders of what a
// renderer, a sound device or a monitor would use. No drawing, no sound. Not Unity itself.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        /// <summary>
        /// Rect and pivot are ignored and only the texture's name is kept, unlike Unity, which cuts
        /// that area out as the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public enum FontStyle { Bold }
    public enum TextAnchor { MiddleLeft }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public bool flipX;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        // The state last played, for the host to show.
        public string state { get; private set; } = "";
        public void Play(string stateName) => state = stateName;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        internal static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        // The screen centre is the camera's position.
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position +
            new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);
        public Vector3 WorldToScreenPoint(Vector3 w) => new Vector3(
            (w.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f, (w.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f, 0);
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public enum AudioRolloffMode { Linear }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, maxDistance = 500, spatialBlend, dopplerLevel = 1;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }
        bool paused;

        /// <summary>
        /// isPlaying stays true until Stop or Pause, even for a clip that does not loop; in Unity
        /// it turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; paused = false; }
        public void Pause() { paused = isPlaying; isPlaying = false; }
        public void UnPause() { isPlaying = isPlaying || paused; paused = false; }
        public void Stop() { isPlaying = paused = false; }
    }
}
