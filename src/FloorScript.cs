using System.Collections;
using UnityEngine;

/// <summary>
/// The tile of a trap; a dead trap drops it from under the runner.
/// </summary>
public class FloorScript : MonoBehaviour
{
    public void DropDown()
    {
        StartCoroutine(Fall());
    }
    /// <summary>
    /// Falls as under gravity for one second, then is removed.
    /// </summary>
    IEnumerator Fall()
    {
        float v = 0;
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            v += 9.8f * Time.deltaTime;
            transform.position += Vector3.down * v * Time.deltaTime;
            yield return null;
        }
        Destroy(gameObject);
    }
}
