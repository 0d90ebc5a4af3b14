/*
 * Makes its button usable only when a reward video is cached, checked once each time the button is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;
public class WatchDoubleScript : MonoBehaviour
{
    private void OnEnable()
    {
        if (GameControl.instance.vaCached)
        {
            GetComponent<Button>().interactable = true;
        }
        else
        {
            GetComponent<Button>().interactable = false;
        }
    }
}
