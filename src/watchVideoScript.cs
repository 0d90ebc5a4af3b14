/*
 * Runs the revive button's ten-second countdown. Update shrinks the fill and label and shows
 * GameControl's skip button once under 8. When time runs out it greys the button and calls
 * OnDieSkipClick. Item revives go through OnItemRejuClick.
 */
using UnityEngine;
using UnityEngine.UI;
public class watchVideoScript : MonoBehaviour
{
    public Image fill;
    public float countdown;

    public DelegateOnClickVideo OnClickReju;
    public Text countdownTxt;
    void Start()
    {

    }
    void Update()
    {
        if (countdown > 0)
        {
            countdown -= Time.deltaTime;
        }
        countdownTxt.text = ((int)countdown).ToString();
        if ((int)countdown < 8)
        {
            GameControl.instance.dieSkip.SetActive(true);
        }
        fill.fillAmount = countdown / 10;
        // Clamping to 0 means this branch runs only on the frame the timer crosses zero, so
        // OnDieSkipClick is called once.
        if (countdown < 0)
        {
            countdown = 0;
            countdownTxt.gameObject.SetActive(false);
            GetComponent<Image>().color = new Color(68 / 255.0f, 68 / 255.0f, 68 / 255.0f);
            OnDoingNothing();
        }
    }
    void OnEnable()
    {
        // Only the first death gets the countdown, and 9.99999 shows 9 at once. After a retry it
        // starts expired and grey, and Update never calls OnDieSkipClick because countdown is not
        // below 0.
        if (GameControl.instance.retryCount == 0)
        {
            countdown = 9.99999f;
            GetComponent<Image>().color = Color.white;
            countdownTxt.gameObject.SetActive(true);
            countdownTxt.text = ((int)countdown).ToString();
        }
        else
        {
            countdown = 0;
            countdownTxt.gameObject.SetActive(false);
            GetComponent<Image>().color = new Color(68 / 255.0f, 68 / 255.0f, 68 / 255.0f);
        } 
    }
    public void OnRetryClick(Transform btn)
    {
        GameControl.instance.StartCoroutine(GameControl.instance.ButtonEffect(btn));
        OnClickReju?.Invoke();
    }
    public void OnDoingNothing()
    {
        GameControl.instance.OnDieSkipClick();
    }
    public void OnItemRejuClick()
    {
        GameControl.instance.retryCount++;
        GameControl.instance.inventroy.UseItem(1);//减少道具
        GameControl.instance.ResetonRetry();
        GameControl.instance.RetryLevel();

    }

    public delegate void DelegateOnClickVideo();
}
