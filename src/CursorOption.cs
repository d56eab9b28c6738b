using System; //need to grab system.float
using UnityEngine; //needed if want script to act like a monobehavior
using Random = UnityEngine.Random;

public class CursorOption : MonoBehaviour
{

    [SerializeField] public Texture2D cursorTexture;
    private CursorScript cursorScript;

    // Start is called before the first frame update
    void Start()
    {
        // Needs an active object named "Cursor" holding CursorScript in the scene.
        cursorScript = GameObject.Find("Cursor").GetComponent<CursorScript>();
    }

    public void setCursor(){
        

        cursorScript.changeCursor(cursorTexture);
    }
}
