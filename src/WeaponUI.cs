/*
 * Drives the weapon HUD: an ammo count text under this object and a reload bar found under the
 * player's object. Start locates both and shows full ammo. Callers then update the ammo count and
 * step the reload bar as it drains.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponUI : MonoBehaviour
{
    private Text ammo;
    private GameObject reloadBar;
    private GameObject player;
    // Start is called before the first frame update
    void Start()
    {
        ammo = transform.Find("Ammo").GetComponent<Text>();
        player = GameObject.FindGameObjectWithTag("Player");
        reloadBar = player.transform.Find("Reload Bar").gameObject;

        updateAmmo(player.GetComponent<Shooting>().maxAmmo);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void readyReloadBar()
    {
        SpriteRenderer parent = reloadBar.GetComponent<SpriteRenderer>();
        Color parentColor = parent.color;
        // GetComponentsInChildren also returns the parent's own renderer, so the loop covers the
        // parent as well.
        SpriteRenderer[] children = reloadBar.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer child in children)
        {
            Color childColor = child.color;
            childColor.a = 1f;
            child.color = childColor;
        }
        parentColor.a = 1f;
        parent.color = parentColor;
        
    }

    public void updateReloadBar(float amount, bool isEnded) {
        SpriteRenderer bar = reloadBar.transform.Find("Bar").GetComponent<SpriteRenderer>();
        if (isEnded) {
            // Resets the bar to full width at its starting position before hiding it, ready for
            // the next reload.
            bar.transform.localScale = new Vector3(1, 1, 1);
            bar.transform.localPosition = new Vector3(0, 0, 2);
            reloadBar.SetActive(false);
        } else {
            reloadBar.SetActive(true);
            // Shrinks the width by amount and shifts the bar left by half of that, which keeps the
            // left edge fixed for a one-unit bar: amount 0.2 gives scale 0.8 and moves x 0.1 to
            // the left.
            bar.transform.localScale -= new Vector3(1,0,0) * amount;
            bar.transform.localPosition -= new Vector3(0.5f, 0, 0) * amount;
        }
    }

    public void updateAmmo(int newAmmo) {
        // Only the current count changes; the part after the slash is fixed text.
        ammo.text = newAmmo + "/..";
    }
}
