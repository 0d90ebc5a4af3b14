/*
 * Shows one sign-in day as signed or unsigned by swapping the background and reward sprites and
 * showing or hiding the mark; the mark's effect plays only once bInit is set.
 */
using UnityEngine;
using UnityEngine.UI;
public class SignToggle : MonoBehaviour
{
    public Toggle tg;
    public Image img_bg;
    public Image img_reward;
    public Sprite bg_unsigned;
    public Sprite bg_signed;
    public Sprite reward_unsigned;
    public Sprite reward_signed;
    public GameObject sign;
    public bool bInit;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OnToggle()
    {
        if (!tg.isOn)
        {
            img_bg.sprite = bg_unsigned;
            img_reward.sprite = reward_unsigned;
            sign.SetActive(false);
        }
        else
        {
            img_bg.sprite = bg_signed;
            img_reward.sprite = reward_signed;
            sign.SetActive(true);
            // Signup.InitToggles sets bInit only after it has set this toggle's isOn, so until
            // then the mark appears without the effect.
            if (bInit)
            {
                sign.GetComponent<SignMark>().PlayEffect();
            }
        }
    }
}
