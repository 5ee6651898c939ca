/*
 * Orbits the garage camera around a target Transform. LateUpdate turns mouse drags, one-finger
 * drags and two-finger pinches into a decaying velocity. That velocity yaws the camera, pitches it
 * within a band and eases the zoom distance, and the camera is then placed distance units behind
 * target along its rotation. setCameraType stops any running animation and starts one of four
 * 0.5-second coroutines. These move the target and sometimes the rotation and distance, with
 * canMove false so input is ignored. SetABcarGarageCam freezes LateUpdate at a fixed pose.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 机库照相机控制器。
/// </summary>
public class GarageCameraController : MonoBehaviour
{
	public Transform target;

	public Vector3[] cameraOrbitPositions;

	public float zoomSpeed = 10f;

	public Vector3 cursorVelocity;

	public Vector3 cursorSpeed;

	public float targetDistance;

	public float distance;

	public float minDistance;

	public float maxDistance;

	/// <summary>
	/// Holds the previous two-finger separation in pixels; 0 means no pinch is in progress.
	/// </summary>
	public float _pinchDist;

	/// <summary>
	/// Per-axis decay rates for cursorVelocity x and y.
	/// </summary>
	public Vector2 dampening;

	public bool canMove;

	public bool canAuto;

	public bool displayPlate;

	public bool displayTire;

	private Quaternion tireRotation;

	private static GarageCameraController _instance;

	private Quaternion initialRotation;

	private CameraType cameraType;

	private Transform _transform;

	private Quaternion plateRotation;

	/// <summary>
	/// While true, LateUpdate returns immediately and keeps the pose set by SetABcarGarageCam.
	/// </summary>
	private bool showAB;

	private Vector3 lastMousePos = Vector3.zero;

	/// <summary>
	/// 获取 <see cref="GarageCameraController"/> 实例，该实例在第一次访问时初始化。
	/// <c>instance</c> 保证首次访问时返回一个已经初始化的 <see cref="GarageCameraController"/>。
	/// 这是一个全局可访问的变量，但不会在 <c>instance</c> 被首次访问之前初始化变量。
	/// </summary>
	public static GarageCameraController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<GarageCameraController>();
			}
			
			return _instance;
		}
	}

	private void bottomMenuExpanded(bool isExpanded)
	{
	}

	/// <summary>
	/// Rotation and zoom to 5 are animated only when starting from NONE or PLATE; from other states
	/// only the target moves. Unlike the play-now animation, it does not snap to the end values
	/// after the loop.
	/// </summary>
	private IEnumerator cameraAnimationForGarage()
	{
		canMove = false;
		float startDistance = distance;
		float endDistance = 5f;
		Quaternion targetRotation = Quaternion.Euler(new Vector3(12f, 220f, 0f));
		Quaternion startRotation = _transform.rotation;
		Vector3 startPosition = target.localPosition;
		Vector3 endPosition = new Vector3(0f, 0.4f, 0f);
		float start = Time.time;
		while (Time.time < start + 0.5f)
		{
			if (cameraType == CameraType.NONE || cameraType == CameraType.PLATE)
			{
				targetDistance = endDistance;
				_transform.rotation = Quaternion.Lerp(startRotation, targetRotation, (Time.time - start) / 0.5f);
				distance = Mathf.Lerp(startDistance, endDistance, (Time.time - start) / 0.5f);
			}
			target.localPosition = Vector3.Lerp(startPosition, endPosition, (Time.time - start) / 0.5f);
			yield return new WaitForEndOfFrame();
		}
		cameraType = CameraType.GARAGE;
		canMove = true;
	}

	/// <summary>
	/// Only lowers the target to a height of 0.3, then re-enables input.
	/// </summary>
	private IEnumerator cameraAnimationForPicker()
	{
		canMove = false;
		Vector3 startPosition = target.localPosition;
		Vector3 endPosition = new Vector3(0f, 0.3f, 0f);
		float start = Time.time;
		while (Time.time < start + 0.5f)
		{
			target.localPosition = Vector3.Lerp(startPosition, endPosition, (Time.time - start) / 0.5f);
			yield return new WaitForEndOfFrame();
		}
		canMove = true;
		cameraType = CameraType.PICKER;
	}

	/// <summary>
	/// Also sets targetDistance to 2.48 and snaps to exact end values afterwards. canMove stays
	/// false, so this framing holds until the next setCameraType call.
	/// </summary>
	private IEnumerator cameraAnimationForPlayNow()
	{
		canMove = false;
		float startDistance = distance;
		float endDistance = targetDistance = 2.48f;
		Quaternion targetRotation = Quaternion.Euler(new Vector3(2.33f, 327f, 0f));
		Quaternion startRotation = _transform.rotation;
		Vector3 startPosition = target.localPosition;
		Vector3 endPosition = new Vector3(2.6f, 0.5f, 0.5f);
		float start = Time.time;
		while (Time.time < start + 0.5f)
		{
			_transform.rotation = Quaternion.Lerp(startRotation, targetRotation, (Time.time - start) / 0.5f);
			target.localPosition = Vector3.Lerp(startPosition, endPosition, (Time.time - start) / 0.5f);
			distance = Mathf.Lerp(startDistance, endDistance, (Time.time - start) / 0.5f);
			yield return new WaitForEndOfFrame();
		}
		_transform.rotation = targetRotation;
		target.localPosition = endPosition;
		distance = endDistance;
		cameraType = CameraType.PLAYNOW;
	}

	/// <summary>
	/// Rotates only, to pitch 10 and yaw 180; distance and target are left unchanged.
	/// </summary>
	private IEnumerator cameraAnimationForTire()
	{
		canMove = false;
		Quaternion targetRotation = Quaternion.Euler(new Vector3(10f, 180f, 0f));
		Quaternion startRotation = _transform.rotation;
		float start = Time.time;
		while (Time.time < start + 0.5f)
		{
			_transform.rotation = Quaternion.Lerp(startRotation, targetRotation, (Time.time - start) / 0.5f);
			yield return new WaitForEndOfFrame();
		}
		canMove = true;
		cameraType = CameraType.TIRE;
	}

	private void LateUpdate()
	{
		if (showAB)
		{
			return;
		}
		if (canAuto)
		{
			// Adds a slow 3-degrees-per-second world yaw on top of any input.
			_transform.Rotate(new Vector3(0f, Time.deltaTime * 3f, 0f), Space.World);
		}
		if (canMove)
		{
			if (!GarageController.isScrollerDragging)
			{
				// The mouse is used only when there are no touches. Its delta is measured against
				// lastMousePos from the previous frame, and vertical motion is subtracted, so
				// dragging up lowers velocity.y.
				if (Input.touchCount == 0 && Input.GetMouseButton(0))
				{
					Vector3 mouseDelta = Input.mousePosition - lastMousePos;
					cursorVelocity.x += mouseDelta.x * cursorSpeed.x * 0.2f;
					cursorVelocity.y -= mouseDelta.y * cursorSpeed.y * 0.2f;
				}
				if (Input.touchCount == 1)
				{
					cursorVelocity.x += Input.GetTouch(0).deltaPosition.x * cursorSpeed.x * 0.2f;
					cursorVelocity.y -= Input.GetTouch(0).deltaPosition.y * cursorSpeed.y * 0.2f;
				}
				if (Input.touchCount == 2)
				{
					// The first pinch frame only records the separation. Afterwards, fingers
					// moving closer raise targetDistance, which zooms out. Example: 300 to 280 px
					// with cursorSpeed.z 1 adds 0.2.
					if (_pinchDist == 0f)
					{
						_pinchDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
					}
					else
					{
						targetDistance += (_pinchDist - Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position)) * 0.01f * cursorSpeed.z;
						_pinchDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
					}
					
					if (targetDistance < minDistance)
					{
						targetDistance = minDistance;
					}
					else if (targetDistance > maxDistance)
					{
						targetDistance = maxDistance;
					}
				}
				else
				{
					_pinchDist = 0f;
				}
			}
			_transform.Rotate(new Vector3(0f, cursorVelocity.x * Time.deltaTime, 0f), Space.World);
			// Pitch is applied only if the resulting euler x stays strictly between 10 and 60
			// degrees; otherwise that frame's pitch is dropped, not clamped. Euler x runs from 0
			// to 360, so upward angles appear near 360 and fail the first test.
			if (_transform.eulerAngles.x + (cursorVelocity.y * Time.deltaTime) < 60f)
			{
				if (_transform.eulerAngles.x + (cursorVelocity.y * Time.deltaTime) > 10f)
				{
					_transform.Rotate(new Vector3(cursorVelocity.y * Time.deltaTime, 0f, 0f), Space.Self);
				}
			}
			// cursorVelocity.z acts as a one-frame zoom impulse: it is added here and cleared at
			// the end of LateUpdate.
			targetDistance = Mathf.Clamp(targetDistance + cursorVelocity.z, minDistance, maxDistance);
			distance = Mathf.Lerp(distance, targetDistance, Time.deltaTime * zoomSpeed);
		}
		// Velocity decays even while canMove is false, so a fling started before an animation has
		// mostly faded by the time input resumes.
		cursorVelocity.x = Mathf.Lerp(cursorVelocity.x, 0f, Time.deltaTime * dampening.x);
		cursorVelocity.y = Mathf.Lerp(cursorVelocity.y, 0f, Time.deltaTime * dampening.y);
		// The position is recomputed every frame, animations included, so the coroutines only
		// change rotation, distance and target.
		_transform.position = (_transform.rotation * new Vector3(0f, 0f, -distance)) + target.position;
		cursorVelocity.z = 0f;
		// Updated every frame, pressed or not, so the first drag frame uses only the motion since
		// the last frame.
		lastMousePos = Input.mousePosition;
	}

	private void OnDisable()
	{
		GarageController.bottomMenuExpanded -= this.bottomMenuExpanded;
		DataController.qualityChanged -= this.qualityChanged;
	}

	/// <summary>
	/// Subscribes on enable and unsubscribes in OnDisable, so a disabled camera receives no events.
	/// </summary>
	private void OnEnable()
	{
		GarageController.bottomMenuExpanded += this.bottomMenuExpanded;
		DataController.qualityChanged += this.qualityChanged;
	}

	private void qualityChanged(int newQuality)
	{

	}

	/// <summary>
	/// Zeroing velocity and stopping coroutines keeps an earlier animation from writing further. An
	/// interrupted animation leaves canMove false, and types without a case start nothing.
	/// </summary>
	public void setCameraType(CameraType newType)
	{
		cursorVelocity = Vector3.zero;
		StopAllCoroutines();
		switch (newType)
		{
		case CameraType.PLAYNOW:
			StartCoroutine(cameraAnimationForPlayNow());
			break;
		case CameraType.GARAGE:
			StartCoroutine(cameraAnimationForGarage());
			break;
		case CameraType.TIRE:
			StartCoroutine(cameraAnimationForTire());
			break;
		case CameraType.PICKER:
			StartCoroutine(cameraAnimationForPicker());
			break;
		}
	}

	private void Start()
	{
		_transform = transform;
	}

	/// <summary>
	/// false pins the camera at a fixed pose and freezes LateUpdate; true resumes orbiting from
	/// that rotation, with the position recomputed on the next LateUpdate.
	/// </summary>
	public void SetABcarGarageCam(bool isDowned)
	{
		if (isDowned)
		{
			showAB = false;
		}
		else
		{
			showAB = true;
			this.transform.rotation = Quaternion.Euler(30f, -130f, 0.1f);
			this.transform.localPosition = new Vector3(4.6f, 3.5f, 4f);
		}
	}
}
