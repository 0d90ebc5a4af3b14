/*
 * Runs a three-second countdown on a button, draining its fill image; when time runs out it shows
 * the watch-video revive option in its place and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
public class RejuvButtonScript : MonoBehaviour
{
    public Image fill;
    public float countdown;
    public GameObject dieWatch;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (countdown>0){
            countdown -= Time.deltaTime;
        }
        // Fill falls from 1 to 0 as countdown goes from 3 to 0, so with 1.5 seconds left the image
        // is half full.
        fill.fillAmount = countdown/3;
        if (countdown < 0)
        {
            countdown = 0;
            dieWatch.SetActive(true);
            GameControl.instance.dieCountdown.SetActive(true);
            GameControl.instance.rejuBtnTxt.text = "免费复活";
            dieWatch.GetComponent<watchVideoScript>().OnClickReju = GameControl.instance.OnRetryClick;
            gameObject.SetActive(false);
        }
    }
    private void OnEnable()
    {
        countdown = 3;
        GetComponent<Image>().color = Color.white;
    }
}
