/*
 * Runs the menu bar shared across screens: coin counter, store toggle, sign-in container and
 * background panels. While enabled it listens to DataController.coinsChanged and to
 * googleProfileChanged. A coin change starts an animation that counts the label from the last
 * shown total to the new one. oldCoins holds that last total; Start sets it first, and it advances
 * only when an animation finishes. Other controllers call display, hide, storeOpened and
 * storeClosed to keep the bar in step with their screens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SharedMenusController : MonoBehaviour {
    /// <summary>
    /// Static and shared by every animation. updateCoinsAnimation resets it to 1 second when it
    /// ends, so a longer value set by a caller lasts for one animation only.
    /// </summary>
    public static float coinChangeAnimationDuration = 1.0f;
    public Text coinsLabel;
    public GameObject signinButtonGO;
    public GameObject userInfoGO;
    public Text usernameLabel;
    public RawImage userPicture;
    public GameObject topMenu;
    public GameObject centerBG;
    public GameObject miniGameBG;
    public GameObject signInContainer;
    public GameObject storeOpenIcon;
    public GameObject storeCloseIcon;

    public GameObject containerGO;

    public ParticleSystem coinParticles;

    /// <summary>
    /// -1 marks a total not yet read; Start replaces it with the real coin count.
    /// </summary>
    private int oldCoins = -1;

    public void buttonSigninClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        LoadingController.display();

    }

    public void buttonStoreClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        // The same button opens or closes the store depending on StoreController.isOpen.
        if (StoreController.isOpen) {
            StoreController.instance.hide();
        } else {
            StoreController.instance.display();
        }
    }

    public void display() {
        containerGO.SetActive(true);
    }

    public void displayCenterBG() {
        centerBG.SetActive(true);
    }

    public void displayMiniGameBG() {
         miniGameBG.SetActive(true);
    }

    public void hide() {
        containerGO.SetActive(false);
    }

    public void hideCenterBG() {
        centerBG.SetActive(false);
    }

    public void hideMiniGameBG() {
        miniGameBG.SetActive(false);
    }

    void OnDisable() {
        DataController.coinsChanged -= updateCoins;
        ApplicationController.googleProfileChanged -= updateGoogleProfile;
    }

    void OnEnable() {
        DataController.coinsChanged += updateCoins;
        ApplicationController.googleProfileChanged += updateGoogleProfile;
        // Called once on enable so the bar reflects the profile without waiting for the next
        // change event.
        updateGoogleProfile();
    }

    private void getfreeCoin(int gold)
    {
        DataController.instance.coins += gold;
    }

    private void getfreeCoin_GP()
    {
        DataController.instance.coins += 300;
    }

    public static void playCoinParticles() {
        // A static entry point that goes through the lazily found instance, so it needs a
        // SharedMenusController in the scene.
        instance.coinParticles.Play();
    }

    void Start() {
        oldCoins = DataController.instance.coins;
        coinsLabel.text = oldCoins.ToString();
    }

    public void storeClosed() {
        hideCenterBG();
        storeOpenIcon.SetActive(true);
        storeCloseIcon.SetActive(false);
    }

    public void storeOpened() {
        displayCenterBG();
        storeOpenIcon.SetActive(false);
        storeCloseIcon.SetActive(true);

        // Opening the store also turns the sign-in container on; storeClosed leaves that container
        // as it is.
        signInActive = true;
    }

    void updateCoins() {
        StartCoroutine(updateCoinsAnimation());
    }

    IEnumerator updateCoinsAnimation() {
        // Example with a duration of 1: going from 100 to 400, at 0.5 s lerpPoint is 0.5 and the
        // label shows 250. Mathf.Lerp clamps to the end value and the int cast truncates.
        float startTime = Time.time;
        int newCoins = DataController.instance.coins;
        Color color = new Color(0,0,0);
        coinsLabel.color = color;
        Color oldColor = color;
        Color newColor = color;

        if (oldCoins <= newCoins) {
            newColor = new Color(0, 0, 0);
        } else {
            newColor = new Color(0, 0, 0);
        }

        

        while (Time.time < startTime + coinChangeAnimationDuration) {
            float lerpPoint = (Time.time - startTime) / coinChangeAnimationDuration;
            // The color phase repeats every second. During the first half the label blends from
            // oldColor to newColor at double rate, then back again, so at 0.25 s the blend factor
            // is 0.5.
            float colorLerpPoint = (Time.time - startTime) % 1;
            if (colorLerpPoint < 0.5f) {
                coinsLabel.color = Color.Lerp(oldColor, newColor, colorLerpPoint*2);
            } else {
                coinsLabel.color = Color.Lerp(newColor, oldColor, (colorLerpPoint-0.5f)*2);
            }
            coinsLabel.text = ((int)Mathf.Lerp(oldCoins, newCoins, lerpPoint)).ToString();
            yield return new WaitForEndOfFrame();
        }

        // The loop can stop short of lerpPoint 1, so the exact total and the original color are
        // set afterwards.
        coinsLabel.text = newCoins.ToString();
        coinsLabel.color = oldColor;

        // oldCoins advances only here, so a change arriving mid-animation starts its count from
        // the previous total.
        oldCoins = newCoins;
        coinChangeAnimationDuration = 1.0f;
    }

    void updateGoogleProfile() {
        
    }

    IEnumerator updatePicture() {
        yield return null;
    }

    public bool signInActive {
        set {
            // Write-only property; the value just sets the container's active state.
            signInContainer.SetActive(value);
        }
    }

    private static SharedMenusController _instance;
    public static SharedMenusController instance { get { if (_instance == null) _instance = FindObjectOfType<SharedMenusController>(); return _instance; } }
}
