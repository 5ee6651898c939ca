/*
 * Drives the main menu: it switches between the play-now screen, the garage, level select and mode
 * select through the static menuState, showing and hiding each screen's controller, and it routes
 * button clicks, the Android back key and login results. At Start it queues optional startup
 * popups (daily bonus, review request) into startupActions, and displayActiveScreen starts
 * draining that queue; the review popup's buttons call executeNextStartupAction again, so the next
 * action shows only after that popup is answered. The play-now and garage-back transitions run as
 * coroutines held in playNowAnimationEnumerator, which blocks further transitions until it is
 * reset to null. Static callers reach the component through instance, which finds it in the scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;

public class MenuController : MonoBehaviour {

	public GarageCameraController garageCameraController;
	public GameObject containerGO;
	public Camera menuCamera;
	public GameObject freerewardGo;
	public GameObject freeticketGo;
	public GameObject LoginContainer;

	public GameObject GameCenter;

    public GameObject logoGO;
    public CanvasGroup logoGroup;
    public RectTransform logoRect;

    public GameObject playnowGO;
	public ParticleSystem ticketParticles;

	public GarageController garageController;

	public Image dailyBonusIcon, starterPackIcon, questsIcon, freeCarIcon;

	private TaskAfterSignIn taskAfterSignIn;
    private static MenuController _instance;
    /// <summary>
    /// Static so other controllers can read which screen is active; displayActiveScreen,
    /// hideActiveScreen and the Escape handler in Update all switch on it.
    /// </summary>
    public static MenuState menuState;
    /// <summary>
    /// Static, so it outlives a reload of the menu scene and the review prompt is queued at most
    /// once per app session.
    /// </summary>
    private static bool didAskForReview = false;

    /// <summary>
    /// Queued as a startup action. Both buttons continue the startup queue; Yes also sets
    /// offerRateCompleted, which stops checkIfReviewShouldBeAsked and displayRateIcon from offering
    /// it again, and then opens the configured rating URL.
    /// </summary>
    private void askForReview () {
        didAskForReview = true;
        PopupController.display("ScriptLocalization.askforreviewtitle", "ScriptLocalization.askforreview");
        PopupController.addButton("ScriptLocalization.no", () => executeNextStartupAction(), PopupButtonColor.GRAY);
        PopupController.addButton("ScriptLocalization.yes", () => {
            DataController.instance.offerRateCompleted = true;
            executeNextStartupAction();
            Application.OpenURL(OnlineSettings.instance.settings.offerRateURL);
        }, PopupButtonColor.YELLOW);
    }

    /// <summary>
    /// Non-null while a play-now or garage-back transition coroutine runs; each coroutine clears it
    /// at its end, and both transition buttons ignore clicks until then.
    /// </summary>
    IEnumerator playNowAnimationEnumerator;

    public void GameCenterClick()
    {
       
    }
    public void ShareButtonClick()
    {
       
    }
    

    /// <summary>
    /// Needs an Animation component on freerewardGo.
    /// </summary>
    public void PlayAnimation( bool play)
    {
        if (play)
        {
            freerewardGo.GetComponent<Animation>().Play();
        }
        else
        {
            freerewardGo.GetComponent<Animation>().Stop();
        }
    }
	
	private void authenticationSucceeded (string userId) {
		switch (taskAfterSignIn) {
			case TaskAfterSignIn.DISPLAYQUEST:
			
				break;

			case TaskAfterSignIn.DISPLAYLEADERBOARDS:
				
				break;

			case TaskAfterSignIn.DISPLAYACHIEVEMENTS:
				
				break;
		}

		// Reset after the switch so a later sign-in does not repeat the same task.
		taskAfterSignIn = TaskAfterSignIn.NONE;
	}

	public void buttonAchievementsClicked () {
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
      
    }

	/// <summary>
	/// Shows the "start" ad placement, hides whichever screen menuState names, then opens the mini
	/// game.
	/// </summary>
	public void buttonBonusGameClicked () {
        RiseSdk.Instance.ShowAd("start");
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		
		hideActiveScreen();
		MiniGameController.instance.display();
    }

    private void ButtonClicked()
    {
        PopupController.display("ScriptLocalization.pleaseconfirm", "ScriptLocalization.areyousuretoquit");
        PopupController.addButton("ScriptLocalization.ok",null, PopupButtonColor.YELLOW);
        
    }

    public void buttonDailyBonusClicked () {
        RiseSdk.Instance.ShowAd("start");
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		DailyBonusController.display();
	}

	public void buttonFreeCarClicked () {
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		PassCodeController.display();
	}

	/// <summary>
	/// Returns from the garage to the play-now screen. It is ignored while the garage keyboard is
	/// open or a transition is still running, so a double tap cannot start two transitions. The
	/// animation coroutine only runs when qualityLevel is above 0.
	/// </summary>
	public void buttonGarageBackClicked () {
        RiseSdk.Instance.ShowAd("custom1");

        if (GarageController.keyboard == null && playNowAnimationEnumerator == null) {
			garageController.buttonCancelClicked();
			MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

			menuState = MenuState.PLAYNOWSCREEN;

			garageController.hide();
			showMainMenuUI();
            playnowGO.SetActive(true);
            displayStarterPackIcon();

            if (DataController.instance.qualityLevel > 0) {
                playNowAnimationEnumerator = garageBackAnimation();
                StartCoroutine(playNowAnimationEnumerator);
            }
        }
    }

	public void buttonHighScoresClicked () {
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
	}

	public void buttonLikeUsClicked () {
		Application.OpenURL(OnlineSettings.instance.settings.facebookPageURL);
    }
    /// <summary>
    /// loginType records which login button was pressed; LoginSuccess hides the login container
    /// only for guest (1).
    /// </summary>
    public void ButtonLoginGuest()
    {
        loginType = 1;
    }
    public void ButtonLoginFacebook()
    {
        loginType = 2;
    }

    /// <summary>
    /// Moves from the play-now screen to the garage and is ignored while a transition runs. With
    /// qualityLevel 0 no coroutine starts, so playNowAnimationEnumerator stays null and the next
    /// click is accepted at once.
    /// </summary>
    public void buttonPlaynowClicked () {
        if (playNowAnimationEnumerator == null) {
			MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
			
			showGarageUI();
			
			if (DataController.instance.qualityLevel > 0) {
				playNowAnimationEnumerator = playNowAnimation();
				StartCoroutine(playNowAnimationEnumerator);
			} else {

			}

            playnowGO.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the loading overlay and calls the Android Java helper. The coins are granted by
	/// hideLoadingController on a 3-second timer, not from any result of the Java call.
	/// </summary>
	public void buttonPlusOneClicked () {
        LoadingController.display();
        StartCoroutine(hideLoadingController());

        AndroidJavaClass bridge = new AndroidJavaClass("mobi.garnodor.plusone.PlusHelper");
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        // Posted through runOnUiThread so the Java call runs on the Android UI thread instead of
        // Unity's thread.
        unity.GetStatic<AndroidJavaObject>("currentActivity").Call("runOnUiThread", new AndroidJavaRunnable(() => {
            bridge.CallStatic("plusOne", "https://market.android.com/details?id=mobi.garnodor.racingfever");
        }));
    }

    public void buttonQuestsClicked () {
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		
		// Stores the last quests use; checkHighlights compares it against a 10-day window.
		DataController.instance.featureUsageQuests = Utilities.currentTimestamp;
	}

	public void buttonRateUsClicked () {
		StoreController.instance.buttonOfferRateClicked();
	}

	public void buttonSettingsClicked () {
        RiseSdk.Instance.ShowAd("start");
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		
		SettingsController.display();
	}

	public void buttonStarterPackClicked () {
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		
		StarterPackController.display();
	}

	private void checkHighlights () {
		if (DataController.instance.tickets > 0 && DataController.instance.featureUsageDailyBonus < Utilities.currentTimestamp - 1209600) { // 14 days
		}

		if (DataController.instance.featureUsageQuests < Utilities.currentTimestamp - 864000) { // 10 days
		}

		if (DataController.instance.codes < 3 && DataController.instance.featureUsagePasscode < Utilities.currentTimestamp - 2592000) { // 30 days
		}
	}

	/// <summary>
	/// Returns whether the daily bonus popup was queued.
	/// </summary>
	public bool checkIfDailyBonusShouldBeDisplayed () {
		if (DailyBonusController.canClaimBonus) {
			startupActions.Add(new StartupActions(DailyBonusController.display));
			return true;
		}

		return false;
	}

	public bool checkIfReviewShouldBeAsked () {
		int launchCount = DataController.instance.launchCount;
		// For example, launch 7 queues the prompt and launch 8 does not, because IndexOf returns
		// -1 for counts that are not in the list.
		List<int> reviewLaunchCounts = new List<int> { 3, 7, 10, 15, 20, 30, 40, 50 };

		if (didAskForReview == false && reviewLaunchCounts.IndexOf(launchCount) >= 0 && DataController.instance.offerRateCompleted == false) {
			startupActions.Add(new StartupActions(askForReview));
            return true;
		}

		return false;
	}

    /// <summary>
    /// Only the play-now case calls executeNextStartupAction, so queued startup popups begin only
    /// once that screen is shown.
    /// </summary>
    public void displayActiveScreen () {
		switch (menuState) {
			case MenuState.PLAYNOWSCREEN:
				displayFreeTicketBadge();
				// The plus-one offer is checked only when the rate offer is not active.
				if (!displayRateIcon()) {
					displayPlusOneIcon();
				}

				containerGO.SetActive(true);
				playnowGO.SetActive(true);
				displayStarterPackIcon();

				executeNextStartupAction();

				break;
			
			case MenuState.CARSELECT:
				garageController.display();
				
				break;
			
			case MenuState.LEVELSELECT:
				LevelMenuController.instance.display();
				
				break;
			
			case MenuState.MODESELECT:
				ModeSelectController.instance.display();
				
				break;
		}
	}

	private void displayFreeTicketBadge () {
		if (DataController.instance.tickets > 0) {
		} else {
		}
	}

	/// <summary>
	/// True while the online settings give a positive coin reward and the player has not yet
	/// completed this offer.
	/// </summary>
	public bool displayPlusOneIcon () {
		if (OnlineSettings.instance.settings.offerPlusOneCoins > 0 && DataController.instance.offerPlusOneCompleted == false) {
			return true;
		}

		return false;
	}

	public bool displayRateIcon () {
		if (OnlineSettings.instance.settings.offerRateCoins > 0 && DataController.instance.offerRateCompleted == false) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Opens the garage through the normal play-now path and then selects the given model, so the
	/// transition lock applies here too.
	/// </summary>
	public void displaySelectedCarModelInGarage (string model) {
		buttonPlaynowClicked();
		GarageController.instance.displayCarModel(model);
	}

	public void displayStarterPackIcon () {
		if (OnlineSettings.instance.settings.starterPack == null) {
			return;
		}

		// Whole seconds since the Unix epoch in UTC, cast to int, in the same units as
		// installTimeStamp.
		int timestamp = (int)System.DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

		// Remaining starter-pack time is install time plus duration minus now: install 1000,
		// duration 86400 and now 50000 leave 37400 seconds, which is positive.
		if (DataController.instance.installTimeStamp + OnlineSettings.instance.settings.starterPack.duration - timestamp > 0) {
		} else {
		}
	}

    /// <summary>
    /// Parameterless callbacks queued at Start and run one per executeNextStartupAction call, in
    /// the order they were added.
    /// </summary>
    public delegate void StartupActions();

    private List<StartupActions> startupActions = new List<StartupActions>();
	/// <summary>
	/// Static entry point; it needs a MenuController in the scene because it runs the coroutine on
	/// instance.
	/// </summary>
	public static void executeNextStartupAction () {
		instance.StartCoroutine(instance.executeNextStartupActionIEnumerator());
	}
        
	/// <summary>
	/// Waits for three frame ends, then runs the first queued action and removes it; an empty queue
	/// does nothing. An action that calls executeNextStartupAction right away only starts another
	/// delayed coroutine, and the removal has happened by the time that one looks.
	/// </summary>
	IEnumerator executeNextStartupActionIEnumerator () {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if (instance.startupActions.Count > 0) {
			instance.startupActions[0]();
			instance.startupActions.RemoveAt(0);
		}
	}


    
	/// <summary>
	/// Waits 0.25 s, then about 0.3 s of frames, so the transition buttons stay locked for roughly
	/// 0.55 s.
	/// </summary>
	IEnumerator garageBackAnimation () {
		yield return new WaitForSeconds(0.25f);
		
		float startTime = Time.time;
		float duration = 0.3f;
		float endTime = startTime + duration;

        while (Time.time < endTime) {
			yield return new WaitForEndOfFrame();
		}
		
		playNowAnimationEnumerator = null;
	}

	/// <summary>
	/// Hides only the screen named by the current menuState, so menuState must still name the
	/// visible screen when this is called.
	/// </summary>
	public void hideActiveScreen () {
		switch (menuState) {
			case MenuState.PLAYNOWSCREEN:
				containerGO.SetActive(false);
                playnowGO.SetActive(false);

				break;
			
			case MenuState.CARSELECT:
				garageController.hide();

				break;
			
			case MenuState.LEVELSELECT:
				LevelMenuController.instance.hide();

				break;
			
			case MenuState.MODESELECT:
				ModeSelectController.instance.hide();

				break;
		}
	}

	/// <summary>
	/// After 3 s it hides the overlay, marks the plus-one offer done, adds offerPlusOneCoins and
	/// shows a thank-you popup. Because offerPlusOneCompleted is set first, the final
	/// displayPlusOneIcon check returns false.
	/// </summary>
	IEnumerator hideLoadingController () {
		yield return new WaitForSeconds(3.0f);
		LoadingController.hide();
		
		DataController.instance.offerPlusOneCompleted = true;
		DataController.instance.addCoins(OnlineSettings.instance.settings.offerPlusOneCoins);
		
		PopupController.display("ScriptLocalization.thankyou", "ScriptLocalization.coinsadded");
		PopupController.addButton("ScriptLocalization.ok", null, PopupButtonColor.YELLOW);
		
		displayPlusOneIcon();
	}

	/// <summary>
	/// Unsubscribes what OnEnable added, so a disabled or destroyed menu no longer receives ticket
	/// or settings events.
	/// </summary>
	private void OnDisable() {
		DataController.ticketsChanged -= displayFreeTicketBadge;
		OnlineSettings.settingsChanged -= settingsChanged;
	}

	private void OnEnable() {
		DataController.ticketsChanged += displayFreeTicketBadge;
		OnlineSettings.settingsChanged += settingsChanged;
	}   

	/// <summary>
	/// Locks the transition buttons for about 0.3 s of frames.
	/// </summary>
	IEnumerator playNowAnimation () {
        float startTime = Time.time;
		float duration = 0.3f;
		float endTime = startTime + duration;

        while (Time.time < endTime) {
            yield return new WaitForEndOfFrame();
		}

        playNowAnimationEnumerator = null;
    }

    /// <summary>
    /// Emits one particle, then waits 0.3 s, count times: a count of 3 emits at about 0 s, 0.3 s
    /// and 0.6 s. A count of zero or less emits nothing.
    /// </summary>
    public static void playTicketParticles (int count) {
		instance.StartCoroutine(instance.playTicketParticlesCoroutine(count));
	}
	
	public IEnumerator playTicketParticlesCoroutine (int count) {
		for (int i = 0; i < count; i++) {
			ticketParticles.Emit(1);
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Re-checks the offers when the online settings change, in the same order as the play-now
	/// screen.
	/// </summary>
	private void settingsChanged () {
		if (!displayRateIcon()) {
			displayPlusOneIcon();
		}
	}

	private void showGarageUI () {
        containerGO.SetActive(false);
				
		garageController.display();
	}

	private void showMainMenuUI () {
		containerGO.SetActive(true);
		
		garageController.hide();

		SharedMenusController.instance.signInActive = true;
   }

    /// <summary>
    /// 0 until a login button is pressed, then 1 for guest or 2 for Facebook.
    /// </summary>
    int loginType=0;
    /// <summary>
    /// Stores _LoginSuccess = 1 in PlayerPrefs; LogOut sets it back to 0.
    /// </summary>
    void LoginSuccess(string _playerId)
    {
        if(loginType==1)
          LoginContainer.SetActive(false);
        playnowGO.SetActive(true);
        PlayerPrefs.SetInt("_LoginSuccess", 1);

    }
    void LoginFailed(string _error)
    {

    }

    public void LogOut()
    {
        PlayerPrefs.SetInt("_LoginSuccess", 0);
    }

    /// <summary>
    /// Order matters: menuState is set and the startup popups are queued before displayActiveScreen
    /// starts draining the queue. Popups are queued only from the second launch on.
    /// </summary>
    private void Start () {

		garageController.hide();
        // Reads transform.parent.name, so this object must have a parent.
        Debug.Log("cur=="+this.gameObject.name+",parent"+this.gameObject.transform.parent.name);
        MenuSoundController.startMenuMusic();
		
		menuState = MenuState.PLAYNOWSCREEN;

		if (DataController.instance.launchCount > 1) {
			checkIfDailyBonusShouldBeDisplayed();
			checkIfReviewShouldBeAsked();
		}
		
		displayActiveScreen();
        
        settingsController.InitInstance();

        LoginContainer.SetActive(false);
        playnowGO.SetActive(true);
    }

    void Update()
    {
        // Shows the free-ticket object while ticketCount is missing from PlayerPrefs (the default
        // is -1) or is stored as -1.
        if (PlayerPrefs.GetInt("ticketCount", -1)==-1)
        {
         freeticketGo.SetActive(true);
        }
        else
        {
            freeticketGo.SetActive(false);
        }
        // The back key first closes the topmost overlay, checked in this order: popup, passcode,
        // daily bonus, store, highlight, mini game. Only when none is open does it leave the
        // current screen; in the garage an open share picture is closed first.
        if (Input.GetKeyDown(KeyCode.Escape)) {
			if (PopupController.isOpen) {
				PopupController.hide();
			} else if (PassCodeController.isOpen) {
				PassCodeController.instance.hide();
			} else if (DailyBonusController.isOpen) {
				DailyBonusController.instance.hide();
			} else if (StoreController.isOpen) {
				StoreController.instance.hide();
			} else if (HighlightController.isOpen) {
                HighlightController.instance.hide();
            }
            else if (MiniGameController.isOpen)
            {
                MiniGameController.instance.buttonBackClicked();
            }
            else if (menuState == MenuState.CARSELECT)
            {
                if (ShareController.isOpen)
                { 
                   ShareController.instance.buttonPictureCloseClicked();
                }
                else
                {
                    buttonGarageBackClicked();
                }
            }
			else if (menuState == MenuState.LEVELSELECT) {
				LevelMenuController.instance.buttonBackClicked();
			} else if (menuState == MenuState.MODESELECT) {
				ModeSelectController.instance.buttonBackClicked();
			}
        }        
    }

    /// <summary>
    /// Searches the scene while the cached value is null and keeps the first match; returns null if
    /// no MenuController exists.
    /// </summary>
    public static MenuController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<MenuController>();
			}
			
			return _instance;
		}
	}

	public SettingsController settingsController;
}
