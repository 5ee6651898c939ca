/*
 * Turns player input into shared static driving state (a steering angle from -1 to 1, plus gas and
 * brake flags) and turns UI button presses into static events that other code subscribes to. Start
 * and the DataController change events pick the ControlModeMapping that matches the chosen control
 * and acceleration modes, and show only its UI. Each frame, Update reads the keyboard, axes, tilt
 * or on-screen buttons according to controlMode. The pause, tutorial and screen-timer handlers
 * toggle the current mapping's pause button and slow-motion widgets, so currentMapping must be set
 * before they run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputController : MonoBehaviour {

	public delegate void highScoresPressedHandler();
	public delegate void homePressedHandler();
	public delegate void pausePressedHandler();
	public delegate void restartPressedHandler();
	public delegate void resumePressedHandler();
	public delegate void settingsPressedHandler();
	public delegate void slowmotionPressedHandler();

	public Transform carContainerTransform;
	public Transform carBodyTransform;

	/// <summary>
	/// Both modes are overwritten from DataController in Start and on every control or acceleration
	/// change, so Inspector values only matter before Start.
	/// </summary>
	public ControlMode controlMode;
	public AccelerationMode accelerationMode;
	/// <summary>
	/// Each mapping pairs one control mode and one acceleration mode with its own UI root, and only
	/// matching entries are shown. If several entries match, the last one in the array becomes
	/// currentMapping.
	/// </summary>
	public ControlModeMapping[] controlModeMappings;
	public ControlModeMapping currentMapping;

	/// <summary>
	/// These are static, so every instance shares them and other classes can read them without a
	/// reference; they are set by the UI callbacks or recomputed in Update.
	/// </summary>
	public static bool isBrakePressed;
	public static bool isGasPressed;
	public static bool isSlowMotionActive;

	public GameObject steeringWheelCameraGO;
	public Transform steeringWheelTransform;

	public GameObject pauseButtonGO;

	/// <summary>
	/// Set by on-screen button callbacks and read in Update: the left and right flags drive BUTTONS
	/// mode, and isSteerPressed keeps the wheel from recentring while it is held.
	/// </summary>
	private static bool isSteerLeftPressed;
	private static bool isSteerPressed;
	private static bool isSteerRightPressed;
	/// <summary>
	/// Every writer in this class keeps the angle within -1 to 1; negative values come from the
	/// left controls.
	/// </summary>
	public static float steeringAngle;
	private static float steeringStartPositionX;

	/// <summary>
	/// All three gauge colours share one default, so the gauge only changes hue if they are set
	/// differently in the Inspector.
	/// </summary>
	public Color slowMotionFullColor = new Color32(72, 157, 36, 255);
	public Color slowMotionHalfColor = new Color32(72, 157, 36, 255);
	public Color slowMotionEmptyColor = new Color32(72, 157, 36, 255);

    /// <summary>
    /// Scales tilt steering and the button steering rate; it is replaced from DataController in
    /// Start and whenever sensitivityChanged fires.
    /// </summary>
    private float sensitivity = 0.5f;

	private static InputController _instance;

	/// <summary>
	/// Subscribers to these static events hear presses from any instance; each raiser checks for
	/// null because an event with no subscribers is null.
	/// </summary>
	public static event slowmotionPressedHandler slowmotionPressed;
	public static event pausePressedHandler pausePressed;
	public static event highScoresPressedHandler highScoresPressed;
	public static event settingsPressedHandler settingsPressed;
	public static event resumePressedHandler resumePressed;
	public static event homePressedHandler homePressed;
	public static event restartPressedHandler restartPressed;

	/// <summary>
	/// Dims the brake sprite to 40% alpha as pressed feedback; a mapping without a brake sprite
	/// still sets the flag.
	/// </summary>
	public void brakePressed() {
		isBrakePressed = true;
		if (this.currentMapping.brakeSprite != null) {
			this.currentMapping.brakeSprite.color = new Color(1f, 1f, 1f, 0.4f);
		}
	}

	public void brakeReleased() {
		isBrakePressed = false;
		if (this.currentMapping.brakeSprite != null) {
			this.currentMapping.brakeSprite.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	private void controlOrAccelerationChanged() {
		this.controlMode = DataController.instance.controlMode;
		this.accelerationMode = DataController.instance.accelerationMode;
		this.enableSelectedControlGameObject();
	}

	/// <summary>
	/// Both pedal flags are cleared first so that a pedal held in the old layout does not stay
	/// pressed after the switch. The Image of every mapping's slow-motion foreground is cached
	/// here, and Update relies on it for the gauge.
	/// </summary>
	private void enableSelectedControlGameObject() {
		isGasPressed = false;
		isBrakePressed = false;
		foreach (ControlModeMapping mapping in this.controlModeMappings) {
			mapping.slowMotionFGImage = mapping.slowMotionFGGO.GetComponent<Image>();
			if ((this.controlMode == mapping.controlMode) && (this.accelerationMode == mapping.accelerationMode)) {
				this.currentMapping = mapping;
				mapping.rootGO.SetActive(true);
			} else {
				mapping.rootGO.SetActive(false);
			}
		}
		if (this.controlMode == ControlMode.STEERING_WHEEL) {
			this.steeringWheelCameraGO.SetActive(true);
		} else {
			this.steeringWheelCameraGO.SetActive(false);
		}
	}

	/// <summary>
	/// In AUTO acceleration, Update sets the flag back to true every frame, so a release only has
	/// an effect in manual mode.
	/// </summary>
	public void gasPressed() {
		isGasPressed = true;
		this.currentMapping.gasSprite.color = new Color(1f, 1f, 1f, 0.4f);
	}

	public void gasReleased() {
		isGasPressed = false;
		this.currentMapping.gasSprite.color = new Color(1f, 1f, 1f, 1f);
	}

	public void highScoresClicked() {
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		if (highScoresPressed != null) {
			highScoresPressed();
		}
	}

	public void homeClicked() {
	
        AsyncImageDownload.Instance.DelayShowAD();
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		if (homePressed != null) {
			homePressed();
		}
	}

	/// <summary>
	/// Must mirror OnEnable so that a disabled controller receives none of these static events.
	/// </summary>
	private void OnDisable() {
		DataController.controlChanged -= controlOrAccelerationChanged;
		DataController.accelerationChanged -= controlOrAccelerationChanged;
		DataController.sensitivityChanged -= sensitivityChanged;
		TutorialController.tutorialVisibilityChanged -= tutorialVisibilityChanged;
		InGameController.screenTimerBegan -= screenTimerBegan;
		InGameController.screenTimerEnded -= screenTimerEnded;
	}

	private void OnEnable() {
		DataController.controlChanged += controlOrAccelerationChanged;
		DataController.accelerationChanged += controlOrAccelerationChanged;
		DataController.sensitivityChanged += sensitivityChanged;
		TutorialController.tutorialVisibilityChanged += tutorialVisibilityChanged;
		InGameController.screenTimerBegan += screenTimerBegan;
		InGameController.screenTimerEnded += screenTimerEnded;
	}

	/// <summary>
	/// Acts only while the pause button is visible, so clicks and Escape do nothing during a screen
	/// timer or a tutorial step that hides it. Hiding the button here also turns repeat presses
	/// into no-ops.
	/// </summary>
	public void pauseClicked() {

        if (this.pauseButtonGO.activeSelf) {
			RiseSdk.Instance.CloseBanner();

			RiseSdk.Instance.ShowAd("pause");

			MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
			this.pauseButtonGO.SetActive(false);
			this.currentMapping.slowMotionBGGO.SetActive(false);
			this.currentMapping.slowMotionFGGO.SetActive(false);
			this.currentMapping.slowMotionClickArea.SetActive(false);			
			if (pausePressed != null) {
				pausePressed();
			}
		}
	}

	public void restartClicked() {
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		if (restartPressed != null) {
			restartPressed();
		}
	}

	/// <summary>
	/// Reached from the button or from Escape while the pause menu is open; it does not restore the
	/// pause button or the slow-motion widgets itself.
	/// </summary>
	public void resumeClicked() {
		
		RiseSdk.Instance.ShowBanner(4);
		
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		if (resumePressed != null) {
			resumePressed();
		}
	}

	private void screenTimerBegan() {
		this.pauseButtonGO.SetActive(false);
		this.currentMapping.slowMotionBGGO.SetActive(false);
		this.currentMapping.slowMotionFGGO.SetActive(false);
		this.currentMapping.slowMotionClickArea.SetActive(false);		
	}

	private void screenTimerEnded() {
		this.pauseButtonGO.SetActive(true);
		this.currentMapping.slowMotionBGGO.SetActive(true);
		this.currentMapping.slowMotionFGGO.SetActive(true);
		this.currentMapping.slowMotionClickArea.SetActive(true);		
	}

	private void sensitivityChanged(float newSensitivity) {
		this.sensitivity = newSensitivity;
	}

	public void settingsClicked() {
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		if (settingsPressed != null) {
			settingsPressed();
		}
	}

	public void slowmotionClicked() {
		if (slowmotionPressed != null) {
			slowmotionPressed();
		}
	}

	/// <summary>
	/// Runs after OnEnable has subscribed the change handlers, and also loads the stored
	/// sensitivity.
	/// </summary>
	private void Start() {
		this.controlMode = DataController.instance.controlMode;
		this.accelerationMode = DataController.instance.accelerationMode;
        this.enableSelectedControlGameObject();
        this.sensitivity = DataController.instance.sensitivity;
	}

	/// <summary>
	/// Adds the horizontal drag as a fraction of screen width times 20, then clamps. For example,
	/// on a 1000-pixel screen a 25-pixel drag adds 0.025 × 20 = 0.5.
	/// </summary>
	public void steerDragged(BaseEventData pData) {
		steeringAngle = Mathf.Clamp(steeringAngle + (((PointerEventData) pData).delta.x / (float) Screen.width) * 20f, -1f, 1f);
	}

	public void steerLeftPressed(bool isPressed) {
		isSteerLeftPressed = isPressed;
	}

	public void steerPressed(bool isPressed) {
		isSteerPressed = isPressed;
	}

	public void steerRightPressed(bool isPressed) {
		isSteerRightPressed = isPressed;
	}

	/// <summary>
	/// Swaps between BACK and HOOD; any other mode becomes TOP.
	/// </summary>
	public void toggleCamera() {
		if (DataController.instance.cameraMode == CameraMode.BACK) {
			DataController.instance.cameraMode = CameraMode.HOOD;
		} else if (DataController.instance.cameraMode == CameraMode.HOOD) {
			DataController.instance.cameraMode = CameraMode.BACK;
		} else {
			DataController.instance.cameraMode = CameraMode.TOP;
		}
	}

	/// <summary>
	/// CLOSED shows everything again; SLOWMOTION hides only the pause button and leaves the widgets
	/// as they were; every other step hides the pause button but shows the slow-motion widgets.
	/// </summary>
	private void tutorialVisibilityChanged(TutorialStep step) {
		if (step == TutorialStep.CLOSED) {
			this.pauseButtonGO.SetActive(true);
			this.currentMapping.slowMotionBGGO.SetActive(true);
            this.currentMapping.slowMotionFGGO.SetActive(true);
            this.currentMapping.slowMotionClickArea.SetActive(true);
		} else if (step == TutorialStep.SLOWMOTION) {
			this.pauseButtonGO.SetActive(false);
		} else {
			this.pauseButtonGO.SetActive(false);
			this.currentMapping.slowMotionBGGO.SetActive(true);
            this.currentMapping.slowMotionFGGO.SetActive(true);
            this.currentMapping.slowMotionClickArea.SetActive(true);
		}
	}

	private void Update() {
		if (Input.GetKeyDown(KeyCode.C)) {
			this.toggleCamera();
		}
		// Escape handles the topmost overlay in this order: tutorial, game over (go home), pause
		// menu (resume); otherwise it tries to pause.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (TutorialController.isOpen) {
				TutorialController.closeActiveTutorial();
			} else if (GameOverController.isOpen) {
				this.homeClicked();
			} else if (PauseController.isOpen) {
				this.resumeClicked();
			} else {
				this.pauseClicked();
			}
		}
		// Joystick mode overwrites both pedal flags from the Vertical axis every frame, so
		// on-screen pedal presses do not persist in this mode.
		if (this.controlMode == ControlMode.JOYSTICK) {
			steeringAngle = Input.GetAxis("Horizontal");
			if (Input.GetKeyDown(KeyCode.Space) && slowmotionPressed != null) {
				slowmotionPressed();
			}
			if (this.accelerationMode == AccelerationMode.AUTO || Input.GetAxis("Vertical") > 0f) {
				isGasPressed = true;
			} else {
				isGasPressed = false;
			}
			if (Input.GetAxis("Vertical") < 0f) {
				isBrakePressed = true;
			} else {
				isBrakePressed = false;
			}
		} else if (this.controlMode == ControlMode.GYRO) {
			// With sensitivity 0.5, a sideways acceleration of 1.4 gives 0.7, and anything beyond
			// ±2 clamps to full lock. In manual acceleration the gas flag is left to the on-screen
			// pedal.
			steeringAngle = Mathf.Clamp(Input.acceleration.x * this.sensitivity, -1f, 1f);
			if (this.accelerationMode == AccelerationMode.AUTO) {
				isGasPressed = true;
			}
		} else if (this.controlMode == ControlMode.BUTTONS) {
			if (isSteerLeftPressed) {
				// A held button moves toward full lock at 2 × sensitivity per second (1 per second
				// at 0.5). With no button held, the angle returns to centre at 20 per second,
				// about 3 frames from full lock at 60 fps.
				steeringAngle = Mathf.MoveTowards(steeringAngle, -1f, 2f * this.sensitivity * Time.deltaTime);
			} else if (isSteerRightPressed) {
				steeringAngle = Mathf.MoveTowards(steeringAngle, 1f, 2f * this.sensitivity * Time.deltaTime);
			} else {
				steeringAngle = Mathf.MoveTowards(steeringAngle, 0f, 20f * Time.deltaTime);
			}
			if (this.accelerationMode == AccelerationMode.AUTO) {
				isGasPressed = true;
			}
		} else if (this.controlMode == ControlMode.STEERING_WHEEL) {
			if (!isSteerPressed) {
				// The angle itself comes from steerDragged; once released, the wheel recentres at
				// 5 per second, which takes 0.2 s from full lock.
				steeringAngle = Mathf.MoveTowards(steeringAngle, 0f, 5f * Time.deltaTime);
			}
			// Rotates the wheel up to 60 degrees each way; for example, an angle of 0.5 gives -30
			// degrees on Z.
			this.steeringWheelTransform.localEulerAngles = new Vector3(0f, 0f, -60f * steeringAngle);
			if (this.accelerationMode == AccelerationMode.AUTO) {
				isGasPressed = true;
			}
		}
		if (this.currentMapping.slowMotionFGImage == null) {
			return;
		}
		// The fill is proportional to the remaining slow-motion ratio and peaks at 0.734. The
		// colour blends from empty to half over the lower half of the ratio and from half to full
		// over the upper half. For example, a ratio of 0.25 gives a fill of 0.1835 and the
		// midpoint between empty and half.
		this.currentMapping.slowMotionFGImage.fillAmount = 0.734f * (GameController.slowmotionTimeLeft / GameController.slowmotionTotalTime);
        if (GameController.slowmotionTimeLeft / GameController.slowmotionTotalTime < 0.5f)
        {
            this.currentMapping.slowMotionFGImage.color = Color.Lerp(this.slowMotionEmptyColor, this.slowMotionHalfColor, (GameController.slowmotionTimeLeft / GameController.slowmotionTotalTime) * 2f );
        }
        else
        {
            this.currentMapping.slowMotionFGImage.color = Color.Lerp( this.slowMotionHalfColor, this.slowMotionFullColor, (GameController.slowmotionTimeLeft * 2f / GameController.slowmotionTotalTime) - 1f );
        }
		
	}

	/// <summary>
	/// Looks up the first InputController in the scene on first use and caches it; returns null if
	/// there is none.
	/// </summary>
	public static InputController instance {
        get {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InputController>();
            }
            return _instance;
        }
    }

	
}
