/*
 * Empty MonoBehaviour; it adds nothing beyond being attachable to a GameObject.
 */
using UnityEngine;

public class	CubemapNodeContainer : MonoBehaviour
{
}
