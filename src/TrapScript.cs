/*
 * Records a trap's kind and gives it that kind's material.
 */
using UnityEngine;

public class TrapScript : MonoBehaviour
{
    public enum TrapType
    {
        _Dead,
        _Freeze,
        _Mist,
        _Speed,
        _Forward,
        _Backward
    }
    public TrapType type;
    public bool bStepped;
    public Material[] mats;
    public void SetMatByType()
    {
        // mats is indexed by the enum's position, so it needs six materials in enum order.
        gameObject.transform.GetComponent<MeshRenderer>().material = mats[(int)type];
    }

}
