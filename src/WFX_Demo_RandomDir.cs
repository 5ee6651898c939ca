/*
 * Sets a random rotation once in Awake, with each Euler angle drawn between min and max; with the
 * default values only the y angle varies.
 */
using UnityEngine;

public class WFX_Demo_RandomDir : MonoBehaviour
{
    public Vector3 min = new Vector3(0f, 0f, 0f);
    public Vector3 max = new Vector3(0f, 360f, 0f);

    void Awake()
    {
        transform.eulerAngles = new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
    }
}
