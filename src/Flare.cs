/*
 * Serializable settings for one light flare, with a flare part and a volume part, each having
 * transform, angle, scale, material and toggle.
 */
using UnityEngine;

[System.Serializable]
public class Flare  {

	//Flare
	public Transform flare;
	public float flareScale = 1;
	public float flareAngle = 80;
	public Material flareMaterial;
	public bool hasFlare = true;
	//Volume
	public Transform flareVolume;
	public float volumeAngle = 90;
	public float VolumeScale = 0.5f;
	public Material flareVolumeMaterial;
	public bool hasVolume = true;

	public bool isRed = false;

	public Transform container;

}
