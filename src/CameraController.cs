/*
 * Drives a follow camera on its own transform: each LateUpdate, while the game is starting or
 * running, it places the transform behind the car from the active CameraSettings, adding an intro
 * z offset, a random shake offset and a half-second blend when settings change. Events from the
 * game, data and in-game controllers start the intro, cancel it or switch settings. Start must run
 * first, since it sets the car reference and container transform.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour {
	const float animationDuration = 0.5f;
	public AnimationCurve starterAnimationCurve;
	/// <summary>
	/// Extra z added to the target; the intro coroutine drives it from 10 to 0, and resetCamera
	/// sets it to -5.
	/// </summary>
	private float animationZOffset = -10f;
	public Camera cam;
	[NonSerialized]
	public CameraSettings currentCameraSettings;
	public CameraSettings[] cameraSettings;
	public GameObject skyboxGO;
	public float cameraFarLimit;
	public float cameraNearLimit;
		
	private float animationEnd;
	private float animationStart;
	private bool cameraAnimated;
	private IEnumerator cameraEnumerator;
	private float cameraSpeed;
	private bool wasSlowMotion;
	private Vector3 targetPosition;
	private CarController carController;
	private static CameraController _instance;
	private Vector3 shakePosition;
	private Vector3 targetRotation;
	private Transform containerTransform;
	[NonSerialized]
	public float slowMotionzOffset = -16.2f;
	public float cameraHeight = 9.6f;
	public float slowMotionCameraHeight = 180f;
	public float cameraAngle = 28f;
	public float slowMotionCameraAngle = 72f;

	private Vector3 startingPosition;
	private Vector3 oldCarPosition;
	private Vector3 carPosition;

	/// <summary>
	/// Eases the offset from 10 to 0 over 3 seconds: 1.5 s in, the curve is sampled at 0.5, and a
	/// linear curve would give 5. Clearing cameraEnumerator marks the routine finished for
	/// gameRestarted.
	/// </summary>
	private IEnumerator animateCarZ () {
		float zOffsetBegin = animationZOffset;
		float begin = Time.time;

		while ( Time.time < begin + 3 ) {
			float zOffsetEaser = starterAnimationCurve.Evaluate(( Time.time - begin ) / 3);
			animationZOffset = Mathf.Lerp(10, 0, zOffsetEaser);
			yield return null;
		}
		animationZOffset = 0;
		cameraEnumerator = null;
	}
	
	void cameraSettingsChanged () {
		changeCamera(true);
	}

	/// <summary>
	/// Picks the last cameraSettings entry whose mode matches slow motion or the player's mode;
	/// with no match the previous settings stay. Animated changes only open a 0.5 s window that
	/// LateUpdate blends through.
	/// </summary>
	void changeCamera (bool animate) {
		CameraMode currentMode;
		if (GameController.isSlowMotionActive) {
			currentMode = CameraMode.SLOWMOTION;
		} else {
			currentMode = DataController.instance.cameraMode;
		}
		foreach (CameraSettings settings in cameraSettings) {
			if ( settings.mode == currentMode ) currentCameraSettings = settings;
		}
		RenderSettings.fog = currentCameraSettings.fog;

		// Fog modes show the skybox placed from the level's values; LateUpdate hides it again once
		// no window is open.
		if (currentCameraSettings.fog) {
			skyboxGO.SetActive(true);
			skyboxGO.GetComponent<MeshRenderer>().material.mainTexture = LevelController.instance.skyboxTexture;
			skyboxGO.transform.localPosition = LevelController.instance.SkyBoxPosion;
			skyboxGO.transform.localScale = LevelController.instance.SkyBoxScale;
			skyboxGO.transform.localEulerAngles = LevelController.instance.SkyBoxRotation;
		}

		if (animate) {
			animationStart = Time.time;
			animationEnd = animationStart + animationDuration;		
		} else {
			cam.fieldOfView = currentCameraSettings.fov;
		}

		carController.zRotationCameraMultiplier = currentCameraSettings.carRotationMultiplier;
	}

	void gameRestarted () {
		cameraAnimated = false;		
		if ( cameraEnumerator != null ) { 
			StopCoroutine(cameraEnumerator);
			cameraEnumerator = null;
		}
	}

	void LateUpdate () {
		// Recomputed every frame, even outside play: 100 units ahead of the camera and 7 behind.
		cameraFarLimit = containerTransform.position.z + 100;
		cameraNearLimit = containerTransform.position.z - 7;	

		if (GameController.gameStatus == GameStatus.INGAME || GameController.gameStatus == GameStatus.STARTING) {
			if ( GameController.carStatus != CarStatus.CRASHED ) {
				carPosition = carController.getPosition();
				cameraSpeed = ( carPosition.z - oldCarPosition.z ) / Time.deltaTime;
				oldCarPosition = carController.getPosition();
			} else {
				// After a crash the car's position is no longer read; the camera carries on at the
				// last measured speed.
				carPosition += cameraSpeed * Time.deltaTime * Vector3.forward;
			}

			// Check for need of change
			if ( GameController.isSlowMotionActive != wasSlowMotion ) {
				wasSlowMotion = GameController.isSlowMotionActive;
				cameraSettingsChanged();			 
			}
		
			// Set X or Not!
			if ( currentCameraSettings.fixedX ) targetPosition.x = 0; else targetPosition.x = carPosition.x;
			
			// Set depending to car or not
			if ( currentCameraSettings.carDependentPosition ) {				
				targetPosition.y = currentCameraSettings.height + carController.cameraOffsetY;
				targetPosition.z = carPosition.z + carController.cameraOffsetZ + currentCameraSettings.offsetZ + animationZOffset;
			} else {
				targetPosition.y = currentCameraSettings.height;
				targetPosition.z = carPosition.z + currentCameraSettings.offsetZ + animationZOffset;
			}
			
			// Set angle  	
			if ( currentCameraSettings.fixedAngle ) {
				targetRotation = new Vector3(currentCameraSettings.angle, 0, 0);
			} else {
				// Tilts flatter as speed rises: with angle 28 and speed 110, 28 − 60 × 0.0166 ≈
				// 27.0; at speed 30 it would be 28.33, clamped to 28.
				targetRotation = new Vector3( Mathf.Clamp(currentCameraSettings.angle - ( CarController.instance.currentSpeed - 50 ) * 0.0166f, 25.5f , 28f), 0 , 0);
			}
			

			// During a settings change, position, rotation and field of view blend toward the
			// target with t = elapsed / 0.5, reaching it after half a second; shake is not added
			// then.
			if (animationStart != 0) {
				containerTransform.position = Vector3.Lerp(containerTransform.position, targetPosition, ( Time.time - animationStart ) / animationDuration);
				containerTransform.eulerAngles = Vector3.Lerp(containerTransform.eulerAngles, targetRotation, ( Time.time - animationStart ) / animationDuration);
				cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, currentCameraSettings.fov, ( Time.time - animationStart ) / animationDuration );
			} else {
				containerTransform.position = targetPosition + shakePosition;
				
				if ( currentCameraSettings.fixedAngle ) {
					containerTransform.eulerAngles = targetRotation ;
				} else {
					containerTransform.eulerAngles = Vector3.Lerp( containerTransform.eulerAngles, targetRotation, Time.deltaTime * 5 );
				}
			}

			// With no window open both values are 0, so this also runs every frame and keeps the
			// skybox hidden for fogless settings.
			if ( animationEnd < Time.time )
			{
				animationStart = 0;
				animationEnd = 0;
				if (!currentCameraSettings.fog) skyboxGO.SetActive(false);
			}
		}
	}

	void OnDisable () {
		InGameController.screenTimerBegan -= new InGameController.screenTimerBeganHandler(screenTimerBegan);
		GameController.gameRestarted -= new GameController.gameRestartedHandler(gameRestarted);
		DataController.cameraChanged -= new DataController.cameraChangedDelegate(cameraSettingsChanged);
	}

	void OnEnable () {
		InGameController.screenTimerBegan += new InGameController.screenTimerBeganHandler(screenTimerBegan);
		GameController.gameRestarted += new GameController.gameRestartedHandler(gameRestarted);
		DataController.cameraChanged += new DataController.cameraChangedDelegate(cameraSettingsChanged);
	}

	public void resetCamera () {
		containerTransform.position = startingPosition;
		animationZOffset = -5;
		cameraFarLimit = containerTransform.position.z + 100;
		cameraNearLimit = containerTransform.position.z - 7;
	}

	/// <summary>
	/// cameraAnimated keeps the intro to one run until gameRestarted clears it.
	/// </summary>
	void screenTimerBegan () {
		if ( cameraAnimated == false ) {
			cameraEnumerator = animateCarZ();
			StartCoroutine(cameraEnumerator);
			cameraAnimated = true;
		}
	}

	/// <summary>
	/// Scales the shake by impact speed: 80 gives intensity 0.5 and duration 0.4 s, 32 gives 0.2
	/// and 0.2 s.
	/// </summary>
	public void shakeCamera (float carSpeed) {
		float shakeIntensity = Mathf.Clamp(carSpeed / 160 , 0.1f, 1f);
		float shakeDuration = Mathf.Clamp(carSpeed / 160 , 0.2f, 0.4f);
		StartCoroutine( shakeCameraAnim(shakeIntensity, shakeDuration) );		
	}

	/// <summary>
	/// Each 0.04 s segment blends between the previous offset and a new random one up to ±0.2 ×
	/// intensity in x and y; LateUpdate adds it to the position.
	/// </summary>
	public IEnumerator shakeCameraAnim (float intensity, float duration) {
		float endTime = Time.time + duration;

		while (Time.time < endTime) {
			Vector3 startPos = shakePosition;
			Vector3 endPos = new Vector3( UnityEngine.Random.Range(-0.2f, 0.2f) * intensity, UnityEngine.Random.Range(-0.2f, 0.2f) * intensity, 0 );
			float innerStartTime = Time.time;
			float innerEndTime = Time.time + 0.04f;
			
			while ( Time.time < innerEndTime ) {
				shakePosition = Vector3.Lerp(startPos, endPos, (Time.time - innerStartTime) / 0.04f ) ;
				yield return new WaitForEndOfFrame();
			}
		}

		shakePosition = Vector3.zero;
	}

	void Start () {
		carController = CarController.instance;
		
		changeCamera(false);
		// A zero mask means no layer gets mouse events through this camera.
		cam.eventMask = 0;
		containerTransform = transform;
		startingPosition = containerTransform.position;
	}

	public static CameraController instance {
		get {
			if ( _instance == null ) {
				_instance = FindObjectOfType<CameraController>();
			}
			return _instance;
		}
	}
}

/// <summary>
/// One entry per camera mode, matched by mode in changeCamera; carRotationMultiplier is passed to
/// the car whenever settings are applied.
/// </summary>
[Serializable]
public class CameraSettings {
	public string name;
	public CameraMode mode;
	public float height;
	public float offsetZ;
	public float angle;
	public bool fixedX;
	public bool carDependentPosition;
	public bool fixedAngle;
	public float fov;
	public bool fog;
	public float carRotationMultiplier = 1f;
}
