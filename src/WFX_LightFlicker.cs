/*
 * Switches the attached light on and off, keeping each state for about time seconds of scaled
 * frame time. Start sets the timer first and then launches the endless Flicker coroutine.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class WFX_LightFlicker : MonoBehaviour
{
    private float timer;
    public float time = 0.05f;

    IEnumerator Flicker()
    {
        while (true)
        {
            GetComponent<Light>().enabled = !GetComponent<Light>().enabled;
            // The do-while always yields at least one frame, so a time of zero or less switches
            // the light once per frame.
            do
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            while (timer > 0f);
            timer = time;
        }
    }

    void Start()
    {
        timer = time;
        StartCoroutine("Flicker");
    }
}
