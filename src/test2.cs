/*
 * When no camera sees this renderer any more, the parent moves 180 units along z.
 */
using UnityEngine;

public class test2 : MonoBehaviour {
    void OnBecameInvisible()
    {
        Transform parent= this.transform.parent;
        parent.position += new Vector3(0f, 0f, 180f);
    }
}
