using UnityEngine;

public class ExitPopup : MonoBehaviour {

    public GameObject GO;
    public GameObject menuContainer;
    // Use this for initialization

    void Start() {

    }

    void Awake() {
        GO.SetActive(false);
    }

    // Update is called once per frame
    void Update() {

    }

    public void YesBt() {
        Application.Quit();

    }
    public void NoBt() {
        GO.SetActive(false);

    }

}
