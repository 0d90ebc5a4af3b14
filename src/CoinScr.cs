using UnityEngine;

/// <summary>
/// A coin: the runner picks it up on touch, or the magnet makes it fly to the runner.
/// </summary>
public class CoinScr : MonoBehaviour
{
    public bool bLift;
    public bool bFly;
    public bool bAttract;

    void Update()
    {
        if (bAttract && !bLift)
        {
            bFly = true;
            Vector3 to = GameControl.instance.player.transform.position - transform.position;
            if (to.magnitude < 0.3f)
            {
                Lift();
            }
            else
            {
                transform.position += to.normalized * 15 * Time.deltaTime;
            }
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !bLift)
        {
            Lift();
        }
    }
    void Lift()
    {
        bLift = true;
        GameControl.instance.coinNum++;
        GameControl.instance.coinTxt.text = GameControl.instance.coinNum.ToString();
        GameControl.instance.coinTxt_cho.text = GameControl.instance.coinNum.ToString();
        Destroy(gameObject);
    }
}
