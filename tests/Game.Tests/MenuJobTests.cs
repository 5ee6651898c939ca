// The start, saved progress, online settings, startup actions, the main menu's screens and buttons,
// daily bonus, settings, starter pack, popups, coins and cloud snapshot.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the main menu through the harness: Do feeds command strings (clicks on named objects
    /// and methods, key presses, waits), Show returns the visible labels as text, and Restart
    /// begins a new run of the program. The assertions then read the controllers' static state,
    /// DataController and PlayerPrefs. The helpers build a later launch from saved values, tap a
    /// settings option and press a popup button by its label. Many tests depend on the order of
    /// writes and restarts, because values put into PlayerPrefs before Restart are what the new run
    /// loads. Waits give timed animations, countdowns and delayed rewards the time they need before
    /// values are checked.
    /// </summary>
    public class MenuJobTests : GameTest
    {
        private static string Day(int offset)
        {
            // Offset 0 gives today and -1 yesterday, written as a culture short date string to
            // store under nextBonusDate.
            return DateTime.Now.Date.AddDays(offset).ToShortDateString();
        }

        // A later launch: the saved launch count and daily-bonus state, then a new run of the program.
        private void Launch(int number, int nextBonusDay)
        {
            // One less than the wanted number is stored because a run adds one on start (a fresh
            // first run reports 1). Launch(3, 0) therefore makes the third launch, with the bonus
            // due today.
            PlayerPrefs.SetInt("launchCount", number - 1);
            PlayerPrefs.SetString("nextBonusDate", Day(nextBonusDay));
            Restart();
            // The short wait lets the startup actions open their screens before the caller checks
            // them.
            Do("wait 0.5");
        }

        // A tap on the option of a settings list.
        private void Pick(string list, string value)
        {
            Do("click " + list + " OnPointerClick");
            // Options are found among all live SelectBoxOption objects by their list's name and
            // value. First throws when nothing matches, which fails the test.
            SelectBoxOption option = UnityEngine.Object.FindObjectsOfType<SelectBoxOption>().First(o => o.parentSelectBox.name == list && o.value == value);
            option.OnPointerClick(null);
            // One engine frame lets the selection take effect before the caller reads saved
            // values.
            Engine.Frame();
        }

        // A tap on the popup's button with that label (the pool hands its buttons out in turn).
        private void ClickPopup(string label)
        {
            // The click command addresses objects by name, so the label is first turned into the
            // current button's object name.
            Do("click " + PopupController.instance.activeButtons.First(b => b.buttonLabel.text == label).gameObject.name);
        }

        private static int Seconds(string hhmmss)
        {
            // Turns an hh:mm:ss label into seconds: 23:59:58 gives 23*3600 + 59*60 + 58 = 86398.
            // Hours above 24 are accepted, as the day-three countdown needs.
            int[] parts = hhmmss.Split(':').Select(int.Parse).ToArray();
            return parts[0] * 3600 + parts[1] * 60 + parts[2];
        }

        [Fact]
        public void StartShowsPlayNowAndInitRunsOncePerProcess()
        {
            Do("wait 1");
            string screen = Show();
            Assert.Contains("scene: mainmenu", screen);
            Assert.Contains("playnowGO/label: PLAY NOW", screen);
            Assert.Equal(MenuState.PLAYNOWSCREEN, MenuController.menuState);
            Assert.True(MenuSoundController.instance.menuMusicSource.isPlaying);
            Assert.False(DailyBonusController.isOpen);
            // The first run stores launch number 1.
            Assert.Equal(1, PlayerPrefs.GetInt("launchCount"));
            Assert.Equal(60, Application.targetFrameRate);
            CarData sedan = ApplicationController.instance.cars[1];
            // Cars and each car's colour, decal and tire entries carry index values equal to their
            // positions.
            Assert.Equal(new[] { 0, 1, 2 }, ApplicationController.instance.cars.Select(c => c.index));
            Assert.Equal(new[] { 0, 1, 2 }, sedan.availableColors.Select(c => c.index));
            Assert.Equal(1, sedan.availableDecals[1].index);
            Assert.Equal(1, sedan.availableTires[1].index);

            StartRace("oneWay");
            Do("click InputController homeClicked", "wait 1");
            Assert.Equal("mainmenu", Engine.LoadedScene);
            Assert.Contains("PLAY NOW", Show());
            // Racing and going home reloads the menu scene but is not a new launch; only Restart
            // raises the count to 2.
            Assert.Equal(1, PlayerPrefs.GetInt("launchCount"));

            Restart();
            Assert.Equal(2, DataController.instance.launchCount);
        }

        [Fact]
        public void ProgressSurvivesRestart()
        {
            Assert.Contains("coinsLabel: 1000", Show());
            Assert.Equal(3, DataController.instance.tickets);
            // Sound and control mode are changed through the settings screen, while coins,
            // tickets, scores and cars are set directly on DataController. Both kinds must be back
            // after the restart.
            Do("click MenuController buttonSettingsClicked", "click sfxToggle OnPointerClick");
            Pick("controlList", "BUTTONS");
            DataController data = DataController.instance;
            data.addCoins(4321);
            data.tickets = 5;
            data.highscoreForOneWay = 12000;
            data.highscoreForTimeAttack = 800;
            data.setCarPurchased("Sedan", true);
            data.lastSelectedCarIndex = 1;
            data.setLastSelectedColorForCar("Sedan", 2);
            data.setPlateForCar("Sedan", "RACER1");
            Do("wait 1");

            Restart();
            data = DataController.instance;
            // The starting 1000 coins plus 4321 gives 5321.
            Assert.Contains("coinsLabel: 5321", Show());
            Assert.Equal(5, data.tickets);
            Assert.Equal(12000, data.highscoreForOneWay);
            Assert.Equal(800, data.highscoreForTimeAttack);
            Assert.True(ApplicationController.instance.cars[1].isPurchased);
            Assert.False(ApplicationController.instance.cars[2].isPurchased);
            Assert.Equal(2, ApplicationController.instance.cars[1].lastSelectedColor.index);
            Assert.Equal("RACER1", data.getPlateForCar("Sedan"));
            // The sfx toggle clicked off stays at volume 0, while music, left alone, stays at 1.
            Assert.Equal(0f, data.sfxVolume);
            Assert.Equal(1f, data.musicVolume);
            Assert.Equal(ControlMode.BUTTONS, data.controlMode);
            Do("click MenuController buttonSettingsClicked", "wait 0.1");
            Assert.False(SettingsController.instance.sfxToggle.isChecked);
            // The settings screen shows the loaded values, not only DataController.
            Assert.Equal("BUTTONS", SettingsController.instance.controlList.value);
            Do("click MenuController buttonPlaynowClicked", "wait 0.5");
            // The garage opens on the saved last selected car, index 1.
            Assert.Equal(1, GarageController.instance.currentCarIndex);
        }

        [Fact]
        public void OnlineSettingsStaysOneAndAnswersCoinPacksAndGoodsIds()
        {
            // A new run of the program with a listener in place before the first frame.
            int ready = 0;
            // The listener is attached inside the callback given to Restart, before the first
            // frame, so it counts the single settingsReady raise of the new run.
            Restart(() => OnlineSettings.settingsReady += () => ready++);
            Assert.Equal(1, ready);
            OnlineSettings first = OnlineSettings.instance;

            StartRace("oneWay");
            Assert.Equal("game", Engine.LoadedScene);
            // The same instance survives into the race scene and back to the menu, and only one
            // exists there. Loading scenes neither destroys it nor adds a copy.
            Assert.Same(first, Find<OnlineSettings>());
            Do("click InputController homeClicked", "wait 1");
            Assert.Equal("mainmenu", Engine.LoadedScene);
            Assert.Same(first, OnlineSettings.instance);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<OnlineSettings>());

            // Coin packs are looked up by exact id, and an unknown id gives null.
            Assert.Equal(80000, OnlineSettings.getCoinPackWithID("coins_big").newCoins);
            Assert.Equal("$0.99", OnlineSettings.getCoinPackWithID("coins_small").price);
            Assert.Null(OnlineSettings.getCoinPackWithID("coins_huge"));
            Assert.True(first.IsGoodsIdLegel("coins_small"));
            Assert.True(first.IsGoodsIdLegel("coins_big"));
            Assert.True(first.IsGoodsIdLegel("tickets"));
            // Goods ids compare case-sensitively, and an empty id is rejected.
            Assert.False(first.IsGoodsIdLegel("Coins_Big"));
            Assert.False(first.IsGoodsIdLegel(string.Empty));
        }

        [Fact]
        public void StartupActionsRunOneAfterAnother()
        {
            // On the third launch with the bonus due today, the daily bonus opens first and the
            // review question waits until it closes.
            Launch(3, 0);
            Assert.True(DailyBonusController.isOpen);
            Assert.False(PopupController.isOpen);

            Do("click DailyBonusController buttonCloseClicked", "wait 0.2");
            Assert.False(DailyBonusController.isOpen);
            Assert.True(PopupController.isOpen);
            Assert.Contains("messageLabel: ScriptLocalization.askforreview", Show());

            ClickPopup("ScriptLocalization.yes");
            Do("wait 0.2");
            Assert.False(PopupController.isOpen);
            // Answering yes marks the rating offer done and opens the rating page.
            Assert.True(DataController.instance.offerRateCompleted);
            Assert.Contains("OpenURL https://play.example/rate", Engine.Log);
        }

        [Fact]
        public void PlayNowBackAndEscapeCloseTheTopScreen()
        {
            Do("click MenuController buttonPlaynowClicked", "wait 0.5");
            Assert.Equal(MenuState.CARSELECT, MenuController.menuState);
            Assert.Contains("SELECT CAR", Show());
            Assert.DoesNotContain("PLAY NOW", Show());
            // Escape from car select returns to the play-now screen. A second Escape there leaves
            // the state unchanged.
            Do("key Escape", "wait 1");
            Assert.Equal(MenuState.PLAYNOWSCREEN, MenuController.menuState);
            Assert.Contains("PLAY NOW", Show());
            Do("key Escape", "wait 0.2");
            Assert.Equal(MenuState.PLAYNOWSCREEN, MenuController.menuState);

            Do("click SharedMenusController buttonStoreClicked", "click MenuController buttonDailyBonusClicked",
                "click MenuController buttonSettingsClicked", "wait 0.1", "click SettingsController buttonResetGameClicked", "wait 0.1");
            // Store, daily bonus and the reset warning are stacked. Each Escape closes only the
            // top one: first the popup, then the daily bonus, then the store.
            Assert.True(PopupController.isOpen && DailyBonusController.isOpen && StoreController.isOpen);
            Do("key Escape");
            Assert.False(PopupController.isOpen);
            Assert.True(DailyBonusController.isOpen);
            Do("key Escape");
            Assert.False(DailyBonusController.isOpen);
            Assert.True(StoreController.isOpen);
            Do("key Escape", "wait 0.2");
            Assert.False(StoreController.isOpen);
            Assert.Contains("PLAY NOW", Show());
            // Closing every overlay does not start a new run, so the launch count stays 1.
            Assert.Equal(1, PlayerPrefs.GetInt("launchCount"));

            Do("click MenuController buttonPlaynowClicked", "wait 0.5", "click GarageController buttonSelectClicked",
                "click LevelItem0 buttonLevelClicked", "wait 0.2");
            // Selecting a car and the first level leads to mode select. Escape then steps back one
            // screen at a time until the play-now screen.
            Assert.Equal(MenuState.MODESELECT, MenuController.menuState);
            Do("key Escape");
            Assert.Equal(MenuState.LEVELSELECT, MenuController.menuState);
            Do("key Escape");
            Assert.Equal(MenuState.CARSELECT, MenuController.menuState);
            Do("key Escape", "wait 1");
            Assert.Equal(MenuState.PLAYNOWSCREEN, MenuController.menuState);
        }

        [Fact]
        public void LikeRatePlusOneAndFreeRewardBadge()
        {
            Do("wait 0.2");
            Animation badge = MenuController.instance.freerewardGo.GetComponent<Animation>();
            // The free-reward badge plays from the start and stops only after the daily bonus
            // claim at the end of this test.
            Assert.True(badge.isPlaying);

            Do("click MenuController buttonLikeUsClicked", "click MenuController buttonRateUsClicked");
            Assert.Contains("OpenURL https://www.facebook.com/examplegamepage", Engine.Log);
            Assert.Contains("OpenURL https://play.example/rate", Engine.Log);

            Do("click MenuController buttonPlusOneClicked");
            Assert.True(LoadingController.instance.container.activeSelf);
            // Plus-one shows the loading overlay and passes work to the Android UI thread. The
            // reward comes later: no coins after 2.5 s, 800 more by 3.5 s, for 1800, together with
            // a thank-you popup.
            Assert.Contains("Android: com.unity3d.player.UnityPlayer.currentActivity.runOnUiThread(UnityEngine.AndroidJavaRunnable)", Engine.Log);
            Do("wait 2.5");
            Assert.Equal(1000, DataController.instance.coins);
            Do("wait 1");
            Assert.False(LoadingController.instance.container.activeSelf);
            Assert.Equal(1800, DataController.instance.coins);
            Assert.True(DataController.instance.offerPlusOneCompleted);
            Assert.Contains("titleLabel: ScriptLocalization.thankyou", Show());

            ClickPopup("ScriptLocalization.ok");
            Do("click MenuController buttonDailyBonusClicked", "wait 0.1", "click DailyBonusController buttonClaimNowClicked", "wait 0.1");
            Assert.False(badge.isPlaying);
        }

        [Fact]
        public void DailyBonusClaimPaysAndWaitsForTomorrow()
        {
            // The second launch with the bonus due today opens the daily bonus at day 1.
            Launch(2, 0);
            Assert.True(DailyBonusController.isOpen);
            string screen = Show();
            Assert.Contains("day1/dayLabel: DAY 1", screen);
            Assert.Contains("day1/giftLabel: 1 TICKET", screen);
            // Day 4's gift label holds two lines, with the coin line in a colour tag and a
            // thousands separator.
            Assert.Contains("day4/giftLabel: 2 TICKETS\\n<color=\"#ffd800\">7,000 COINS</color>", screen);
            DailyBonus first = DailyBonusController.instance.dailyBonuses[0];
            Assert.True(first.claimButtonGO.activeSelf);

            Do("click DailyBonusController buttonClaimNowClicked", "wait 0.5");
            Assert.False(DailyBonusController.isOpen);
            // Day 1 pays one ticket and no coins, so 3 + 1 = 4 tickets. The next date moves to
            // tomorrow.
            Assert.Equal(4, DataController.instance.tickets);
            Assert.Equal(1000, DataController.instance.coins);
            Assert.Equal(1, DataController.instance.lastClaimedDailyBonusDayNumber);
            Assert.Equal(DateTime.Now.Date.AddDays(1), DataController.instance.nextBonusDate);
            // One ticket particle is emitted per ticket paid; the two-ticket day later gives 2.
            Assert.Equal(1, MenuController.instance.ticketParticles.particleCount);

            // A second claim on the same day pays nothing. The dialog stays open with day 1 marked
            // claimed and day 2 waiting.
            Do("click MenuController buttonDailyBonusClicked", "wait 0.1", "click DailyBonusController buttonClaimNowClicked", "wait 0.1");
            Assert.True(DailyBonusController.isOpen);
            Assert.Equal(4, DataController.instance.tickets);
            Assert.True(first.claimedGO.activeSelf);
            DailyBonus second = DailyBonusController.instance.dailyBonuses[1];
            Assert.True(second.waitGO.activeSelf && !second.claimButtonGO.activeSelf);
            int left = Seconds(second.waitTimeLeftLabel.text);
            // Day 2's countdown equals the seconds left until midnight, within two seconds.
            Assert.InRange(left - (DateTime.Now.Date.AddDays(1) - DateTime.Now).TotalSeconds, -2, 2);
            // Day 3's countdown is one full day longer than day 2's, so later days count from the
            // next unlock.
            Assert.InRange(Seconds(DailyBonusController.instance.dailyBonuses[2].waitTimeLeftLabel.text) - left, 24 * 3600 - 2, 24 * 3600 + 2);
        }

        [Fact]
        public void SettingsSaveTheirValuesAndTellListeners()
        {
            int controls = 0, cameras = 0, accelerations = 0;
            DataController.controlChanged += () => controls++;
            DataController.cameraChanged += () => cameras++;
            DataController.accelerationChanged += () => accelerations++;
            Do("click MenuController buttonSettingsClicked", "wait 0.1");
            SettingsController settings = SettingsController.instance;
            Assert.True(settings.container.activeSelf);
            Assert.True(settings.sfxToggle.isChecked && settings.musicToggle.isChecked);

            Do("click sfxToggle OnPointerClick", "click musicToggle OnPointerClick");
            Assert.Equal(0f, PlayerPrefs.GetFloat("sfx"));
            Assert.Equal(0f, PlayerPrefs.GetFloat("music"));
            // Music off sets the menu music source to volume 0, and sfx off zeroes the first
            // source of every pooled sound.
            Assert.Equal(0f, MenuSoundController.instance.menuMusicSource.volume);
            Assert.All(MenuSoundController.instance.pool, p => Assert.Equal(0f, p.sources[0].volume));
            Do("click sfxToggle OnPointerClick");
            // Clicking sfx again turns it back on at volume 1.
            Assert.Equal(1f, PlayerPrefs.GetFloat("sfx"));

            Pick("controlList", "joystick");
            Pick("cameraList", "TOP");
            // TOP is picked twice, yet cameraChanged is counted only once below, so re-picking the
            // current value raises no event.
            Pick("cameraList", "TOP");
            Pick("accelerationList", "MANUAL");
            settings.sensitivitySlider.value = 3f;
            Assert.Equal(ControlMode.JOYSTICK, (ControlMode)PlayerPrefs.GetInt("controlMode"));
            Assert.Equal(CameraMode.TOP, (CameraMode)PlayerPrefs.GetInt("cameraMode"));
            // The list value MANUAL is stored as the enum member MANUEL.
            Assert.Equal(AccelerationMode.MANUEL, (AccelerationMode)PlayerPrefs.GetInt("accelerationMode"));
            Assert.Equal(3f, PlayerPrefs.GetFloat("sensitivity"));
            Assert.Equal(new[] { 1, 1, 1 }, new[] { controls, cameras, accelerations });
            Assert.Equal("TOP", settings.cameraList.value);

            Do("click SettingsController qualityChanged LOW");
            // The LOW option maps to quality level 0.
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Do("click SettingsController buttonSignoutClicked");
            // Signing out records the refusal and closes the settings screen.
            Assert.True(DataController.instance.rejectedSignIn);
            Assert.False(settings.container.activeSelf);
        }

        [Fact]
        public void StarterPackShowsOfferAndHidesWhenExpired()
        {
            Do("click MenuController buttonStarterPackClicked", "wait 0.1");
            Assert.True(StarterPackController.isOpen);
            StarterPackController pack = StarterPackController.instance;
            Assert.Equal("50,000 COINS", pack.coinLabel.text);
            Assert.Equal("5 TICKET", pack.ticketLabel.text);
            Assert.Equal("$4", pack.oldPriceLabel.text);
            Assert.Equal("$2", pack.priceLabel.text);
            // A fresh install has about three days of offer left. Five seconds of slack covers
            // startup time.
            Assert.InRange(Seconds(pack.timeLeftLabel.text), 3 * 24 * 3600 - 5, 3 * 24 * 3600);

            Do("click StarterPackController buttonBuyClicked");
            // Buying opens the loading overlay; closing the dialog afterwards is checked
            // separately.
            Assert.True(LoadingController.instance.container.activeSelf);
            Do("click StarterPackController buttonCloseClicked");
            Assert.False(StarterPackController.isOpen);

            Do("click MenuController buttonStarterPackClicked", "wait 0.1");
            Assert.True(StarterPackController.isOpen);
            // Moving the install time back three days expires the offer, and within about a second
            // the open dialog closes itself.
            DataController.instance.installTimeStamp -= 3 * 24 * 3600;
            Do("wait 1.1");
            Assert.False(StarterPackController.isOpen);
        }

        [Fact]
        public void PopupsRunTheirActionOnceAndClose()
        {
            int yes = 0;
            PopupController.display("QUESTION", "first");
            PopupController.addButton("DROPPED", () => yes += 100, PopupButtonColor.GRAY);
            // A second display replaces the first popup, and the button added to the first is
            // dropped. Buttons of the new popup are numbered from 1 in the order they are added.
            PopupController.display("QUESTION", "Really?");
            PopupController.addButton("NO", null, PopupButtonColor.GRAY);
            PopupController.addButton("YES", () => yes++, PopupButtonColor.YELLOW);
            Do("wait 0.1");
            string screen = Show();
            Assert.Contains("titleLabel: QUESTION", screen);
            Assert.Contains("messageLabel: Really?", screen);
            Assert.Contains("popupButton1/label: NO", screen);
            Assert.Contains("popupButton2/label: YES", screen);
            Assert.DoesNotContain("DROPPED", screen);
            // A YELLOW button gets the controller's yellow sprite.
            Assert.Same(PopupController.instance.yellowSprite, PopupController.instance.activeButtons[1].buttonSprite.sprite);
            Button button = GameObject.Find("popupButton2").GetComponent<Button>();
            Do("click popupButton2");
            // Invoking YES again after the click has closed the popup must not run its action a
            // second time, so yes stays 1.
            button.onClick.Invoke();
            Assert.Equal(1, yes);
            Assert.False(PopupController.isOpen);
            // After closing, the pool holds three usable buttons again.
            Assert.Equal(3, PopupController.instance.usableButtons.Count);

            FreeCarPopupController.display("Sedan", 24);
            Do("wait 0.1");
            Assert.True(FreeCarPopupController.instance.container.activeSelf);
            // The free-car popup shows the texture named after the car passed in.
            Assert.Equal("Sedan", FreeCarPopupController.instance.carTexture.texture.name);
            Do("click FreeCarPopupController buttonCloseClicked");
            Assert.False(FreeCarPopupController.instance.container.activeSelf);

            DataController.instance.tickets = 0;
            // With zero tickets, starting the mini game shows the no-ticket popup instead.
            Do("click MenuController buttonBonusGameClicked", "click MiniGameController startMovement");
            Assert.Contains("des: Sorry, no ticket left.", Show());
            Do("click Ticketspop Close");
            Assert.False(Ticketspop.instance.container.activeSelf);

            ExitPopup exit = Find<ExitPopup>();
            Assert.False(exit.GO.activeSelf);
            exit.GO.SetActive(true);
            Do("click ExitPopup NoBt");
            // No hides the exit popup without quitting; only Yes requests quit.
            Assert.False(exit.GO.activeSelf || Engine.QuitRequested);
            Do("click ExitPopup YesBt");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void CoinsLabelAnimatesAndBonusPlaysParticles()
        {
            // Last claimed day 3 with the bonus due today makes this the day-4 claim: 7000 coins
            // and 2 tickets, so coins go from 1000 to 8000.
            PlayerPrefs.SetInt("lastClaimedDailyBonusDayNumber", 3);
            Launch(5, 0);
            Text label = SharedMenusController.instance.coinsLabel;
            Assert.Equal("1000", label.text);
            Do("click DailyBonusController buttonClaimNowClicked", "wait 0.5");
            int shown = int.Parse(label.text);
            // Halfway through, the label shows a count strictly between the old and new totals. It
            // reaches the exact total about a second after the change.
            Assert.InRange(shown, 1001, 7999);
            Assert.True(SharedMenusController.instance.coinParticles.isPlaying);
            Assert.Equal(2, MenuController.instance.ticketParticles.particleCount);
            Do("wait 0.6");
            Assert.Equal("8000", label.text);

            // Removing coins animates the label down the same way: from 8000 to 5000.
            DataController.instance.removeCoins(3000);
            Do("wait 0.5");
            Assert.InRange(int.Parse(label.text), 5001, 7999);
            Do("wait 0.6");
            Assert.Equal("5000", label.text);
        }

        [Fact]
        public void CloudSnapshotRestoresProgressAfterClearAll()
        {
            DataController data = DataController.instance;
            CarData sedan = ApplicationController.instance.cars[1];
            data.coins = 5000;
            data.tickets = 7;
            data.lastSelectedCarIndex = 1;
            data.offerFacebookCompleted = true;
            data.musicVolume = 0f;
            sedan.isPurchased = true;
            data.setLastSelectedColorForCar("Sedan", 2);
            data.setLastSelectedDecalForCar("Sedan", 1);
            data.setLastSelectedTiresForCar("Sedan", 1);
            data.setGarageItemPurchased("Sedan", sedan.availableColors[2]);
            data.setGarageItemPurchased("Sedan", sedan.availableTires[1]);
            sedan.increaseMaxSpeedUpgradeLevel();
            sedan.increaseMaxSpeedUpgradeLevel();
            sedan.increaseHandlingUpgradeLevel();
            // The snapshot is taken after every change above. The purchase and the upgrade made
            // after clearAll must be undone by reload.
            CloudSaveData snapshot = CloudSaveData.create();

            data.clearAll();
            sedan.increaseMaxSpeedUpgradeLevel();
            data.setCarPurchased("Coupe", true);
            // clearAll returns coins to the starting 1000 and clears the Sedan purchase and colour
            // choice.
            Assert.Equal(1000, data.coins);
            Assert.False(sedan.isPurchased);
            Assert.Equal(0, sedan.lastSelectedColor.index);

            snapshot.reload();
            Assert.Equal(5000, data.coins);
            Assert.Equal(7, data.tickets);
            Assert.Equal(1, data.lastSelectedCarIndex);
            Assert.True(data.offerFacebookCompleted);
            Assert.Equal(0f, data.musicVolume);
            Assert.True(sedan.isPurchased);
            Assert.False(ApplicationController.instance.cars[2].isPurchased);
            Assert.Equal(new[] { 2, 1, 1 }, new[] { sedan.lastSelectedColor.index, sedan.lastSelectedDecal.index, sedan.lastSelectedTire.index });
            // The upgrade made after clearing is discarded: max speed is back to 2, and braking
            // and acceleration stay 0.
            Assert.Equal(new[] { 2, 1, 0, 0 }, new[] { sedan.maxSpeedUpgradeLevel, sedan.handlingUpgradeLevel, sedan.brakingUpgradeLevel, sedan.accelerationUpgradeLevel });
            Assert.True(data.isGarageItemPurchased("Sedan", sedan.availableColors[2]));
            Assert.True(data.isGarageItemPurchased("Sedan", sedan.availableTires[1]));
            // Only garage items saved as purchased come back; the unbought colour 1 stays
            // unbought.
            Assert.False(data.isGarageItemPurchased("Sedan", sedan.availableColors[1]));
            // Reload also writes the cityday unlock key.
            Assert.True(PlayerPrefs.HasKey("levelUnlocked_cityday"));
            Do("wait 1.1");
            // The coins label catches up with the restored total after the animation's second.
            Assert.Contains("coinsLabel: 5000", Show());
        }

        [Fact]
        public void DailyBonusDaysPayTheirAmountsAndMissedDayStartsAgain()
        {
            int[][] cases =
            {
                // last claimed day, next bonus day from today, coins and tickets paid, day claimed
                new[] { 1, 0, 2000, 1, 2 },
                new[] { 2, 0, 5000, 1, 3 },
                new[] { 3, 0, 7000, 2, 4 },
                new[] { 6, 0, 7000, 2, 7 },
                new[] { 3, -1, 0, 1, 1 },
                new[] { 2, -5, 0, 1, 1 },
                new[] { 2, 1, 0, 0, 2 }
            };
            // When the bonus is due today, the claimed day is last + 1, and day 2 pays 2000 coins
            // and 1 ticket. A past date restarts at day 1 with one ticket, so row {3, -1, 0, 1, 1}
            // pays 0 coins. A date of tomorrow pays nothing and keeps the day.
            foreach (int[] c in cases)
            {
                DataController data = DataController.instance;
                data.lastClaimedDailyBonusDayNumber = c[0];
                PlayerPrefs.SetString("nextBonusDate", Day(c[1]));
                int coins = data.coins, tickets = data.tickets;
                Do("click MenuController buttonDailyBonusClicked", "wait 0.1", "click DailyBonusController buttonClaimNowClicked", "wait 0.1");
                Assert.Equal(c[2], data.coins - coins);
                Assert.Equal(c[3], data.tickets - tickets);
                Assert.Equal(c[4], data.lastClaimedDailyBonusDayNumber);
                // The next date becomes tomorrow after a claim or reset. If it was already
                // tomorrow it stays there, hence Math.Max with 1.
                Assert.Equal(DateTime.Now.Date.AddDays(Math.Max(c[1], 1)), data.nextBonusDate);
                Do("click DailyBonusController buttonCloseClicked");
            }
        }

        [Fact]
        public void ReviewIsAskedOnlyOnItsLaunchesAndNotAfterRating()
        {
            // Among the launches tried, only these numbers open the review question. The bonus is
            // set for tomorrow so that no daily bonus comes first.
            int[] asked = { 3, 7, 10, 15, 20, 50 };
            foreach (int launch in new[] { 2, 3, 4, 7, 8, 10, 11, 15, 20, 21, 50, 51 })
            {
                Launch(launch, 1);
                Assert.False(DailyBonusController.isOpen);
                Assert.Equal(asked.Contains(launch), PopupController.isOpen);
            }
            DataController.instance.offerRateCompleted = true;
            // Once the rating offer is done, launch 7 no longer asks.
            Launch(7, 1);
            Assert.False(PopupController.isOpen);
        }

        [Fact]
        public void SettingsResetClearsProgressButKeepsBonusAndInstallData()
        {
            DataController data = DataController.instance;
            data.addCoins(9000);
            data.highscoreForTwoWay = 5000;
            data.setCarPurchased("Coupe", true);
            data.controlMode = ControlMode.BUTTONS;
            data.sfxVolume = 0f;
            data.offerRateCompleted = true;
            data.lastClaimedDailyBonusDayNumber = 2;
            data.nextBonusDate = DateTime.Now.Date.AddDays(1);
            data.installTimeStamp = 1700000000;

            Do("click MenuController buttonSettingsClicked", "wait 0.1", "click SettingsController buttonResetGameClicked", "wait 0.1");
            Assert.Contains("titleLabel: WARNING", Show());
            ClickPopup("CANCEL");
            // Cancel leaves progress untouched: 1000 + 9000 = 10000 coins.
            Assert.Equal(10000, data.coins);
            Do("click SettingsController buttonResetGameClicked", "wait 0.1");
            ClickPopup("RESET");
            Do("wait 0.5");

            Assert.Equal("mainmenu", Engine.LoadedScene);
            Assert.Contains("coinsLabel: 1000", Show());
            // Reset reloads the main menu but keeps the same DataController instance.
            Assert.Same(data, DataController.instance);
            Assert.Equal(1000, data.coins);
            Assert.Equal(0, data.highscoreForTwoWay);
            Assert.False(ApplicationController.instance.cars[2].isPurchased);
            // Scores, cars and settings return to defaults (GYRO control, sfx 1). The rating flag,
            // daily-bonus progress and saved install timestamp are kept.
            Assert.Equal(ControlMode.GYRO, data.controlMode);
            Assert.Equal(1f, data.sfxVolume);
            Assert.True(data.offerRateCompleted);
            Assert.Equal(2, data.lastClaimedDailyBonusDayNumber);
            Assert.Equal(DateTime.Now.Date.AddDays(1), data.nextBonusDate);
            Assert.Equal(1700000000, PlayerPrefs.GetInt("installTimeStamp"));
        }
    }
}
