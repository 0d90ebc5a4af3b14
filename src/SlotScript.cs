using UnityEngine;

public class SlotScript : MonoBehaviour
{
    private Vector3 lastPos = new Vector3(0, 0, 0);
    public ChooseScript cs;
    public BannerScript bs;
    public bool bBanner;
    public bool bChosen;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!bBanner)
        {
            if (bChosen)
            {
                // Spins the chosen preview by 0.05 each frame, so the speed depends on the frame
                // rate.
                transform.GetChild(0).RotateAroundLocal(Vector3.up, 0.05f);
            }

            // Scale comes from the curve evaluated at the slot's x position, so slots grow or
            // shrink as they slide.
            float pos = cs.translating.Evaluate(transform.localPosition.x);
            transform.localScale = new Vector3(pos, pos, pos);
        }
    }
}
