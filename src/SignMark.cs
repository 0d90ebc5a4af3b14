/*
 * Plays the sign mark's animation when SignToggle asks for it.
 */
using UnityEngine;

public class SignMark : MonoBehaviour
{
    public void PlayEffect()
    {
        transform.GetComponent<Animation>().Play("signmarkanim");
    }
}
