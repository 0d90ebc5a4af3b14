/*
 * Drives one wall. Its Animation plays once, when the wall's screen x first drops below the screen
 * width, and a child Animator's bPlay follows whether the player is hit by a 6-unit ray cast
 * backward from the wall. PlayShrink starts the shrink clip, and OnEndofShrink clears the player's
 * trickNumWalls and destroys the wall.
 */
using UnityEngine;

public class WallScript : MonoBehaviour
{
    Animation ani;    
    bool bPlayd;
    public enum WallType
    {
        _Normal,
        _Danger,
        _Strech,
        _Trick,
        _Dizz
    }
    public WallType type;
    RaycastHit[] fwdHits;
    Ray fwdRay;
    public int trickNum;
    public GameObject showTrickNum;
    Animator wallAnimator;
    void Awake()
    {
        ani = gameObject.GetComponent<Animation>();
        
        // The first child may have no Animator; in that case Update skips the ray check.
        wallAnimator = transform.GetChild(0).GetComponent<Animator>();
    }
    // Update is called once per frame
    void Update()
    {
        if (!bPlayd)
        {
            if (Camera.main.WorldToScreenPoint(transform.position).x < Screen.width)
            {
                ani.Play();
                bPlayd = true;
            }
        }
        if (wallAnimator!=null)
        {
            Vector3 fwdPos = transform.position + transform.up * 0.5f;//Get the position from which the laser will fire.
            fwdRay = new Ray(fwdPos, -transform.forward);
            fwdHits = Physics.RaycastAll(fwdRay, 6f);
            if (fwdHits.Length == 0)
            {
                wallAnimator.SetBool("bPlay", false);
            }
            else
            {
                // bPlay becomes true as soon as any hit is tagged Player, and false when no hit
                // is.
                foreach (RaycastHit i in fwdHits)//iterate through the hits determined by the Raycast.
                {
                    if (i.collider.gameObject.tag == "Player")
                    {
                        wallAnimator.SetBool("bPlay", true);
                        return;
                    }
                }
                wallAnimator.SetBool("bPlay",false);
            }
        }

    }
    public void PlayShrink()
    {
        ani.Play("shrink_model");
    }
    public void OnEndofShrink()
    {
        GameControl.instance.player.GetComponent<PlayerScript>().trickNumWalls.Clear();
        Destroy(gameObject);
    }
}
