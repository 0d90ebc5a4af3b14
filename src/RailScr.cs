using UnityEngine;

public class RailScr : MonoBehaviour
{
    /// <summary>
    /// Cached in Start, so SetAnimState must not be called before this object's Start has run.
    /// </summary>
    private Animator floorAnim;
    // Start is called before the first frame update
    void Start()
    {
        floorAnim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void SetAnimState()
    {
        // Sets the animator parameter "rotateIndex" to 4; the animator controller decides what
        // state that selects.
        floorAnim.SetInteger("rotateIndex", 4);
    } 
}
