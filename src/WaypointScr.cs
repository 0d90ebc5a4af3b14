/*
 * Chooses the next track through GameControl. EndlessMode picks a random-track tier from the
 * elapsed timeCount, and LevelMode takes the next fixed track.
 */
using UnityEngine;
using UnityEngine.UI;
public class WaypointScr : MonoBehaviour {
    static float t;
	void Start () {
    }
	void Update () {
    }
    private void EndlessMode()
    {
        // Tier 0 below 10, tier 1 from 10 to under 30, tier 2 after that.
        if (GameControl.instance.timeCount < 10)
        {
            GameControl.instance.SetRandTrack_new(0);
        }
        else if (GameControl.instance.timeCount < 30)
        {
            GameControl.instance.SetRandTrack_new(1);
        }
        else
        {
            //最新需求：30秒后为逆时针7对7旋转／飞机70
            GameControl.instance.SetRandTrack_new(2);          
        }
    }
    private void LevelMode()
    {      
        GameControl.instance.SetNextTrack();    
    }
}
