using UnityEngine;

public class WhirlpoolScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
        // The rotation is per frame, not scaled by frame time, so the spin speed follows the frame
        // rate.
        transform.Rotate(0, 0, -5, Space.Self);
	}
}
