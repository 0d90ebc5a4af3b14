using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds UI references for the present page: item image, skip button, double-reward button and
/// count text. No behaviour lives here.
/// </summary>
public class PresentScript : MonoBehaviour
{
    public Image presItem;
    public GameObject skipBtn;
    public Button doubleBtn;
    public Text presNum;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
