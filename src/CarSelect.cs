/*
 * Scene component that holds decal textures, tire textures and car prefabs, and exposes itself
 * through a singleton found on first use.
 */
using UnityEngine;

public class CarSelect : MonoBehaviour
{
    public Texture[] Decals;
    public Texture[] Decals_cartexture;
    public Texture[] Tires;

    public GameObject[] Tiers_Prefab;

    #region Singleton
    public static CarSelect _instance;
    
    public static CarSelect Instance
    {
        get
        {
            // FindObjectOfType runs only while the cache is null; with no CarSelect in the scene
            // it returns null and searches again on the next call.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<CarSelect>();
            }
            return _instance;
        }
    }
    #endregion

	public	 System.Collections.Generic.List<GameObject>	CarPrefab = new  System.Collections.Generic.List<GameObject> ();



	void Start()
	{
	}

    void Update()
    {
    }
}
