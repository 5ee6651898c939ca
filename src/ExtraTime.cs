/*
 * Stretches a strip mesh to a chosen length along z and reports when the car's ground rectangle
 * enters or leaves it. changeSize rewrites fixed vertex and UV indices and rebuilds the 2D rect
 * from the current position, so the object must be placed before it is called; Update then
 * compares the rect with the car's every frame.
 */
using System.Collections;
using UnityEngine;

public class ExtraTime : MonoBehaviour {
    [Range(0.0f, 100.0f)]
    public float length =10;
    public CarController carController;
    public Rect rect;
    ArrayList farEndVertices;
    float halfWidth;
    ArrayList nearEndVertices;
    bool wasColliding;
    ArrayList yEndUVS;

    /// <summary>
    /// The index lists assume one mesh layout: near-end vertices go to z = length, far-end ones 0.4
    /// further, and two UVs scale with length.
    /// </summary>
    public ExtraTime()
    {
        var list = new ArrayList();
        list.Add(2);
        list.Add(3);
        list.Add(10);
        list.Add(11);
        nearEndVertices = list;

        list = new ArrayList();
        list.Add(6);
        list.Add(7);
        farEndVertices = list;

        list = new ArrayList();
        list.Add(2);
        list.Add(3);
        yEndUVS = list;
        halfWidth = 1.59f;
    }

    public void changeSize(float newLength)
    {
        length = newLength;
        carController = CarController.instance;
        var mesh = gameObject.GetComponent<MeshFilter>().mesh;
        var vertices = mesh.vertices;
        var uvs = mesh.uv;

        for (int i = 0; i < vertices.Length; i++)
        {
            if (nearEndVertices.IndexOf(i) >= 0)       
            {
                vertices[i].z = length;
            }

            if (farEndVertices.IndexOf(i) >= 0)
            {
                vertices[i].z = length + 0.4f;
            }

            if (yEndUVS.IndexOf(i) >= 0)
            {
                // The texture repeats once per 4 units, so length 20 gives v = 5.
                uvs[i].y = 0.25f * length;
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.RecalculateBounds();
        // Spans 1.59 either side of the centre in x and from the object's z forward by length:
        // position (2, 0, 100) and length 30 give x 0.41–3.59 and z 100–130.
        rect = new Rect(transform.position.x - halfWidth, transform.position.z, halfWidth * 2, length);
   
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if (rect.Overlaps(carController.rect))
        {
            // wasColliding makes enter and exit fire once per crossing instead of every frame.
            if (!wasColliding)
            {
                wasColliding = true;
                carController.ExtraTimeColliderEnter();
            }
        }
        else
        {
            if (wasColliding == true)
            {
                wasColliding = false;
                carController.ExtraTimeColliderExit();
            }
            
        }
    }
}
