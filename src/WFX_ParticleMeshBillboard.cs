/*
 * Keeps a particle renderer's mesh facing the camera. Awake clones the renderer's mesh, so changes
 * apply only to this renderer, and stores a copy of its original vertices. Before each camera
 * renders the object, every stored vertex is rotated by the camera's orientation and then by the
 * inverse of the object's rotation. The mesh therefore faces the camera whatever the object's own
 * rotation. The cloned mesh is destroyed with the object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystemRenderer))]
public class WFX_ParticleMeshBillboard : MonoBehaviour
{
    private Mesh mesh;
    private Vector3[] rvertices;
    private Vector3[] vertices;

    void Awake()
    {
        mesh = Instantiate(GetComponent<ParticleSystemRenderer>().mesh);
        GetComponent<ParticleSystemRenderer>().mesh = mesh;
        vertices = new Vector3[mesh.vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
            vertices[i] = mesh.vertices[i];
        rvertices = new Vector3[vertices.Length];
    }

    void OnWillRenderObject()
    {
        if (mesh != null && Camera.current != null)
        {
            Quaternion camq = Quaternion.LookRotation(Camera.current.transform.forward, Camera.current.transform.up);
            Quaternion itq = Quaternion.Inverse(transform.rotation);
            for (int i = 0; i < rvertices.Length; ++i)
            {
                // Starts from the stored original vertices every time, so rotations never build up
                // from one frame to the next.
                rvertices[i] = camq * vertices[i];
                rvertices[i] = itq * rvertices[i];
            }
            mesh.vertices = rvertices;
        }
    }

    void OnDestroy()
    {
        Destroy(mesh);
    }
}
