/*
 * Draws the player's health as heart icons under this UI object and rebuilds them whenever
 * LevelInfo's current or maximum health changes. Each heart stands for two health points and is
 * shown full, half or empty. Above 20 maximum health it shows one heart and a count instead. Every
 * rebuild destroys the objects held in hearts before creating new ones, so that array owns the
 * displayed icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    private LevelInfo levelInfo;
    private int currHealth;
    private int maxHealth;
    private bool spawnedLast = false;

    [SerializeField] public GameObject fullHeart;
    [SerializeField] public GameObject halfHeart;
    [SerializeField] public GameObject emptyHeart;
    public GameObject[] hearts;

    private void Start()
    {
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        currHealth = levelInfo.getPlayerHealth();
        maxHealth = levelInfo.getMaxPlayerHealth();
        // Starts as an empty array so the first rebuild has nothing to destroy.
        hearts = new GameObject[0];
        updateHealth();
    }

    private void Update()
    {
        if (currHealth != levelInfo.getPlayerHealth() || maxHealth != levelInfo.getMaxPlayerHealth()) {
            currHealth = levelInfo.getPlayerHealth();
            maxHealth = levelInfo.getMaxPlayerHealth();
            updateHealth();
        }
    }
    
    private void updateHealth() {
        //destroy all previous hearts
        
        foreach (GameObject h in hearts) {
            Destroy(h);
        } 

        // Large maxima switch to a compact form: a current health of 25 shows one heart with the
        // text x12.5.
        if (maxHealth > 20) {
            hearts = new GameObject[2];
            hearts[0] = Instantiate(fullHeart);
            hearts[0].transform.SetParent(transform);
            hearts[0].transform.localPosition = Vector3.zero;
            hearts[0].transform.localScale = new Vector3(1,1,1);
            hearts[0].GetComponent<RectTransform>().sizeDelta = new Vector2(48, 48);

            hearts[1] = new GameObject("NumHearts", typeof(Text));
            hearts[1].transform.SetParent(transform);
            hearts[1].transform.localPosition = Vector3.zero;
            hearts[1].transform.localScale = new Vector3(1,1,1);
            hearts[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(68, 0);
            Text text = hearts[1].GetComponent<Text>();
            text.text = "x" + (currHealth/2f);
            text.fontSize = 18;
            text.fontStyle = FontStyle.Bold;
            text.alignment = TextAnchor.MiddleLeft;
            text.font = levelInfo.getFont();
            
        } else {
            // Integer division drops an odd last point, so a maximum of 7 gives 3 hearts.
            hearts = new GameObject[maxHealth/2];
        
            //create health hearts  
            spawnedLast = false;
            // The halfDamage animation plays on one heart at the edge of remaining health: the
            // half heart, otherwise the first empty heart, otherwise the last full heart at full
            // health. The spawnedLast flag keeps later empty hearts from playing it again.
            for (int i = 0; i < hearts.Length; i++) {
                // Heart i covers points 2i+1 and 2i+2. With 3 of 6 health, heart 0 is full, heart
                // 1 (points 3 and 4) is half and heart 2 is empty.
                if ((2 * (i + 1) - 1) == currHealth) {
                    hearts[i] = Instantiate(halfHeart);
                    spawnedLast = true;
                    hearts[i].GetComponent<Animator>().Play("halfDamage");
                } else if (2 * (i+1) > currHealth) {
                    hearts[i] = Instantiate(emptyHeart);
                    if (!spawnedLast) {
                        spawnedLast = true;
                        hearts[i].GetComponent<Animator>().Play("halfDamage");
                    }
                } else {
                    hearts[i] = Instantiate(fullHeart);
                    if (i == hearts.Length-1) {
                        hearts[i].GetComponent<Animator>().Play("halfDamage");
                        spawnedLast = true;
                    }
                }

                hearts[i].transform.SetParent(transform);
                hearts[i].transform.localPosition = Vector3.zero;
                hearts[i].transform.localScale = new Vector3(1,1,1);
                hearts[i].GetComponent<RectTransform>().sizeDelta = new Vector2(48, 48);
                // Hearts sit 44 px apart but are 48 px wide, so neighbouring hearts overlap
                // slightly.
                hearts[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(i * 44, 0);
            }
        }
    }
}
