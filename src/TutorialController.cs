/*
 * Runs a tutorial overlay that is loaded on demand from a Resources prefab and driven through
 * static entry points. displayControls, displayHighSpeed and displaySlowMotion each call
 * loadIfNeeded, which creates the shared container once and points instance at its controller, and
 * then show one panel. The controls panel moves forward through a step counter: each click raises
 * it, and displayStep starts a looping animation that runs on real time, because Start sets the
 * time scale to zero. Closing the high-speed or slow-motion panel raises its static event, fades
 * the engine back in and clears the matching flag on DataController. isOpen and
 * closeActiveTutorial both work out which panel is active from the activeSelf state of the three
 * panels.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
	public delegate void highSpeedTutorialEndedDelegate();
	public delegate void slowMotionTutorialEndedDelegate();
	public delegate void tutorialEndedDelegate();
	public delegate void tutorialVisibilityChangedDelegate(TutorialStep step);

	public GameObject controlsGO;
	public GameObject highSpeedGO;
	public GameObject slowMotionGO;
	public GameObject bgGO;
	public GameObject gasBGGO;
	public GameObject gasLabelGO;
	public Text gasLabel;
	public GameObject brakeBGGO;
	public GameObject brakeLabelGO;
	public Text brakeLabel;
	public Text descriptionLabel;

	public Transform phoneTransform;
	public GameObject carIconGO;

	public GameObject buttonGO;

	public static event tutorialVisibilityChangedDelegate tutorialVisibilityChanged;

	public static event highSpeedTutorialEndedDelegate highSpeedTutorialEnded;

	public static event slowMotionTutorialEndedDelegate slowMotionTutorialEnded;

	public static event tutorialEndedDelegate tutorialEnded;

	public static TutorialController instance;

	public static GameObject containerGO;

	/// <summary>
	/// Starts at 1 so that Start shows the first animation. Values 1 and 2 pick an animation, 3
	/// closes the controls panel, and any higher value does nothing in displayStep.
	/// </summary>
	private int tutorialStep = 1;

	public void buttonClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		tutorialStep++;
		displayStep();
	}

	public static void closeActiveTutorial()
	{
		if (instance != null)
		{
			// The checks run in this order, so if several panels are active only the controls
			// panel is handled. For that panel one call moves it on by a single step, and it only
			// closes when it is already at step 2.
			if (instance.controlsGO.activeSelf)
			{
				instance.buttonClicked();
			}
			else if (instance.slowMotionGO.activeSelf)
			{
				instance.slowMotionButtonClicked();
			}
			else if (instance.highSpeedGO.activeSelf)
			{
				instance.highSpeedButtonClicked();
			}
		}
	}

	public static void displayControls()
	{
		loadIfNeeded();
		instance.controlsGO.SetActive(true);
	}

	public static void displayHighSpeed()
	{
		loadIfNeeded();
		if (tutorialVisibilityChanged != null)
		{
			TutorialController.tutorialVisibilityChanged(TutorialStep.HIGHSPEED);
		}
		instance.highSpeedGO.SetActive(true);

		// This is paired with fadeInCarEngineVolume in highSpeedButtonClicked, so the engine stays
		// quiet until the panel is clicked away.
		SoundController.instance.fadeOutCarEngineVolume();
	}

	public static void displaySlowMotion()
	{
		loadIfNeeded();
		if (tutorialVisibilityChanged != null)
		{
			TutorialController.tutorialVisibilityChanged(TutorialStep.SLOWMOTION);
		}
		instance.slowMotionGO.SetActive(true);

		SoundController.instance.fadeOutCarEngineVolume();
	}

	void displayStep()
	{
		if (tutorialStep == 1)
		{
			StartCoroutine(displayStep1Animation());
		}
		else if (tutorialStep == 2)
		{
			StartCoroutine(displayStep2Animation());

		}
		else if (tutorialStep == 3)
		{
			controlsGO.SetActive(false);
			bgGO.SetActive(false);

			if (tutorialEnded != null)
			{
				tutorialEnded();
			}
			DataController.instance.shouldDisplayTutorialForControls = false;
		}
	}

	IEnumerator displayStep1Animation()
	{
		descriptionLabel.text = "ScriptLocalization.tutorialcontrols";

		// The loop and both inner checks read tutorialStep again after every wait. A click during
		// a wait therefore stops the blinking without switching the highlight once more. Each pass
		// takes about 3 real seconds: 1.5 with brake highlighted, then 1.5 with gas highlighted.
		while (tutorialStep == 1)
		{
			yield return StartCoroutine(WaitForRealSeconds(1.5f));
			if (tutorialStep == 1)
			{
				gasBGGO.SetActive(false);
				brakeBGGO.SetActive(true);
				// Alpha 128 of 255 draws the label at about half opacity, which dims the side that
				// is not highlighted.
				gasLabel.color = new Color32(255, 255, 255, 128);
				brakeLabel.color = Color.white;
			}

			yield return StartCoroutine(WaitForRealSeconds(1.5f));
			if (tutorialStep == 1)
			{
				gasBGGO.SetActive(true);
				brakeBGGO.SetActive(false);
				gasLabel.color = Color.white;
				brakeLabel.color = new Color32(255, 255, 255, 128);
				buttonGO.SetActive(true);
			}
		}
	}

	IEnumerator displayStep2Animation()
	{
		buttonGO.SetActive(false);

		gasBGGO.SetActive(false);
		brakeBGGO.SetActive(false);
		gasLabelGO.SetActive(false);
		brakeLabelGO.SetActive(false);
		carIconGO.SetActive(true);
		descriptionLabel.text = "ScriptLocalization.steerbyrotation";
		// The three waits add up to 4 real seconds before the button shows again, and the loop
		// ends once a click moves tutorialStep past 2.
		while (tutorialStep == 2)
		{
			yield return StartCoroutine(WaitForRealSeconds(1f));

			yield return StartCoroutine(WaitForRealSeconds(2f));

			yield return StartCoroutine(WaitForRealSeconds(1f));

			if (tutorialStep == 2)
			{
				buttonGO.SetActive(true);
			}
		}
	}

	public void highSpeedButtonClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		highSpeedGO.SetActive(false);

		if (highSpeedTutorialEnded != null)
		{
			highSpeedTutorialEnded();
		}

		SoundController.instance.fadeInCarEngineVolume();

		DataController.instance.shouldDisplayTutorialForHighSpeed = false;
	}

	static void loadIfNeeded()
	{
		if (containerGO == null)
		{
			// Runs only while containerGO compares equal to null. Because of Unity's overloaded
			// equality, that includes a container that has been destroyed, in which case a new one
			// is created.
			containerGO = (GameObject)Instantiate(Resources.Load("UI/Tutorial"));
		}

		// Reassigned on every call, so instance always matches the current container.
		instance = containerGO.GetComponent<TutorialController>();
	}

	void OnDisable()
	{
		// Pairs with the subscription in OnEnable, so a disabled or destroyed tutorial stops
		// receiving the InputController event.
		InputController.slowmotionPressed -= slowmotionPressed;
	}

	void OnEnable()
	{
		InputController.slowmotionPressed += slowmotionPressed;
	}

	public void slowMotionButtonClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		slowMotionGO.SetActive(false);

		if (slowMotionTutorialEnded != null)
		{
			slowMotionTutorialEnded();
		}

		SoundController.instance.fadeInCarEngineVolume();

		DataController.instance.shouldDisplayTutorialForSlowMotion = false;
	}

	void slowmotionPressed()
	{
		// Only hides the panel; unlike slowMotionButtonClicked, it raises no event, does not fade
		// the engine in and leaves the flag unchanged.
		slowMotionGO.SetActive(false);
	}

	public void Start()
	{
		instance = this;
		// With time frozen, waits based on deltaTime would stall, which is why the animations wait
		// with WaitForRealSeconds.
		Time.timeScale = 0;
		displayStep();
	}
	/// <summary>
	/// Polls realtimeSinceStartup once per frame, so it keeps counting while timeScale is 0. A time
	/// of zero or less ends at the first check, without waiting a frame.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float time)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
			yield return null;
	}

	public static bool isOpen
	{
		get
		{
			if (instance == null)
			{
				return false;
			}
			// The tutorial counts as open while any of the three panels is active; bgGO is not
			// checked.
			if (!instance.controlsGO.activeSelf && !instance.highSpeedGO.activeSelf && !instance.slowMotionGO.activeSelf)
			{
				return false;
			}
			return true;
		}
	}
}
