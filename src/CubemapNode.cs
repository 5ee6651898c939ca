/*
 * Marker component with per-node cubemap options; in the Scene view it draws an icon at its
 * position.
 */
using UnityEngine;

public class	CubemapNode : MonoBehaviour
{
	public	bool	allowGeneratePNG = true;
	public	bool	allowCubemapGeneration = true;
	public	bool	allowAssign = true;
	public	bool	overrideResolution = false;
	public	int		resolution = 32;
	public	Cubemap	cubemap;
	
	void	OnDrawGizmos()
	{
		// Unity looks this icon file up in the project's Assets/Gizmos folder.
		Gizmos.DrawIcon(transform.position, "cNode.png");
	}
}
