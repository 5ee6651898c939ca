/*
 * Loads a PNG from a fixed local file path and sets it as the "_DecalTex" texture on the material
 * of the garage's current car.
 */
using UnityEngine;
using System.Collections;

public class DecalTester : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		StartCoroutine (setDecal());
	}
    IEnumerator setDecal()
    {
        WWW www = new WWW("file://d:\\decal.png");
        yield return www;
        // Assigns to sharedMaterial, so every renderer using that material shows the decal.
        GarageController.instance.currentCar.gameObject.GetComponent<Renderer>().sharedMaterial.SetTexture("_DecalTex", www.texture);
        yield return new WaitForSeconds(1f);
    }
}
