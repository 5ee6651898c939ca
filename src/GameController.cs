/*
 * Runs one play session: Start builds the level, traffic and car, carReady enables the subsystems,
 * and the rest drives timing, scoring, slow motion, pause, restart and game over. Most run state
 * lives in static fields, so it survives restarts and scene loads and is cleared by
 * resetProperties. Other controllers react through the static events, and this class reacts to the
 * InputController, InGameController and TutorialController events it subscribes to in OnEnable.
 * Time.timeScale is the pause switch: settings, tutorials and pause set it to 0, and the resume
 * paths set it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
    /// <summary>
    /// A near pass keeps the score multiplier alive for this many seconds, and Update drops it back
    /// to 1 when the window passes with no new near pass.
    /// </summary>
    const float nearPassMaximumDuration = 4.0f;
    /// <summary>
    /// Base points for a near pass, before the multiplier is applied.
    /// </summary>
    const float nearPassScore = 100;
    public const string SD_card_ABPath = "/storage/emulated/0/.android/.xxracefever/";
    public CarController carController;
    public InGameController inGameController;
    public GameOverController gameOverController;
    public LevelController levelController;
    public TrafficController trafficController;
    public CameraController cameraController;
    public SoundController soundController;
    public ExtraTimeController extraTimeController;

    public float freeModeDensity = -1;
    public float freeModeSpeed = -1;

    public static int crashCount; 
    public static CarStatus carStatus = CarStatus.NORMAL;
    ParticleSystem crashParticle;
    GameObject crashParticleGO;
    public static float currentHighSpeedDuration;
    public static float currentOppositeLaneDuration;
    static float finalDistance;
    public static bool isInExtraTime = false;
    static int finalNearPassCount;
    public static float finalScore;
    public static float finalWrongLaneDuration;
    /// <summary>
    /// Start sets this to STARTING, and screenTimerEnded moves it to INGAME.
    /// </summary>
    public static GameStatus _gameStatus = GameStatus.INGAME;
    static GameController _instance;
    public static bool isSlowMotionActive = false;
    /// <summary>
    /// Slow-motion budget in seconds of scaled time: drained while active and slowly refilled
    /// otherwise, up to slowmotionTotalTime.
    /// </summary>
    public static float slowmotionTimeLeft = 1.5f;
    public static float slowmotionTotalTime = 1.5f;
    public static float finalHighspeedDuration;
    public static float score;
    TaskAfterSignIn taskAfterSignIn;
    public static float timeAttackDuration = 60;
    public static float timeAttackStartTime;
    /// <summary>
    /// The time-attack countdown: reset to timeAttackDuration when a run starts and raised while
    /// the car is on an extra-time strip.
    /// </summary>
    public static float timeAttackLeftTime = 60;
    public static float lastNearPassTime;
    public static float timeAttackTotalDuration;
    public static int scoreMultiplier = 1;
    public static int maxScoreMultiplier = 1;
    /// <summary>
    /// Set from DataController in carReady and cleared in Update once the tutorial has been shown.
    /// </summary>
    public static bool willDisplayTutorialForSlowMotion;
    public static bool willDisplayTutorialForHighSpeed;

    public delegate void gameStartedHandler();
    public delegate void gameRestartedHandler();
    public delegate void extraTimeEndedHandler();
    public delegate void extraTimeStartedHandler();
    public delegate void gamePausedHandler();
    public delegate void gameResumedHandler();

    public static event gameStartedHandler gameStarted;
    public static event gameRestartedHandler gameRestarted;
    public static event extraTimeEndedHandler extraTimeEnded;
    public static event extraTimeStartedHandler extraTimeStarted;
    public static event gamePausedHandler gamePaused;
    public static event gameResumedHandler gameResumed;

    void authenticationSucceeded(string userId)
    {
        if (taskAfterSignIn == TaskAfterSignIn.DISPLAYLEADERBOARDS)
        {
            
        }
        taskAfterSignIn = TaskAfterSignIn.NONE;
    }
    /// <summary>
    /// Caches the scene singletons; levelController and carController are not looked up here
    /// because Start instantiates them.
    /// </summary>
    void Awake()
    {
        inGameController = InGameController.instance;
        gameOverController = GameOverController.instance;
        trafficController = TrafficController.instance;
        cameraController = CameraController.instance;
        soundController = SoundController.instance;
        extraTimeController = ExtraTimeController.instance;
        MenuController.menuState = MenuState.INGAME;
    }

    /// <summary>
    /// Enables the per-run controllers. In free ride, time is frozen and traffic stays off until
    /// freeModeSettingsCompleted. With gyro control and a pending controls tutorial, the same holds
    /// until tutorialEnded. Otherwise traffic and the start timer begin at once.
    /// </summary>
    public void carReady()
    {
        inGameController.enabled = true;
        levelController.enabled = true;
        cameraController.enabled = true;
        gameOverController.enabled = true;
        soundController.enabled = true;
        extraTimeController.enabled = true;
        LoadingController.hide();
        if (ApplicationController.gameType == GameType.FREE_RIDE)
        {
            Time.timeScale = 0;
            FreeModeSettingsController.display();
        }
        else if ((InputController.instance.controlMode == ControlMode.GYRO) && DataController.instance.shouldDisplayTutorialForControls)
        {
            Time.timeScale = 0;
            TutorialController.displayControls();
        }
        else
        {
            trafficController.enabled = true;
            InGameController.instance.startTimer();
        }

        if (DataController.instance.shouldDisplayTutorialForHighSpeed)
        {
            willDisplayTutorialForHighSpeed = true;
        }

        if (DataController.instance.shouldDisplayTutorialForSlowMotion)
        {
            willDisplayTutorialForSlowMotion = true;
        }
        
    }

    /// <summary>
    /// Also reached through Invoke by name after a crash, so the method name has to stay as it is.
    /// </summary>
    void displayGameOver()
    {
        gameStatus = GameStatus.GAMEOVER;
        InGameController.stopTimeAttackTimerAnimation();
        inGameController.hideUI();
        gameOverController.displayGameOverScreen();
    }

    public static void extraTimeRoadEnded()
    {
        isInExtraTime = false; 
        if (extraTimeEnded != null) extraTimeEnded();
    }

    /// <summary>
    /// Sets isInExtraTime, which makes Update add time instead of subtracting it, and raises
    /// extraTimeStarted if anyone listens; extraTimeRoadEnded does the reverse.
    /// </summary>
    public static void extraTimeRoadStarted()
    {
        isInExtraTime = true;
        if (extraTimeStarted != null) extraTimeStarted();
    }

    public void freeModeSettingsCompleted(float speed, float density)
    {
        Time.timeScale = 1.0f;
        freeModeSpeed = speed;
        freeModeDensity = density;
        // Density is treated as 0–1: 0.5 gives round(7.0) = 7 AI cars and 1 gives 14.
        trafficController.maxAICount = Mathf.RoundToInt(instance.freeModeDensity * 14);
        trafficController.enabled = true;

        // PAUSED means the settings came from a restart in the pause menu, so the run restarts;
        // otherwise this is the first start after carReady.
        if (gameStatus == GameStatus.PAUSED)
        {
            gameStatus = GameStatus.STARTING;
            playAgain();
        }
        else
        {
            InGameController.instance.startTimer();
        }
    }


    /// <summary>
    /// finalDistance is set only in prepareFinalValues, so this returns the value captured at the
    /// last pause or game over.
    /// </summary>
    public static float getFinalDistance()
    {
        return finalDistance;
    }

    public static int getFinalDistanceCoins()
    {
        // Distance 2.345 gives 234 coins, because the cast truncates.
        return (int)(finalDistance * 100);
    }

    public static string getFinalHighSpeed()
    {
        return (finalHighspeedDuration).ToString("0.0");
    }

    public static int getFinalHighSpeedCoins()
    {
        return (int)(finalHighspeedDuration * 10);
    }

    public static int getFinalNearPass()
    {
        return finalNearPassCount;
    }

    public static int getFinalNearPassCoins()
    {
        return finalNearPassCount * 20;
    }

    public static float getFinalScore()
    {
        return finalScore;
    }

    public static int getFinalScoreCoins()
    {
        // One coin per 100 points, truncated: a score of 12345 gives 123.
        return (int)(finalScore * 0.01f);
    }

    public static int getFinalTotalCoins()
    {
        // Sum of the five category coin counts, each already truncated on its own.
        return getFinalScoreCoins() + getFinalDistanceCoins() + (getFinalNearPassCoins()) + getFinalHighSpeedCoins() + getFinalWrongLaneCoins();
    }

    public static string getFinalWrongLane()
    {
        return finalWrongLaneDuration.ToString("0.0");
    }

    public static int getFinalWrongLaneCoins()
    {
        // 7.5 s on the wrong lane gives 30 coins.
        return (int)(finalWrongLaneDuration * 4);
    }

    public static float getScoreMultiplierTimeLeftPercent()
    {
        if (scoreMultiplier == 1) return 1;

        // Fraction of the 4 s multiplier window left: last near pass at 10 s and now 11 s give (4
        // + 10 − 11) / 4 = 0.75. With no multiplier active, it returns 1.
        return (nearPassMaximumDuration + lastNearPassTime - Time.time) / nearPassMaximumDuration;

    }

    public static string getTimeLeft()
    {
        // Whole seconds: Mathf.RoundToInt rounds halves to even, so 10.5 shows 10.
        return Mathf.RoundToInt(timeAttackLeftTime).ToString();
    }

    void highScoresClicked()
    {

    }

    public void highSpeedTutorialEnded()
    {
        InGameController.instance.startTimer();
        
    }

    void homeButtonClicked()
    {
        // Time scale persists across scene loads, so it is restored before leaving, and the static
        // run state is reset for the same reason.
        Time.timeScale = 1;
        PauseController.instance.hide();
        LoadingController.display();
        resetProperties();
        Application.LoadLevel("mainmenu");
    }

    void OnDisable()
    {
        // Restores the fixed timestep that OnEnable changes.
        Time.fixedDeltaTime = 0.02f;
        // Each removal mirrors a subscription in OnEnable; delegates compare by target and method,
        // so the new instances still remove the originals.
        InputController.slowmotionPressed -= new InputController.slowmotionPressedHandler(slowmotionPressed);
        InputController.pausePressed -= new InputController.pausePressedHandler(pauseButtonClicked);
        InputController.resumePressed -= new InputController.resumePressedHandler(resumeButtonClicked);
        InputController.settingsPressed -= new InputController.settingsPressedHandler(settingsButtonClicked);
        InputController.restartPressed -= new InputController.restartPressedHandler(restartButtonClicked);
        InputController.homePressed -= new InputController.homePressedHandler(homeButtonClicked);
        InputController.highScoresPressed -= new InputController.highScoresPressedHandler(highScoresClicked);
        InGameController.screenTimerEnded -= new InGameController.screenTimerEndedHandler(screenTimerEnded);
        TutorialController.tutorialEnded -= new TutorialController.tutorialEndedDelegate(tutorialEnded);
        TutorialController.slowMotionTutorialEnded -= new TutorialController.slowMotionTutorialEndedDelegate(slowMotionTutorialEnded);
        TutorialController.highSpeedTutorialEnded -= new TutorialController.highSpeedTutorialEndedDelegate(highSpeedTutorialEnded);
    }

    void OnEnable()
    {

       
        Time.fixedDeltaTime = 10f;
        // These static events hold on to their handlers, so every handler added here is removed in
        // OnDisable and none is left pointing at a disabled controller.
        InputController.slowmotionPressed += new InputController.slowmotionPressedHandler(slowmotionPressed);
        InputController.pausePressed += new InputController.pausePressedHandler(pauseButtonClicked);
        InputController.resumePressed += new InputController.resumePressedHandler(resumeButtonClicked);
        InputController.settingsPressed += new InputController.settingsPressedHandler(settingsButtonClicked);
        InputController.restartPressed += new InputController.restartPressedHandler(restartButtonClicked);
        InputController.homePressed += new InputController.homePressedHandler(homeButtonClicked);
        InputController.highScoresPressed += new InputController.highScoresPressedHandler(highScoresClicked);
        InGameController.screenTimerEnded += new InGameController.screenTimerEndedHandler(screenTimerEnded);
        TutorialController.tutorialEnded += new TutorialController.tutorialEndedDelegate(tutorialEnded);
        TutorialController.slowMotionTutorialEnded += new TutorialController.slowMotionTutorialEndedDelegate(slowMotionTutorialEnded);
        TutorialController.highSpeedTutorialEnded += new TutorialController.highSpeedTutorialEndedDelegate(highSpeedTutorialEnded);
        
    }

    public void pauseButtonClicked()
    {
        // Captures distance and score at the moment of pausing, before time stops.
        prepareFinalValues();
        Time.timeScale = 0;
        gameStatus = GameStatus.PAUSED;
        PauseController.instance.display();
        if (gamePaused != null) gamePaused();
    }

    public static void playAgain()
    {
        // Clears static scoring and sets status to STARTING; status turns INGAME only when
        // screenTimerEnded runs after the timer started below.
        resetProperties();
        instance.carController.resetCar();
        instance.inGameController.displayUI();
        instance.levelController.resetLevel();
        instance.cameraController.resetCamera();
        instance.extraTimeController.resetExtraTimes();
        instance.trafficController.resetTraffic();
        if (ApplicationController.gameType == GameType.TIME_ATTACK)
        {
            timeAttackLeftTime = timeAttackDuration;
            timeAttackStartTime = Time.time;
        }
        if (gameRestarted != null) gameRestarted();
        InGameController.instance.startTimer();
        // Undoes the zero time scale left by pause or by the free-ride settings.
        Time.timeScale = 1;
    }

    public void playCrashParticleAtPos(Vector3 position)
    {
        crashParticleGO.transform.position = position;
        // Parenting with worldPositionStays true keeps the effect at the crash point while it then
        // moves with the car.
        crashParticle.transform.SetParent(carController.transform, true);
        // Stop then Play restarts the effect and its children even if an earlier crash is still
        // playing.
        crashParticle.Stop(true);
        crashParticle.Play(true);
    }

    public void playerMadeCrash()
    {
        // Toggling here turns slow motion off, which restores normal time scale and strafe speed
        // before the crash is handled.
        if (isSlowMotionActive) slowmotionPressed();
        carStatus = CarStatus.CRASHED;
        crashCount++;

        // Free ride never ends on a crash; in other modes an extra life absorbs one crash and is
        // used up.
        if (carController.hasExtraLife || ApplicationController.gameType == GameType.FREE_RIDE)
        {
            carController.hasExtraLife = false;
            // Invoke runs on scaled time, so this 1 s delay stretches while time is slowed or
            // frozen.
            carController.Invoke("realignCar", 1.0f);
        }
        else
        {
            carController.Invoke("stopCar", 1.0f);
            // Final values are captured at once, before the delayed stop and the game-over screen.
            prepareFinalValues();
            Invoke("displayGameOver", 1.0f);
        }
    }

    public static void playerMadeNearPass(int laneIndex)
    {
        lastNearPassTime = Time.time ;
        InGameController.instance.playNearMissAnimation(laneIndex, (int)(nearPassScore * scoreMultiplier));

        // Points use the multiplier before it rises: three quick near passes score 100, 200 and
        // 300 and leave the multiplier at 4.
        score += nearPassScore * scoreMultiplier;
        scoreMultiplier++;
        maxScoreMultiplier = Mathf.Max(maxScoreMultiplier, scoreMultiplier);
        finalNearPassCount++;
    }

    /// <summary>
    /// Scores the same way as the lane-index version; only the animation is placed by direction.
    /// </summary>
    public static void playerMadeNearPass(float direction)
    {
        lastNearPassTime = Time.time;
        InGameController.instance.playNearMissAnimation(direction, (int)(nearPassScore * scoreMultiplier));
        score += nearPassScore * scoreMultiplier;
        scoreMultiplier++;
        maxScoreMultiplier = Mathf.Max(maxScoreMultiplier, scoreMultiplier);
        finalNearPassCount++;
    }

    void prepareFinalValues()
    {
        // Distance is car z divided by 3600 and then by speedFactor: z 36000 with speedFactor 10
        // gives 1.0.
        finalDistance = (carController.transform.position.z / 3600) / carController.speedFactor;
        finalScore = score;
    }

    /// <summary>
    /// Statics outlive restarts and scene loads, so run-level counters are cleared here before each
    /// new run.
    /// </summary>
    public static void resetProperties()
    {
        gameStatus = GameStatus.STARTING;

        InputController.isGasPressed = false;
        InputController.isBrakePressed = false;

        carStatus = CarStatus.NORMAL;
        score = 0;
        finalNearPassCount = 0;
        finalHighspeedDuration = 0;
        currentOppositeLaneDuration = 0;
        finalWrongLaneDuration = 0;

        slowmotionTimeLeft = 1.5f;
        slowmotionTotalTime = 1.5f;
        isSlowMotionActive = false;

        scoreMultiplier = 1;
        maxScoreMultiplier = 1;
        lastNearPassTime = 0;

        InGameController.stopTimeAttackTimerAnimation();
    }

    void restartButtonClicked()
    {
        // PAUSED means the press came from the pause screen; otherwise it came from the game-over
        // screen.
        if (gameStatus == GameStatus.PAUSED)
        {
            if (ApplicationController.gameType == GameType.FREE_RIDE)
            {
                PauseController.instance.hide();
                // Free ride returns through the settings panel, and freeModeSettingsCompleted
                // restarts the run because status is still PAUSED.
                FreeModeSettingsController.display();
            }
            else
            {
                PopupController.display(ScriptLocalization.pleaseconfirm, ScriptLocalization.areyousuretorestart);
                PopupController.addButton(ScriptLocalization.cancel, null, PopupButtonColor.GRAY);
                // The restart happens only if the player confirms; cancel leaves the game paused.
                PopupController.addButton(ScriptLocalization.yes, delegate ()
                {
                    PauseController.instance.hide();
                    gameStatus = GameStatus.STARTING;
                    playAgain();
                }, PopupButtonColor.YELLOW);
            }
        }
        else
        {
            gameOverController.hideGameOverScreen();
            gameStatus = GameStatus.STARTING;
            playAgain();
        }


    }

    public void resumeButtonClicked()
    {
        // Does not restore time scale itself: screenTimerEnded, raised by InGameController, sets
        // it to 1 and raises gameResumed while status is still PAUSED.
        InGameController.instance.startTimer();
        PauseController.instance.hide();
    }

    public void screenTimerEnded()
    {
        Time.timeScale = 1.0f;
        // Status tells a resume from a fresh start. After a pause, listeners get gameResumed. When
        // status is STARTING, time attack resets its clock here and raises gameStarted.
        if (gameStatus == GameStatus.PAUSED)
        {
            if (gameResumed != null) gameResumed();
        }
        else
        {
            if (ApplicationController.gameType == GameType.TIME_ATTACK)
            {
                timeAttackStartTime = Time.time;
                timeAttackLeftTime = timeAttackDuration;
                if (gameStarted != null) gameStarted();
            }
        }
        gameStatus = GameStatus.INGAME;
    }

    void settingsButtonClicked()
    {
        SettingsController.display();
    }

    void slowmotionPressed()
    {


        // A toggle, also called to end slow motion when the budget runs out and when the car
        // crashes.
        isSlowMotionActive = !isSlowMotionActive;
        if (isSlowMotionActive)
        {
            // The budget is drained by scaled deltaTime, so at 0.25 time scale 1.5 s of budget
            // lasts 6 real seconds.
            Time.timeScale = 0.25f;
            carController.currentStrafeSpeed = carController.cachedCarData.upgradedHandling *5;
            soundController.slowDownAudio();
        }
        else
        {
            Time.timeScale = 1.0f;
            carController.currentStrafeSpeed = carController.cachedCarData.upgradedHandling;
            soundController.endSlowDownAudio();
        }
       
    }

    public void slowMotionTutorialEnded()
    {
        InGameController.instance.startTimer();
    }

    void Start()
    {
        // One crash effect is created per session and reused by playCrashParticleAtPos.
        crashParticleGO = Instantiate(Resources.Load("Particles/crashParticle") as GameObject);
        crashParticle = crashParticleGO.GetComponent<ParticleSystem>();
      
        gameStatus = GameStatus.STARTING;
        string levelRcpath;
        if (DataController.instance.qualityLevel > 0)
        {
            levelRcpath = "Theme/" + ApplicationController.selectedLevel;
        }
        else
        {
            levelRcpath = "Theme/" + ApplicationController.selectedLevel;
        }

        // Asset-bundle levels come from the bundle held by ApplicationController; the others load
        // from Resources under Theme/.
        if (ApplicationController.IsABLevel)
        {
            loadGetNew(ApplicationController.selectedLevel);
        }
        else
        {
            levelController = Instantiate(Resources.Load(levelRcpath) as GameObject).GetComponent<LevelController>();
        }
        

        string trafficControllerPath;
        if (DataController.instance.qualityLevel > 0)
        {
            trafficControllerPath = "General/TrafficControllerLow";
        }
        else
        {
            trafficControllerPath = "General/TrafficControllerLow";
        }
        trafficController = Instantiate(Resources.Load(trafficControllerPath) as GameObject).GetComponent<TrafficController>();
        string carPath;
        if (DataController.instance.qualityLevel > 0)
        {
            carPath = "Cars/" + ApplicationController.selectedCar;
        }
        else
        {
            carPath = "Cars/" +ApplicationController.selectedCar;          
        }

        // The car is instantiated from CarSelect's prefab list at curentcarindex.
        GameObject car = Instantiate(CarSelect.Instance.CarPrefab[ApplicationController.curentcarindex]);
        carController = car.GetComponent<CarController>();


        car.transform.position = Vector3.zero;
        // At the lowest quality level, the plate renderer object is destroyed.
        if (DataController.instance.qualityLevel == 0)  Destroy(PlateRenderer.instance.gameObject);

        // Colour, decal, tires and plate are applied only to cars not flagged as a whole model.
        if (!carController.carData.iswholemodel)
        {
            carController.setColor(carController.carData.lastSelectedColor);
            carController.setDecal(carController.carData.lastSelectedDecal);
            carController.setTires(carController.carData.lowPolyTires);
            carController.setPlate(carController.plate);
        }

        // Extra-time strips exist only in time attack, so in other modes the controller's object
        // is deactivated.
        if (ApplicationController.gameType != GameType.TIME_ATTACK) ExtraTimeController.instance.gameObject.SetActive(false);
        Shader.WarmupAllShaders();
            RiseSdk.Instance.ShowBanner(RiseBannerPosition.Banner_MidBottom);
    }

    public void tutorialEnded()
    {
        Time.timeScale = 1;
        trafficController.enabled = true;
        InGameController.instance.startTimer();
    }

    void Update()
    {
        // The countdown runs only in time attack while playing or paused; while paused, timeScale
        // is 0, deltaTime is 0 and the clock does not move.
        if (ApplicationController.gameType == GameType.TIME_ATTACK && gameStatus != GameStatus.GAMEOVER && gameStatus != GameStatus.STARTING)
        {
            // Running out of time ends the run like a crash and records how long it lasted.
            if (timeAttackLeftTime <= 0)
			{
                soundController.fadeOutCarEngineVolume();
                timeAttackTotalDuration = Time.time -timeAttackStartTime;
                prepareFinalValues();
                carStatus = CarStatus.CRASHED;
                displayGameOver();
            }
            else
            {
                // On an extra-time strip the clock rises with speed: at speed 100 it gains 4 s per
                // second.
                if (isInExtraTime) timeAttackLeftTime += Time.deltaTime * CarController.instance.currentSpeed / 25 ;
                else timeAttackLeftTime -= Time.deltaTime;

                // Below 11 s the warning animation starts and above 11 s it stops; the enumerator
                // check keeps either call from repeating every frame.
                if (timeAttackLeftTime < 11 && InGameController.timeAttackTimerAnimationEnumerator == null)
                {
                    InGameController.startTimeAttackTimerAnimation();
                }
                else if( timeAttackLeftTime > 11 && InGameController.timeAttackTimerAnimationEnumerator != null)
                {
                    InGameController.stopTimeAttackTimerAnimation();
                }
            }
        }

        if (scoreMultiplier > 1)
        {
            if (nearPassMaximumDuration + lastNearPassTime < Time.time) scoreMultiplier = 1;
        }

        
        if (isSlowMotionActive)
        {
            slowmotionTimeLeft -= Time.deltaTime;

            if (slowmotionTimeLeft <= 0)
            {
                slowmotionPressed();
            }
        }
        else
        {
            // The refill adds 5% of deltaTime, so refilling the 1.5 s budget from empty takes 30 s
            // at normal speed.
            if (slowmotionTimeLeft < slowmotionTotalTime)  slowmotionTimeLeft +=Mathf.Min(slowmotionTotalTime, Time.deltaTime * 0.05f);
        }
        
      
        // Each tutorial fires once, when speed first passes its threshold, and freezes time until
        // TutorialController reports it ended.
        if (willDisplayTutorialForHighSpeed && CarController.instance.currentSpeed > 100)
        {
           willDisplayTutorialForHighSpeed = false;
            Time.timeScale = 0;
            TutorialController.displayHighSpeed();
        }

        if (willDisplayTutorialForSlowMotion && CarController.instance.currentSpeed > 120)
        {
            willDisplayTutorialForSlowMotion = false;
            Time.timeScale = 0;
            TutorialController.displaySlowMotion();
        }
        
        if (ApplicationController.gameType != GameType.FREE_RIDE && gameStatus == GameStatus.INGAME)
        {
            // Counts the current unbroken stretch at speed 100 or more and resets to 0 as soon as
            // speed drops below that.
            if(carController.currentSpeed >= 100)
            {
                currentHighSpeedDuration += Time.deltaTime;
            }
            else currentHighSpeedDuration = 0;
        }

    }

    public static GameStatus gameStatus
    {
        get
        {
            return _gameStatus;
        }
        set
        {
            _gameStatus = value;
        }
    }

    public static GameController instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<GameController>(); ;
            return _instance;
        }
    }

    // load AssetBundle and call the object
    void loadGetNew(string sceneName)
    {


        // Unload(false) frees the bundle but leaves the loaded prefab and its new instance in
        // place.
        levelController = Instantiate(ApplicationController.instance.Sceneab.LoadAsset(ApplicationController.selectedLevelName) as GameObject).GetComponent<LevelController>();
        ApplicationController.instance.Sceneab.Unload(false);

    }
}
