/*
 * Places one copy of flarePrefab under each configured container and, while switched on, turns
 * every flare toward the main camera each frame. prepare must run before toggle or Update, because
 * both use the flare transforms that prepare creates.
 */
using UnityEngine;

public class GameFlareController : MonoBehaviour
{
	public GameStopFlare[] flares;
	
	public GameObject flarePrefab;
	
	private bool _isOn;
	
	public void prepare()
	{
		for (int i = 0; i < flares.Length; i++)
		{
			GameObject flareGO = Instantiate(flarePrefab);
			flares[i].flare = flareGO.transform;
			flareGO.transform.parent = flares[i].container;
		}
	}
	
	public void toggle(bool isOn)
	{
		_isOn = isOn;
		for (int i = 0; i < flares.Length; i++)
		{
			// The prefab root needs a MeshRenderer; only its visibility changes, so Update's
			// repositioning is what actually follows the camera.
			flares[i].flare.GetComponent<MeshRenderer>().enabled = isOn;
		}
	}
	
	void Update()
	{
		if (_isOn)
		{
			for (int i = 0; i < flares.Length; i++)
			{
				if (Camera.main == null)
				{
					continue;
				}
				
				Vector3 direction = Camera.main.transform.position - flares[i].container.position;
				// The flare sits 0.45 units from its container along the line toward the camera.
				// It copies the camera's pitch and yaw and negates its roll.
				flares[i].flare.position = flares[i].container.position + (direction.normalized * 0.45f);
				flares[i].flare.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, Camera.main.transform.eulerAngles.y, -Camera.main.transform.eulerAngles.z);
			}
		}
	}
}
