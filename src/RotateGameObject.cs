/*
 * Spins its object about the local Y axis at three degrees per second.
 */
using UnityEngine;

public class RotateGameObject : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Rotate(new Vector3(0, Time.deltaTime*3, 0));
	}
}
