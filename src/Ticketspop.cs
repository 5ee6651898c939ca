/*
 * A popup whose Close hides its container; instance finds the scene's Ticketspop on first access
 * and caches it in _instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ticketspop : MonoBehaviour {
    public Text des;
    public GameObject container;
    public static Ticketspop instance
    {
        get 
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Ticketspop>();
            }
            return _instance; 
        }
    }
    public static Ticketspop _instance;
    public void Close()
    {
        container .SetActive(false);
    }
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
