/*
 * Awake sets tileLength to the larger of the ground mesh's scaled Z and X extents minus 0.1, so
 * consecutive tiles overlap slightly; for example, a 10-unit mesh scaled by 5 gives 49.9.
 */
using UnityEngine;

public class LevelTile : MonoBehaviour
{
    public float tileLength;
    public MeshFilter tileGround;
    public int tileType;
    public int[] nextTileTypes;
    public int minRepeat;
    public int maxRepeat;
    public float lightProbeZOffset;

    private void Awake()
    {
        if (this.tileGround != null)
        {
            this.tileLength = Mathf.Max(((this.tileGround.sharedMesh.bounds.size.z * this.tileGround.transform.localScale.z) * base.transform.localScale.z), ((this.tileGround.sharedMesh.bounds.size.x * this.tileGround.transform.localScale.x) * base.transform.localScale.x)) - 0.1f;
        }
    }
}
