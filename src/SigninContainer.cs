/*
 * Keeps updateGoogleProfile subscribed to ApplicationController.googleProfileChanged only while
 * the object is enabled, and calls it once on each enable so the panel refreshes without waiting
 * for an event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SigninContainer : MonoBehaviour {
    public GameObject signinButtonGO;
    public GameObject userInfoGO;
    public Text usernameLabel;
    public RawImage userPicture;

    public void buttonSigninClicked() {

    }

    void OnDisable() {
        ApplicationController.googleProfileChanged -= updateGoogleProfile;
    }

    void OnEnable() {
        ApplicationController.googleProfileChanged += updateGoogleProfile;
        updateGoogleProfile();
    }

    void updateGoogleProfile() {
        
    }

    IEnumerator updatePicture() {
        yield return null;
    }
}
