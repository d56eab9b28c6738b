/*
 * A persistent singleton that hides the system cursor every frame and draws cursorTexture instead.
 * The image is 64 by 64 pixels, centred on the mouse in OnGUI. changeCursor swaps the texture for
 * later frames.
 */
using UnityEngine;

public class CursorScript : MonoBehaviour
{

    public static CursorScript Instance;

    [SerializeField] private Texture2D cursorTexture;

    private float cursorX = 64;
    private float cursorY = 64;

    private void Awake()
    {
        // The first instance survives scene loads. Any later copy destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        } else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Cursor.visible = false;
    }

    public void changeCursor(Texture2D newCursor)
    {
        cursorTexture = newCursor;
    }

    private void OnGUI()
    {
        // GUI mouse coordinates start at the top-left. Subtracting half the size places the
        // texture's centre on the pointer.
        GUI.DrawTexture(new Rect(Event.current.mousePosition.x - (cursorX / 2f), Event.current.mousePosition.y - (cursorY / 2f), cursorX, cursorY), cursorTexture);
    }
}
