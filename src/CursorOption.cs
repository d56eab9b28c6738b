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
        // The persistent cursor, not a later scene's duplicate that destroys itself.
        cursorScript = CursorScript.Instance;
    }

    public void setCursor(){
        

        cursorScript.changeCursor(cursorTexture);
    }
}
