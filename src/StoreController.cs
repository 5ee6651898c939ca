/*
 * Runs the store screen, which has a paid tab with coin packs and payment-method highlights and a
 * free tab of reward offers. Opening the store closes an idle mini game, hides the active menu
 * screen, refreshes the pack labels and resets the payment method to the first one. A free offer
 * that leaves the app sets a pending flag when clicked. OnApplicationPause reads that flag when
 * the app resumes after more than four seconds away and grants the coins. Settings-change and
 * profile-change handlers are attached only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class StoreController : MonoBehaviour {
    private static StoreController _instance;

    public GameObject storeGO;
    public GameObject paidTabGO;
    public GameObject freeTabGO;

    /// <summary>
    /// Holds one entry per PayType, in enum order, because UpdateHightlightState indexes this array
    /// with the enum's integer value.
    /// </summary>
    public GameObject[] Hightlights;

    public CoinDate[] coindate;

    public Image paidTabButtonHighlight;
    public Text paidTabButtonLabel;

    public Image freeTabButtonHighlight;
    public Text freeTabButtonLabel;

    public FreeOffer offerFacebook;
    public FreeOffer offerGooglePlus;
    public FreeOffer offerRate;
    public FreeOffer offerVideo;

    public FreeOffer gameOffer1;
    public FreeOffer gameOffer2;

    public CoinPack[] coinPacks;

    /// <summary>
    /// Pending-offer flags. Each is set by its button and cleared in OnApplicationPause only on a
    /// resume more than four seconds later, which is also when the reward is granted.
    /// </summary>
    private bool shouldCheckSignin;
    private bool shouldCheckRate;

    private bool shouldCheckGame1;

    private bool shouldCheckFacebookLike;

    /// <summary>
    /// The real time at which the app last paused, compared against on resume.
    /// </summary>
    private float timePaused;

    private bool shouldCheckGame2;

    private DateTime Videodatetime;

    /// <summary>
    /// Declaration order fixes each value's integer, and that integer selects the highlight.
    /// ChooseTagClick parses these names from strings, so renaming a value changes what the buttons
    /// must pass.
    /// </summary>
    public enum PayType {
        LINE_PAY,
        SMS,
        AIS,
        TRUEMONEY,
        HAPPY,
        GOOGLE
    }

    public PayType paytype = PayType.LINE_PAY;


    /// <summary>
    /// The instance is found with FindObjectOfType on first access and cached after that.
    /// </summary>
    public static StoreController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<StoreController>();
            }

            return _instance;
        }
    }

    public static bool isOpen {
        get {
            return instance.storeGO.activeSelf;
        }
    }

    private void Awake() {
    }

    /// <summary>
    /// Adds the new coin amount of the pack with this id, hides the loading overlay and stores the
    /// purchase time. An id that matches no pack changes nothing.
    /// </summary>
    private void PaySuccess(string id) {
        CoinPackData data = OnlineSettings.getCoinPackWithID(id);
        if (data != null) {
            DataController.instance.addCoins(data.newCoins);
            LoadingController.hide();
            DataController.instance.paytime = DateTime.Now;
        }
    }

    private void PayFailure(string id) {

    }

    /// <summary>
    /// buttonGO must be the container of one of the coinPacks; otherwise the lookup returns null
    /// and reading its id throws. The loading overlay is shown, and hideLoading removes it one
    /// second later.
    /// </summary>
    public void buttonCoinPackClicked(GameObject buttonGO) {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        CoinPack coinPack = getCoinPackByGameObject(buttonGO);
        CoinPackData data = OnlineSettings.getCoinPackWithID(coinPack.id);

        LoadingController.display();
        StartCoroutine(hideLoading());
    }

    private IEnumerator hideLoading() {
        yield return new WaitForSeconds(1f);
        LoadingController.hide();
    }

    public void buttonOfferFacebookClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        shouldCheckFacebookLike = true;
        displayFacebookPage();
    }

    public void buttonOfferGooglePlusClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        shouldCheckSignin = true;
    }

    public void buttonOfferRateClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        shouldCheckRate = true;
        Application.OpenURL(OnlineSettings.instance.settings.offerRateURL);
    }

    /// <summary>
    /// Keeps the offer visible but replaces its button and coin display with the completed label
    /// and tick.
    /// </summary>
    private void disableOffer(FreeOffer offer) {
        offer.buttonGO.SetActive(false);
        offer.coinIconGO.SetActive(false);
        offer.coinLabelGO.SetActive(false);
        offer.completeLabelGO.SetActive(true);
        offer.bigTickGO.SetActive(true);
    }

    /// <summary>
    /// A busy mini game blocks the store from opening at all. An idle one is closed first so that
    /// only one screen is active.
    /// </summary>
    public void display() {
        if (MiniGameController.isOpen) {
            if (MiniGameController.instance.isBusy) {
                return;
            }

            MiniGameController.instance.buttonBackClicked();
        }

        MenuController.instance.hideActiveScreen();
        storeGO.SetActive(true);
        SharedMenusController.instance.storeOpened();

        updateCoinPackLabels();

        // Each opening starts on the first payment method, and UpdateStoreContent lights its
        // highlight.
        paytype = PayType.LINE_PAY;

        UpdateStoreContent();

    }

    /// <summary>
    /// type must match a PayType name exactly, such as "SMS". Enum.Parse is case-sensitive here and
    /// throws ArgumentException for any other string. Choosing the current method again does
    /// nothing.
    /// </summary>
    public void ChooseTagClick(string type)
    {
        PayType chosenType = (PayType)Enum.Parse(typeof(PayType), type);
       
        if (paytype != chosenType)
        {
            paytype = chosenType;

            UpdateStoreContent();
        }
    }

    private void displayFacebookPage() {
        StartCoroutine(displayFacebookPageCoroutine());
    }

    /// <summary>
    /// Opens the page link and then waits one second. The web address opens only if less than three
    /// seconds of real time passed over that wait, so a longer interruption, such as the app going
    /// to the background, skips it.
    /// </summary>
    private IEnumerator displayFacebookPageCoroutine() {
        Application.OpenURL("fb://page/000000000000000");
        float currentTime = Time.realtimeSinceStartup;
        yield return new WaitForSeconds(1f);
        float passedTime = Time.realtimeSinceStartup - currentTime;

        if (passedTime < 3f) {
            Application.OpenURL("https://www.facebook.com/examplegamepage");
        }
    }

    public void downloadButton1Clicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        shouldCheckGame1 = true;
        Application.OpenURL(OnlineSettings.instance.settings.gameOffer1.url);
    }

    public void downloadButton2Clicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        shouldCheckGame2 = true;
        Application.OpenURL(OnlineSettings.instance.settings.gameOffer2.url);
    }

    /// <summary>
    /// If the download fails or returns no texture, the RawImage keeps the texture it already had.
    /// </summary>
    private IEnumerator downloadGameIcon(RawImage uiTexture, string iconURL) {
        WWW www = new WWW(iconURL);
        yield return www;

        if (www.error == null && www.texture != null) {
            uiTexture.texture = www.texture;
        }
    }

    /// <summary>
    /// A linear search by container reference that returns null when no pack matches.
    /// </summary>
    private CoinPack getCoinPackByGameObject(GameObject go) {
        for (int i = 0; i < coinPacks.Length; i++) {
            if (coinPacks[i].container == go) {
                return coinPacks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Shared menus are told the store closed before the previous screen is restored and the store
    /// is deactivated.
    /// </summary>
    public void hide() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        SharedMenusController.instance.storeClosed();
        MenuController.instance.displayActiveScreen();
        storeGO.SetActive(false);
    }

    /// <summary>
    /// Unlike disableOffer, this removes the whole offer from view.
    /// </summary>
    private void hideOffer(FreeOffer offer) {
        offer.containerGO.SetActive(false);
    }

    private void OnApplicationPause(bool isClosed) {
        if (isClosed) {
            timePaused = Time.realtimeSinceStartup;
        } else {
            // Only an absence longer than four seconds counts. A shorter one, such as returning
            // three seconds after tapping rate, grants nothing and leaves the flag set, so a later
            // long absence still rewards that click.
            if (Time.realtimeSinceStartup - timePaused > 4f) {
                if (shouldCheckFacebookLike) {
                    shouldCheckFacebookLike = false;

                    // The stored completed flag makes this reward one-time; later clicks only
                    // clear the pending flag.
                    if (!DataController.instance.offerFacebookCompleted) {
                        DataController.instance.offerFacebookCompleted = true;
                        DataController.instance.addCoins(OnlineSettings.instance.settings.offerFacebookCoins);

                        PopupController.display(ScriptLocalization.thankyou, ScriptLocalization.coinsadded);
                        PopupController.addButton(ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
                    }
                }

                if (shouldCheckRate) {
                    shouldCheckRate = false;

                    if (!DataController.instance.offerRateCompleted) {
                        DataController.instance.offerRateCompleted = true;

                        // If displayRateIcon returns false, the plus-one icon is shown instead.
                        if (!MenuController.instance.displayRateIcon()) {
                            MenuController.instance.displayPlusOneIcon();
                        }

                        DataController.instance.addCoins(OnlineSettings.instance.settings.offerRateCoins);
                        PopupController.display(ScriptLocalization.thankyou, ScriptLocalization.coinsadded);
                        PopupController.addButton(ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
                    }
                }

                // No completed check guards this grant. Each qualifying resume after a click
                // records completion and adds the coins.
                if (shouldCheckGame1) {
                    shouldCheckGame1 = false;
                    DataController.instance.offerGameSetCompleted(OnlineSettings.instance.settings.gameOffer1.name);
                    DataController.instance.addCoins(OnlineSettings.instance.settings.gameOffer1.coins);

                    PopupController.display(ScriptLocalization.thankyou, ScriptLocalization.coinsadded);
                    PopupController.addButton(ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
                }

                if (shouldCheckGame2) {
                    shouldCheckGame2 = false;
                    DataController.instance.offerGameSetCompleted(OnlineSettings.instance.settings.gameOffer2.name);
                    DataController.instance.addCoins(OnlineSettings.instance.settings.gameOffer2.coins);

                    PopupController.display(ScriptLocalization.thankyou, ScriptLocalization.coinsadded);
                    PopupController.addButton(ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
                }
            }
        }
    }

    private void OnDisable() {
        OnlineSettings.settingsChanged -= updateCoinPackLabels;
        ApplicationController.googleProfileChanged -= updateGoogleProfile;
    }

    /// <summary>
    /// Paired with OnDisable, so the handlers stay attached only while the component is enabled.
    /// </summary>
    private void OnEnable() {
        OnlineSettings.settingsChanged += updateCoinPackLabels;
        ApplicationController.googleProfileChanged += updateGoogleProfile;
    }

    /// <summary>
    /// The description comes from the downloadgame format with the game name filled in, and the
    /// icon loads asynchronously into the offer's RawImage.
    /// </summary>
    private void showGameOffer1() {
        FreeOffer offer = gameOffer1;
        GameOfferData gameOfferData = OnlineSettings.instance.settings.gameOffer1;

        offer.containerGO.SetActive(true);
        offer.descriptionLabel.text = string.Format(ScriptLocalization.downloadgame, gameOfferData.name);
        offer.coinLabelGO.GetComponent<Text>().text = gameOfferData.coins.ToString("N0");

        StartCoroutine(downloadGameIcon(offer.gameIconTexture, gameOfferData.icon));
    }

    private void showGameOffer2() {
        FreeOffer offer = gameOffer2;
        GameOfferData gameOfferData = OnlineSettings.instance.settings.gameOffer2;

        offer.containerGO.SetActive(true);
        offer.descriptionLabel.text = string.Format(ScriptLocalization.downloadgame, gameOfferData.name);
        offer.coinLabelGO.GetComponent<Text>().text = gameOfferData.coins.ToString("N0");

        StartCoroutine(downloadGameIcon(offer.gameIconTexture, gameOfferData.icon));
    }

    /// <summary>
    /// The video offer is always shown, with its coin amount taken from settings.
    /// </summary>
    private void showVideoOffer() {
        FreeOffer offer = offerVideo;
        offer.containerGO.SetActive(true);
        offer.coinLabelGO.GetComponent<Text>().text = OnlineSettings.instance.settings.offerVideoCoins.ToString("N0");
    }

    /// <summary>
    /// Runs only when switching away from the paid tab. The inactive tab's label is greyed to 0.67,
    /// and the offers are re-evaluated every time the free tab opens.
    /// </summary>
    public void tabFreeClicked() {
        if (!freeTabGO.activeSelf)
        {
            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

            freeTabGO.SetActive(true);
            paidTabGO.SetActive(false);
            freeTabButtonHighlight.enabled = true;
            freeTabButtonLabel.color = Color.white;
            paidTabButtonLabel.color = new Color(0.67f, 0.67f, 0.67f, 1f);
            paidTabButtonHighlight.enabled = false;

            updateOffers();
        }
    }

    /// <summary>
    /// Mirrors tabFreeClicked, except that nothing is refreshed on the paid tab.
    /// </summary>
    public void tabPaidClicked()
    {
        if (!paidTabGO.activeSelf)
        {
            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

            paidTabGO.SetActive(true);
            freeTabGO.SetActive(false);
            paidTabButtonHighlight.enabled = true;
            paidTabButtonLabel.color = Color.white;
            freeTabButtonLabel.color = new Color(0.67f, 0.67f, 0.67f, 1f);
            freeTabButtonHighlight.enabled = false;
        }
    }

    private void trackFailedPurchase(string message, int i) {
    }

    private void UpdateStoreContent()
    {
        // The enum value also serves as the highlight index; for example, SMS is 1.
        UpdateHightlightState((int)paytype);

        switch (paytype)
        {
            case PayType.LINE_PAY:
                break;
            case PayType.SMS:
                break;
            case PayType.AIS:
                break;
            case PayType.TRUEMONEY:
                break;
            case PayType.HAPPY:
                break;
            case PayType.GOOGLE:
                break;
        }
    }

    /// <summary>
    /// Exactly one highlight is active when index falls inside the array. An out-of-range index
    /// turns every highlight off.
    /// </summary>
    public void UpdateHightlightState(int index)
    {
        for (var i = 0; i < Hightlights.Length; i++)
        {
            if (i == index)
            {
                Hightlights[i].SetActive(true);
            }
            else
            {
                Hightlights[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Every pack id must exist in online settings, because a missing one leaves data null. Prices
    /// are shown as the stored string, and coin amounts use N0 grouping.
    /// </summary>
    private void updateCoinPackLabels() {
        foreach (CoinPack coinPack in coinPacks) {
            CoinPackData data = OnlineSettings.getCoinPackWithID(coinPack.id);
            coinPack.oldCoinsLabel.text = data.oldCoins.ToString("N0");
            coinPack.newCoinsLabel.text = data.newCoins.ToString("N0");
            coinPack.priceLabel.text = data.price;
        }
    }

    private void updateGoogleProfile() {
    }

    /// <summary>
    /// For each offer, a coin amount below 1 removes it, a completed offer shows the done state,
    /// and any other offer stays active. offerFacebook and offerGooglePlus keep their existing coin
    /// labels.
    /// </summary>
    private void updateOffers() {
        // Facebook
        if (OnlineSettings.instance.settings.offerFacebookCoins < 1) {
            hideOffer(offerFacebook);
        } else if (DataController.instance.offerFacebookCompleted) {
            disableOffer(offerFacebook);
        }

        // Google Plus
        if (OnlineSettings.instance.settings.offerGooglePlusCoins < 1) {
            hideOffer(offerGooglePlus);
        } else if (DataController.instance.offerGooglePlusCompleted) {
            disableOffer(offerGooglePlus);
        }

        // Video
        showVideoOffer();

        // Rate
        if (OnlineSettings.instance.settings.offerRateCoins < 1) {
            hideOffer(offerRate);
        } else if (DataController.instance.offerRateCompleted) {
            disableOffer(offerRate);
        } else {
            offerRate.coinLabelGO.GetComponent<Text>().text = OnlineSettings.instance.settings.offerRateCoins.ToString("N0");
        }

        // Game Set 1
        if (OnlineSettings.instance.settings.gameOffer1.coins < 1) {
            hideOffer(gameOffer1);
        } else if (DataController.instance.offerGameCompleted(OnlineSettings.instance.settings.gameOffer1.name)) {
            showGameOffer1();
            disableOffer(gameOffer1);
        } else {
            showGameOffer1();
        }

        // Game Set 2
        if (OnlineSettings.instance.settings.gameOffer2.coins < 1) {
            hideOffer(gameOffer2);
        } else if (DataController.instance.offerGameCompleted(OnlineSettings.instance.settings.gameOffer2.name)) {
            showGameOffer2();
            disableOffer(gameOffer2);
        } else {
            showGameOffer2();
        }
    }

    public void watchButtonClicked() {
    }

}
