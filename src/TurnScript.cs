using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurnScript : MonoBehaviour
{
    Material mat;
    // Start is called before the first frame update
    void Start()
    {
        mat = gameObject.GetComponent<MeshRenderer>().material;
        StartCoroutine(Turn());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// 20 steps of -20 degrees (400 in total) over about 1 second, brightening the colour by 0.02
    /// per step. Then the parent object is destroyed.
    /// </summary>
    IEnumerator Turn()
    {
        for(int i=0;i<20;i++)
        {
            transform.Rotate(0,0,-20,Space.Self);
            mat.color = new Color(mat.color.r + 0.02f, mat.color.g + 0.02f, mat.color.b + 0.02f, mat.color.a);
            yield return new WaitForSeconds(0.05f);
        }
        Destroy(transform.parent.gameObject);
    }
}
