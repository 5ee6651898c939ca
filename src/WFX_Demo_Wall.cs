/*
 * When this object's collider is clicked, casts a ray from the main camera through the mouse
 * position. It then places a particle spawned by demo at the hit point, with its forward axis
 * turned onto the surface normal.
 */
using UnityEngine;

public class WFX_Demo_Wall : MonoBehaviour
{
    public WFX_Demo demo;

    void OnMouseDown()
    {
        RaycastHit hit = new RaycastHit();
        if (GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 9999f))
        {
            GameObject particle = demo.spawnParticle();
            particle.transform.position = hit.point;
            particle.transform.rotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);
        }

    }
}
