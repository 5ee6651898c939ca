/*
 * Drives the in-game HUD. Start chooses which panels show for the game type, and Update refreshes
 * speed, time or distance, score, the timed warnings and the multiplier badge, at most every 0.2 s
 * on low quality. Other code calls in for one-off effects: near-pass score popups, broken glass,
 * the 3-2-1-GO countdown and the pulsing time-attack clock. The static events let listeners react
 * to the countdown starting and reaching GO. GameController's extra-time events switch the
 * scrolling extra-time sprite on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InGameController : MonoBehaviour
{

	public delegate void screenTimerBeganHandler();
	/// <summary>
	/// Raised when the countdown coroutine starts, before "3" is shown. The null check in
	/// startScreenTimer skips it when nothing is subscribed.
	/// </summary>
	public static event screenTimerBeganHandler screenTimerBegan;

	public delegate void screenTimerEndedHandler();
	/// <summary>
	/// Raised the moment "GO" appears, about 1.5 s of real time after the countdown begins and
	/// before GO fades out.
	/// </summary>
	public static event screenTimerEndedHandler screenTimerEnded;

	public RectTransform ControlGO;

	public GameObject container;

	public GameObject brokenGlassLeftGO;
	public GameObject brokenGlassRightGO;

	public Image distanceBGSprite;
	public GameObject distanceContainer;
	public Text distanceAmountLabel;
	public Text distanceUnitLabel;

	public Text timeLeftAmountLabel;
	public Image timeLeftBGSprite;
	public Mask timeLeftBGMask;
	public GameObject timeLeftContainer;
	public Image extraTimeAnimationSprite;

	public GameObject scoreContainer;
	public Text scoreLabel;
	public Text scoreMultiplierLabel;
	public Image scoreBG;
	public Image scoreMultiplierBG;

	public Text speedAmountLabel;
	public Text timerLabel;

	public Image scoreMultiplierPercent;

	public Image gasPedalSprite;
	public Image brakePedalSprite;


	public GameObject notificationForHighSpeedGO;
	public Text notificationForHighSpeedText;
	public GameObject notificationForWrongLaneGO;
	public Text notificationForWrongLaneText;

	public RectTransform nearPassContainer;
	/// <summary>
	/// Pool of popup labels reused round-robin through currentNearPassIndex. With N texts, the
	/// (N+1)th popup in a row reuses the first one.
	/// </summary>
	public Text[] nearPassTexts;
	/// <summary>
	/// Start positions for lane-based popups, indexed directly by the lane index passed to
	/// playNearMissAnimation.
	/// </summary>
	public Vector2[] nearPassPositions;

	private string[] speedTextCaches = new string[300];
	public Color nearPassColor = new Color32(117, 206, 130, 255);

	private CarController carController;

	/// <summary>
	/// Static, so the round-robin position is shared by all instances and kept across scene
	/// reloads.
	/// </summary>
	private static int currentNearPassIndex;

	private bool isTimeIncreasing;

	private bool scoreMultiplierIsActive;

	private bool isUIUpdatesLimited;
	/// <summary>
	/// Static time before which a throttled Update skips its refresh. It is set 0.2 s ahead after
	/// each refresh.
	/// </summary>
	private static float nextUIUpdate;


	/// <summary>
	/// Holds the running clock-pulse coroutine. A non-null value means one is already running,
	/// which keeps the start method from launching a second.
	/// </summary>
	public static IEnumerator timeAttackTimerAnimationEnumerator;

	private static InGameController _instance;

	/// <summary>
	/// Lazily finds and caches the scene's controller. Returns null when no InGameController
	/// exists.
	/// </summary>
	public static InGameController instance {
		get {
			
			if (_instance == null) {
				
				_instance = FindObjectOfType<InGameController> ();
				
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Returns the popup's anchored position inside nearPassContainer. Slow motion is checked first
	/// and wins over any camera mode. In slow motion and chase mode, x follows the car's viewport x
	/// (0 to 1) offset by direction. In hood and back modes, x is offset from the screen centre.
	/// Example: hood, direction 1, container width 1000 gives (0.5 + 0.3) * 1000 = 800, y 220. Any
	/// other mode yields (0, 0).
	/// </summary>
	private Vector2 calculateNearPassPosition (float direction)
	{
		if (GameController.isSlowMotionActive) {
			return new Vector2((Camera.main.WorldToViewportPoint (carController.transform.position).x + 0.05f * direction) * nearPassContainer.rect.width, 120f);

		}

		else if (CameraController.instance.currentCameraSettings.mode == CameraMode.CHASE) {
			return new Vector2((Camera.main.WorldToViewportPoint (carController.transform.position).x + 0.1f * direction) * nearPassContainer.rect.width, 220f);
		} 
		
		else if (CameraController.instance.currentCameraSettings.mode == CameraMode.HOOD) {
			return new Vector2((0.5f + 0.3f * direction) * nearPassContainer.rect.width, 220f);
		} 
		
		else if (CameraController.instance.currentCameraSettings.mode == CameraMode.BACK) {
			return new Vector2((0.5f + 0.1f * direction) * nearPassContainer.rect.width, 220f);
		}

		return Vector2.zero;
	}

	void Start ()
	{
		// Quality levels 0 and 1 switch on the 0.2 s refresh throttle in Update.
		isUIUpdatesLimited = (DataController.instance.qualityLevel < 2) ? true : false;

		// Fills the cache with the strings "0" through "299", one per index.
		for (int i = 0; i < 300; i++) {
			speedTextCaches [i] = i.ToString ();
		}

		carController = CarController.instance;


		// Time attack shows score and time left. Free ride shows only distance. Every other game
		// type shows distance and score.
		if (ApplicationController.gameType == GameType.TIME_ATTACK) {

			scoreContainer.SetActive (true);
			distanceContainer.SetActive (false);
			timeLeftContainer.SetActive (true);
		
		} else if (ApplicationController.gameType == GameType.FREE_RIDE) {

			scoreContainer.SetActive (false);
			timeLeftContainer.SetActive (false);
			distanceContainer.SetActive (true);

		} else {

			distanceContainer.SetActive (true);
			timeLeftContainer.SetActive (false);
			scoreContainer.SetActive (true);
			
		}
		
		
	}

	void OnEnable ()
	{
		ControlGO.anchorMin = new Vector2 (0f, 0.05f);

		// Subscribed here and removed in OnDisable, so a disabled HUD no longer receives
		// GameController's static extra-time events.
		GameController.extraTimeStarted += extraTimeStarted;
		GameController.extraTimeEnded += extraTimeEnded;
		
	}

	void OnDisable ()
	{
		GameController.extraTimeStarted -= extraTimeStarted;
		GameController.extraTimeEnded -= extraTimeEnded;
	}

	/// <summary>
	/// The flag lets Update toggle the badge only when the multiplier crosses its thresholds, not
	/// on every refresh.
	/// </summary>
	public void showMultiplier ()
	{
		scoreMultiplierIsActive = true;

		scoreMultiplierBG.enabled = true;
		scoreMultiplierPercent.enabled = true;
		scoreMultiplierLabel.enabled = true;

	}

	public void hideMultiplier ()
	{
		scoreMultiplierIsActive = false;

		scoreMultiplierBG.enabled = false;
		scoreMultiplierPercent.enabled = false;
		scoreMultiplierLabel.enabled = false;
		
	}
	
	public void displayUI ()
	{
		container.SetActive (true);
		
	}
	
	public void hideUI ()
	{
		container.SetActive (false);
		
	}

	public void displayBrokenGlass (bool isLeft)
	{
		GameObject glassGO;

		if (isLeft) {
			glassGO = brokenGlassLeftGO;
		} else {
			glassGO = brokenGlassRightGO;
		}

		// The glass shows only with the hood camera and quality above 0. Otherwise the call does
		// nothing.
		if (CameraController.instance.currentCameraSettings.mode == CameraMode.HOOD && DataController.instance.qualityLevel > 0) {
			StartCoroutine (displayBrokenGlassCoroutine (glassGO));
		}

	}

	/// <summary>
	/// Holds the glass fully opaque for 1 s, then fades the material's _Alpha linearly to 0 over 2
	/// s and hides the object. Example: 1 s into the fade, alpha is 1 - 1/2 = 0.5.
	/// </summary>
	private IEnumerator displayBrokenGlassCoroutine (GameObject glassGO)
	{
		int alphaID = Shader.PropertyToID ("_Alpha");

		Material brokenGlassMaterial = glassGO.GetComponent<RawImage> ().material;

		brokenGlassMaterial.SetFloat (alphaID, 1f);
		glassGO.SetActive (true);

		yield return new WaitForSeconds (1f);

		float start = Time.time;
		float end = start + 2f;

		while (Time.time < end) {

			brokenGlassMaterial.SetFloat (alphaID, 1f - (Time.time - start) / 2f);

			yield return null;

		}

		glassGO.SetActive (false);

	}

	public void playNearMissAnimation (int laneIndex, int score)
	{
		// Takes the next pooled label and advances the index modulo the pool size before filling
		// it in.
		Text nearPassText = nearPassTexts [currentNearPassIndex];
		
		currentNearPassIndex = (currentNearPassIndex + 1) % nearPassTexts.Length;
		
		nearPassText.text = string.Format ("+{0}", score);
		nearPassText.color = nearPassColor;
		nearPassText.enabled = true;
		
		Vector2 startPos = nearPassPositions [laneIndex];
		
		StartCoroutine (playNearMissAnimationEnumerator (nearPassText, startPos));
		
	}

	public void playNearMissAnimation (float direction, int score)
	{
		Text nearPassText = nearPassTexts [currentNearPassIndex];
		
		currentNearPassIndex = (currentNearPassIndex + 1) % nearPassTexts.Length;
		
		nearPassText.text = string.Format ("+{0}", score);
		nearPassText.color = nearPassColor;
		nearPassText.enabled = true;
		
		Vector2 startPos = calculateNearPassPosition (direction);
		
		StartCoroutine (playNearMissAnimationEnumerator (nearPassText, startPos));
		
	}

	/// <summary>
	/// Moves the label 60 units up over 0.6 s. The colour term is negative for the first 0.3 s and
	/// Lerp clamps it to 0, so text and shadow stay opaque, then fade over the last 0.3 s. Example:
	/// at 0.45 s the factor is (0.45 - 0.3) / 0.3 = 0.5, giving half alpha. The label is disabled
	/// at the end so the pool slot is idle again.
	/// </summary>
	public IEnumerator playNearMissAnimationEnumerator (Text nearPassText, Vector2 startPos)
	{
		float startTime = Time.time;
		float duration = 0.6f;

		float endTime = Time.time + duration;
		
		Color startColor = nearPassColor;
		Color shadowStartColor = Color.black;
		
		Color shadowEndColor = Color.black;
		
		Color endColor = nearPassColor;		
		endColor.a = 0f;
		
		shadowEndColor.a = 0f;
		
		Vector2 endPos = startPos + new Vector2 (0f, 60f);
		
		RectTransform rectTransform = nearPassText.rectTransform;
		
		Shadow shadow = nearPassText.GetComponent<Shadow> ();

		while (Time.time < endTime) {

			nearPassText.color = Color32.Lerp(startColor, endColor, (Time.time - startTime - 0.3f) / 0.3f);

			shadow.effectColor = Color32.Lerp(shadowStartColor, shadowEndColor, (Time.time - startTime - 0.3f) / 0.3f);

			rectTransform.anchoredPosition = Vector2.Lerp(startPos, endPos, (Time.time - startTime) / duration);

			yield return new WaitForEndOfFrame ();

		}

		nearPassText.enabled = false;
		
	}

	/// <summary>
	/// Hides only the widget's label and background components. Its GameObject stays active.
	/// </summary>
	public void disableNotification (NotificationWidget widget)
	{
		widget.notificationLabel.enabled = false;
		widget.notificationBG.enabled = false;
	}

	private void extraTimeStarted ()
	{
		isTimeIncreasing = true;
		timeLeftBGMask.enabled = true;
		extraTimeAnimationSprite.enabled = true;
		
	}

	private void extraTimeEnded ()
	{
		isTimeIncreasing = false;
		timeLeftBGMask.enabled = false;
		extraTimeAnimationSprite.enabled = false;

	}
	
	void Update ()
	{
		// Without the throttle this runs every frame. With it, nextUIUpdate limits refreshes to
		// one per 0.2 s.
		if (!isUIUpdatesLimited || nextUIUpdate <= Time.time) {

			nextUIUpdate = Time.time + 0.2f;

			if (GameController.carStatus != CarStatus.CRASHED) {

				speedAmountLabel.text = Mathf.FloorToInt (carController.currentSpeed).ToString ();

			} else {
								
				// A crashed car always shows 0, whatever speed the car controller still reports.
				speedAmountLabel.text = "0";
				
			}				
			
			if (ApplicationController.gameType == GameType.TIME_ATTACK) {

				// The live countdown shows while playing or paused. In any other status the label
				// shows the full duration rounded to whole units.
				if (GameController.gameStatus == GameStatus.INGAME || GameController.gameStatus == GameStatus.PAUSED) {

					timeLeftAmountLabel.text = GameController.getTimeLeft ();

					if (isTimeIncreasing) {

						// Scrolls the extra-time sprite upward and wraps at 128. Example: y = 120
						// and deltaTime 0.1 gives 130 % 128 = 2.
						extraTimeAnimationSprite.rectTransform.anchoredPosition = new Vector2 (0f, (extraTimeAnimationSprite.rectTransform.anchoredPosition.y + Time.deltaTime * 100f) % 128f);

					}

				} else {

					timeLeftAmountLabel.text = Mathf.RoundToInt (GameController.timeAttackDuration).ToString ();

				}

			} else {

				// Distance is the car's z position divided by 3600 and then by speedFactor, shown
				// with one decimal. Example: z = 7200 and speedFactor 1 gives "2.0".
				distanceAmountLabel.text = string.Format ("{0:0.0}", ((carController.transform.position.z / 3600f) / carController.speedFactor));
				
			}
			
			if (ApplicationController.gameType != GameType.FREE_RIDE) {

				scoreLabel.text = Mathf.FloorToInt (GameController.score).ToString ();
				
				// Each warning's GameObject is activated only when its duration becomes positive
				// and deactivated once it returns to zero. activeSelf guards avoid repeated
				// SetActive calls.
				if (GameController.currentHighSpeedDuration > 0f) {

					if (!notificationForHighSpeedGO.activeSelf) {

						notificationForHighSpeedGO.SetActive (true);

					}

					notificationForHighSpeedText.text = ScriptLocalization.highspeed + "  " + GameController.currentHighSpeedDuration.ToString("0.0") + " " + ScriptLocalization.seconds;


				} else if (notificationForHighSpeedGO.activeSelf) {

					notificationForHighSpeedGO.SetActive (false);

				}

				// The wrong-lane warning is handled only on the two-lane layout.
				if (ApplicationController.laneType == LaneType.TWOLANES) {

					if (GameController.currentOppositeLaneDuration > 0f) {

						if (!notificationForWrongLaneGO.activeSelf) {

							notificationForWrongLaneGO.SetActive (true);
							
						}

						notificationForWrongLaneText.text = ScriptLocalization.wronglane + "  " + GameController.currentOppositeLaneDuration.ToString("0.0") + " " + ScriptLocalization.seconds; 

					} else if (notificationForWrongLaneGO.activeSelf) {

						notificationForWrongLaneGO.SetActive (false);

					}

				}
				
			}
			
			scoreMultiplierLabel.text = "x" + GameController.scoreMultiplier.ToString ();
			
			// The badge appears once the multiplier exceeds 1 and hides once it drops below 2.
			if (!scoreMultiplierIsActive && GameController.scoreMultiplier > 1) {
				
				showMultiplier ();
				
			} else if (scoreMultiplierIsActive && GameController.scoreMultiplier < 2) {
				
				hideMultiplier ();
				
			} 
			
			scoreMultiplierPercent.fillAmount = GameController.getScoreMultiplierTimeLeftPercent ();

		}
		
	}

	/// <summary>
	/// Reads the StringBuilder's non-public instance field named _str through reflection and casts
	/// it to string, rather than calling ToString.
	/// </summary>
	public static string GarbageFreeString (System.Text.StringBuilder sb)
	{
		return (string)sb.GetType ().GetField ("_str", 
		                                       System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue (sb);
	}

	
	/// <summary>
	/// Counts 3, 2, 1, GO. Each step holds 0.2 s, fades and shrinks to 0.7 scale over 0.1 s, then
	/// holds 0.2 s, so the whole sequence lasts about 2 s. It runs on realtimeSinceStartup, so it
	/// keeps going while Time.timeScale is 0.
	/// </summary>
	private IEnumerator startScreenTimer ()
	{
		if (screenTimerBegan != null) {
			screenTimerBegan ();
		}

		Color startColor = new Color32 (66, 139, 55, 255);
		Color finalColor = new Color32 (66, 139, 55, 0);
		
		Vector3 startScale = Vector3.one;
		Vector3 finalScale = Vector3.one * 0.7f;

		float duration1 = 0.2f;
		float duration2 = 0.1f;

		float begin;

		timerLabel.enabled = true;

		timerLabel.text = "3";
		timerLabel.color = new Color32 (66, 139, 55, 255);
		timerLabel.rectTransform.localScale = startScale;

		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration1) {
			yield return null;
		}

		begin = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup < begin + duration2) {

			timerLabel.color = Color.Lerp (startColor, finalColor, (Time.realtimeSinceStartup - begin) / duration2);
			timerLabel.rectTransform.localScale = Vector3.Lerp (startScale, finalScale, (Time.realtimeSinceStartup - begin) / duration2);
			yield return null;
			
		}

		begin = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup < begin + duration1) {
			yield return null;
		}

		timerLabel.text = "2";
		timerLabel.color = startColor;
		timerLabel.rectTransform.localScale = startScale;

		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration1) {
			yield return null;
		}
		
		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration2) {
			
			timerLabel.color = Color.Lerp (startColor, finalColor, (Time.realtimeSinceStartup - begin) / duration2);
			timerLabel.rectTransform.localScale = Vector3.Lerp (startScale, finalScale, (Time.realtimeSinceStartup - begin) / duration2);
			yield return null;
			
		}

		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration1) {
			yield return null;
		}
		
		timerLabel.text = "1";
		timerLabel.color = startColor;
		timerLabel.rectTransform.localScale = startScale;

		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration1) {
			yield return null;
		}
		
		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration2) {
			
			timerLabel.color = Color.Lerp (startColor, finalColor, (Time.realtimeSinceStartup - begin) / duration2);
			timerLabel.rectTransform.localScale = Vector3.Lerp (startScale, finalScale, (Time.realtimeSinceStartup - begin) / duration2);
			yield return null;
			
		}

		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration1) {
			yield return null;
		}

		timerLabel.text = "GO";
		timerLabel.color = startColor;
		timerLabel.rectTransform.localScale = startScale;

		if (screenTimerEnded != null) {
			screenTimerEnded ();
		}
		
		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration1) {
			yield return null;
		}

		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration2) {
			
			timerLabel.color = Color.Lerp (startColor, finalColor, (Time.realtimeSinceStartup - begin) / duration2);
			timerLabel.rectTransform.localScale = Vector3.Lerp (startScale, finalScale, (Time.realtimeSinceStartup - begin) / duration2);
			yield return null;
			
		}

		begin = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < begin + duration1) {
			yield return null;
		}

		// The label is switched off only after GO has faded, so it stays hidden until the next
		// countdown.
		timerLabel.enabled = false;

	}
	
	public void startTimer ()
	{
		// Started by name, so it can be stopped by the same string. The banner request is made
		// immediately and does not wait for the countdown.
		StartCoroutine ("startScreenTimer");

		RiseSdk.Instance.ShowBanner (4);
		
	}

	public static void startTimeAttackTimerAnimation ()
	{
		// Ignores the call while a pulse is already running.
		if (timeAttackTimerAnimationEnumerator == null) {
			
			timeAttackTimerAnimationEnumerator = instance.timeAttackTimerAnimation ();
			
			instance.StartCoroutine (timeAttackTimerAnimationEnumerator);
		}
		
	}
	
	public static void stopTimeAttackTimerAnimation ()
	{
		if (timeAttackTimerAnimationEnumerator != null) {
			
			instance.StopCoroutine (timeAttackTimerAnimationEnumerator);
			
			timeAttackTimerAnimationEnumerator = null;
		}

		// Resets the background to white on every call, even if no pulse was running, so a stop
		// never leaves it red.
		instance.timeLeftBGSprite.color = Color.white;
		
	}
	
	/// <summary>
	/// Loops until stopped, one 1 s cycle at a time. It plays a clock tick and fades the background
	/// white to red over 0.5 s, then back to white over 0.5 s. When under 4 s remain, a second tick
	/// plays at the red peak, so the clock ticks twice per second.
	/// </summary>
	public IEnumerator timeAttackTimerAnimation ()
	{
		while (true) {
		
			SoundController.instance.playFromPool (AudioType.UI_CLOCK);

			float startTime = Time.time;
			float duration = 0.5f;
			
			float endTime = startTime + duration;
			
			while (Time.time < endTime) {
			
				timeLeftBGSprite.color = Color.Lerp (Color.white, Color.red, (Time.time - startTime) / duration);
				
				yield return new WaitForEndOfFrame ();
			
			}

			if (GameController.timeAttackLeftTime < 4f) {
				SoundController.instance.playFromPool (AudioType.UI_CLOCK);
			}


			startTime = Time.time;
			duration = 0.5f;
			
			endTime = startTime + duration;

			while (Time.time < endTime) {
				
				timeLeftBGSprite.color = Color.Lerp (Color.red, Color.white, (Time.time - startTime) / duration);

				yield return new WaitForEndOfFrame ();
				
			}

		}
			
	}
}
