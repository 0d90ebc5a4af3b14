using UnityEngine;

/// <summary>
/// A door on the track. The runner waits in _Trans while the door's clip plays and goes on when
/// it has ended; a trans door is then removed.
/// </summary>
public class DoorScript : MonoBehaviour
{
    public enum DoorType
    {
        _Trans,
        _Ending
    }
    public DoorType type;
    /// <summary>
    /// The clip the runner waits for; null when it waits for none.
    /// </summary>
    string waitClip;

    void Update()
    {
        if (waitClip != null && !GetComponent<Animation>().IsPlaying(waitClip))
        {
            waitClip = null;
            GameControl.instance.player.GetComponent<PlayerScript>().OnDoorAniEnd();
            if (type == DoorType._Trans)
            {
                Destroy(gameObject);
            }
        }
    }
    /// <summary>
    /// Makes this the ending door; the caller plays its "doorraise" clip.
    /// </summary>
    public void SetEnd()
    {
        type = DoorType._Ending;
        waitClip = "doorraise";
    }
    public void OnFaceHitTrans()
    {
        PlayerScript player = GameControl.instance.player.GetComponent<PlayerScript>();
        player.state = PlayerScript.PlayerState._Trans;
        player.rig.velocity = Vector3.zero;
        GetComponent<Animation>().Play("doortrans");
        waitClip = "doortrans";
    }
}
