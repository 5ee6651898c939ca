/*
 * Puts the wheel at 30% of this camera's viewport width when the scene starts, keeping the wheel's
 * world height and depth.
 */
using UnityEngine;

public class SteeringWheel : MonoBehaviour {

    public Transform wheelTransform;

    private void Start() {
        Vector3 commandPosition = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0.3f, 0f, wheelTransform.localPosition.z));
        wheelTransform.position = new Vector3(commandPosition.x, wheelTransform.position.y, wheelTransform.position.z);
    }
}
