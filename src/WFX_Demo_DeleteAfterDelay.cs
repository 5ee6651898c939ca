/*
 * Counts delay down by each frame's time and destroys its object once delay drops below zero.
 */
using UnityEngine;

public class WFX_Demo_DeleteAfterDelay : MonoBehaviour
{
    public float delay = 1f;
    void Update()
    {
        delay -= Time.deltaTime;
        if (delay < 0f) Destroy(gameObject);
    }
}
