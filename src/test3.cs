/*
 * Merges the static meshes under this object into static batches at Start.
 */
using UnityEngine;

public class test3 : MonoBehaviour {
	

	void Start () {
        StaticBatchingUtility.Combine(gameObject);
	}
}
