/*
 * Spins its object about all three axes at speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class ActRotatorExample : MonoBehaviour {
    
    [Range(1,100)]
    public float speed = 5;

    //Just to show the ActRotator script in action, rotates on the 3 axis at once

    void Update()
    {
        transform.Rotate(speed * Time.deltaTime, speed * Time.deltaTime, speed * Time.deltaTime);
    }

}
