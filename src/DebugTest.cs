/*
 * Development helper kept as a single instance that persists across scene loads. The first
 * instance either wipes all PlayerPrefs when bClearPlayerPrefs is set, or overwrites saved "coins"
 * with startGold; later duplicates destroy themselves.
 */
using UnityEngine;

public class DebugTest : MonoBehaviour {


    public int startGold = 8000000;
    public bool bClearPlayerPrefs = false;

    static DebugTest _instance;

    public static DebugTest Instance {
        get {
            return _instance;
        }
    }

    void Awake () {
        if (_instance != null) {
            // A duplicate is destroyed before touching PlayerPrefs, so only the first instance
            // ever clears or seeds data.
            Destroy (this.gameObject);
            return;
        } else {
            DontDestroyOnLoad (this.gameObject);
            _instance = this;
        }

        if (bClearPlayerPrefs) {
            ClearPlayerPrefs ();
            // Returning here skips the coin seeding, so a clear leaves "coins" absent.
            return;
        }
        if (!this.isActiveAndEnabled) {
            return;
        }
        Debug.Log ("DebugTest Awake");
        // Writes PlayerPrefs directly; a DataController that has already cached coins keeps its
        // old value until that cache is reset.
        PlayerPrefs.SetInt ("coins", startGold);
    }

    void Start () {
	
    }

    void Update () {
	
    }

    void ClearPlayerPrefs () {
        Debug.LogError ("DebugTest ClearPlayerPrefs");
        PlayerPrefs.DeleteKey ("coins");
        PlayerPrefs.DeleteAll ();
    }
}
