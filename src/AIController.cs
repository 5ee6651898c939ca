/*
 * Drives one traffic car each frame. Update moves the car along z, slows it behind a slower car
 * that the traffic controller reports ahead, scores one near pass after the player goes by, and
 * starts a timed lane change into a free neighbouring lane. It hands itself back to the traffic
 * controller when it gets too far from the player, or after it blinks out when stopped or off the
 * road. LateUpdate then tests the car's ground rectangle against the player's and reports the
 * collision enter, stay and exit to the player's controller. Setup must run before isActive is
 * set, because it caches the player controller and transform that both loops read.
 */
using UnityEngine;
using System.Collections;

public class AIController : MonoBehaviour
{
	public Transform aiTransform;
	public Transform lightProbeAnchor;
	public float halfLength;
	public float halfWidth;
	/// <summary>
	/// Index into trafficController.lanePositions. findLaneToSwitch treats lanes 0 and 3 as the
	/// outer edges.
	/// </summary>
	[System.NonSerialized] public int currentLaneIndex;
	public Transform shadowTransform;
	[System.NonSerialized] public TrafficController trafficController;
	[System.NonSerialized] public float speed;
	/// <summary>
	/// Set as soon as a switch is tried, so handleLaneChange tries only once, even when the target
	/// lane was taken.
	/// </summary>
	[System.NonSerialized] public bool didSwitchLane = false;
	public AIType type;
	[System.NonSerialized] public bool willSwitchLane = false;
	[System.NonSerialized] public bool isActive = false;

	private float blinkerDuration = 0.3f;
	[System.NonSerialized] public float yRotation;
	public AudioType hornType;
	/// <summary>
	/// Time since the renderers were last toggled during the fade-out; totalBlinkDuration sums the
	/// whole fade-out.
	/// </summary>
	[System.NonSerialized] public float currentBlinkDuration;
	private float invulnerableDuration = 1.0f;
	[System.NonSerialized] public float totalBlinkDuration;

	public MeshRenderer[] renderers;

	public Renderer blinkerLeft;
	public Renderer blinkerRight;
	public Renderer stopsLeft;
	public Renderer stopsRight;

	[System.NonSerialized] public bool isSameDirection = true;

	public bool canSwitchLane = true;
	[System.NonSerialized] public bool canGiveScore = true;

	private CollisionType lastCollision = CollisionType.NONE;

	private float singleblinkDuration = 0.1f;

	private float laneChangeDuration = 3.0f;
	private float laneChangeMovementBeginTime;
	private float previousLanePosition;

	private bool _isCrashed = false;
	/// <summary>
	/// Setting it to true stores the time, so the hazard blink phase in Update starts at the crash.
	/// </summary>
	public bool isCrashed
	{
		get{ return _isCrashed; }
		set
		{ 
			_isCrashed = value;
			if(value)
				signalsBeginTime = Time.time;
		}
	}

	private Vector3 originalShadowPosition;

	private CarController carController;

	private int checkFrontCarTimer = 0;
	private float distanceToPlayer;

	private float distanceX;
	private AIController frontCar;

	private bool isColliding = false;
	private bool isPlayerFront = true;
	private float playerPositionZ;
	private bool isPlayerBehind = false;

	private Transform playerTransform;
	private float signalsBeginTime;
	private bool _canBlink = false;
	private float positionZ;

	// Rect to represent the car on the ground
	public Rect rect
	{
		// A rectangle on the ground plane whose y holds world z. For example, x 2, z 50, halfWidth
		// 1 and halfLength 2.5 give a rect at (1, 47.5) of size 2 by 5.
		get { return new Rect (aiTransform.position.x - halfWidth, aiTransform.position.z - halfLength, halfWidth*2, halfLength*2); }
	}

	private void changeLane(int newLaneIndex)
	{
		// The start time and start x are stored before the coroutine starts, because the coroutine
		// interpolates from them.
		currentLaneIndex = newLaneIndex;
		laneChangeMovementBeginTime = Time.time;
		previousLanePosition = aiTransform.position.x;

		this.StartCoroutine(changeLaneMovement());
	}

	private IEnumerator changeLaneMovement()
	{
		// Runs once per frame for laneChangeDuration seconds.
		while(Time.time <= laneChangeMovementBeginTime + laneChangeDuration)
		{
			float elapsedTime = Time.time - laneChangeMovementBeginTime;
			var newX = trafficController.lanePositions[currentLaneIndex];

			if(blinkerLeft != null && blinkerRight != null)
			{
				// A smaller target x means the car moves left, so only the left blinker flashes.
				// It is lit for the first 0.3 s of each 0.6 s cycle: at 0.75 s elapsed, 0.75 % 0.6
				// = 0.15, so it is on.
				if(newX < previousLanePosition)
				{
					if((elapsedTime % (blinkerDuration * 2)) < blinkerDuration)
					{
						if(!blinkerLeft.enabled)
							blinkerLeft.enabled = true;
					}
					else
					{
						if(blinkerLeft.enabled)
							blinkerLeft.enabled = false;
					}
				}
				else
				{
					if((elapsedTime % (blinkerDuration * 2)) < blinkerDuration)
					{
						if(!blinkerRight.enabled)
							blinkerRight.enabled = true;
					}
					else
					{
						if(blinkerRight.enabled)
							blinkerRight.enabled = false;
					}
				}
			}

			var newPosition = aiTransform.position;
			// The interpolation factor is elapsed time over 3 s, so at 1.5 s the car sits halfway
			// between the lanes.
			newPosition.x = Mathf.Lerp(previousLanePosition, newX, (Time.time - laneChangeMovementBeginTime) / laneChangeDuration);
			aiTransform.position = newPosition;
			yield return null;
		}

		var finalPosition = aiTransform.position;
		finalPosition.x = trafficController.lanePositions[currentLaneIndex];
		aiTransform.position = finalPosition;

		// Both blinkers are cleared so neither stays lit from its last flash.
		if(blinkerLeft != null && blinkerRight != null)
		{
			blinkerLeft.enabled = false;
			blinkerRight.enabled = false;
		}
	}

	private void checkCollisions()
	{
		if(rect.Overlaps(carController.rect))
		{
			// The side is classified only on the first overlapping frame. Later frames reuse
			// lastCollision, so the side does not flip while the player is pushed.
			if(lastCollision == CollisionType.NONE)
			{
				// Find out the depth of the collision on each side
				// Overlap in X
				var distanceX1 = carController.rect.max.x - rect.min.x;
				var distanceX2 = rect.max.x - carController.rect.min.x;
				var distanceY1 = rect.max.y - carController.rect.min.y;
				var distanceY2 = carController.rect.max.y - rect.min.y;

				// Determine the smallest overlap
				var hOverlap = Mathf.Min(distanceY1, distanceY2);
				// hOverlap is the depth along z and vOverlap the depth along x; the shallower axis
				// is taken as the side that was hit. An x depth of 0.3 with a z depth of 2 gives
				// LEFT or RIGHT.
				var vOverlap = Mathf.Min(distanceX1, distanceX2);

				// Determine the direction of the collision
				if(hOverlap < vOverlap)
				{
					// FRONT means this car's centre lies further along z than the player's.
					if(rect.center.y > carController.rect.center.y)
					{
						// Collision at the front
						lastCollision = CollisionType.FRONT;
					}
					else
					{
						// Collision at the back
						lastCollision = CollisionType.BACK;
					}
				}
				else
				{
					if(rect.center.x > carController.rect.center.x)
					{
						// Collision on the right
						lastCollision = CollisionType.RIGHT;
					}
					else
					{
						// Collision on the left
						lastCollision = CollisionType.LEFT;
					}
				}
				// The player controller gets enter once, stay on every later overlapping frame,
				// and exit once.
				carController.AIColliderEnter(lastCollision, this);
			}
			else
			{
				carController.AIColliderStay(lastCollision, this);
			}
		}
		else
		{
			// Check if the player was colliding previously
			if(lastCollision != CollisionType.NONE)
			{
				// Cleared first, so the next overlap is classified afresh.
				lastCollision = CollisionType.NONE;
				carController.AIColliderExit();
			}
		}
	}

	private void checkFrontCar()
	{
		frontCar = trafficController.getNextCar(this);
		if(frontCar != null)
		{
			// Only a slower car ahead makes this car brake.
			if(frontCar.speed < speed)
			{
				// Try slowing down if getting close to second car
				float distance;
				// Gap between the bumpers along the direction of travel. An oncoming car's next
				// car lies at smaller z, so the subtraction is reversed.
				if(isSameDirection)
					distance = (frontCar.aiTransform.position.z - frontCar.halfLength) - aiTransform.position.z - halfLength;
				else
					distance = aiTransform.position.z - frontCar.halfLength - frontCar.aiTransform.position.z - halfLength;
				
				if(distance < 25)
				{
					// The car eases toward the front car's speed minus 3 by the factor 10 / (10 +
					// 10d). At a gap of 0 it matches at once; at a gap of 9 it closes 10% per
					// frame. An overlapping, negative gap is clamped to 0.
					speed = Mathf.Lerp(speed, frontCar.speed - 3, 10.0f / (10.0f + Mathf.Max(0.0f, distance * 10.0f)));
					switchStops(true);
				}
			}
			else
			{
				// Brake lights go off only when the front car is not slower. A slower car beyond
				// 25 units leaves them as they were.
				switchStops(false);
			}
		}
	}

	public void enterDarkZone()
	{
		lightProbeAnchor.position = LevelController.instance.darkZoneTransform.position;
	}

	public void enterLightZone()
	{
		lightProbeAnchor.position = LevelController.instance.lightZoneTransform.position;
	}

	private int findLaneToSwitch()
	{
		// The edge lanes always move inward. Lane 2 on the two-lane layout always goes to 3.
		// Otherwise Random.Range(0, 2) yields 0 or 1 and picks a random neighbour.
		if(currentLaneIndex == 0)
			return 1;

		if(currentLaneIndex == 3)
			return 2;

		if(currentLaneIndex == 2 && ApplicationController.laneType == LaneType.TWOLANES)
			return 3;

		if(Random.Range(0, 2) == 1)
			return currentLaneIndex + 1;
		else
			return currentLaneIndex - 1;
	}

	private void handleLaneChange()
	{
		if(willSwitchLane && !didSwitchLane)
		{
			// Because didSwitchLane is set before the area check, a blocked target lane cancels
			// this car's switch for good.
			if(distanceToPlayer < 77) // 45 extra from the action area
			{
				var travelDistance = 55;

				// Switch lanes
				var laneIndex = findLaneToSwitch();
				if(laneIndex != currentLaneIndex)
				{
					didSwitchLane = true;

					var anyCar = trafficController.getAICarInArea(laneIndex, positionZ, halfLength, halfLength, - travelDistance, travelDistance * 2);
					if(anyCar == null)
					{
						// The lane is only taken when the traffic controller finds no car in that
						// lane around positionZ.
						changeLane(laneIndex);
					}
				}
			}
		}
	}

	private bool isCollidingFrontCar(AIController otherCar)
	{
		return aiTransform.position.z + halfLength >= otherCar.transform.position.z - otherCar.halfLength;
	}

	private void LateUpdate()
	{
		if(isActive)
		{
			// This should be in LateUpdate because when colliding with the player its position is changed in Update, and when the collision goes away the car flies off
			checkCollisions();
		}
	}

	private void OnDrawGizmosSelected()
	{
		//Draw rect of car
		Gizmos.color = Color.yellow;
		// Draws the same footprint as rect, as a box 1.5 high.
		Gizmos.DrawWireCube (transform.position + new Vector3(0.0f, 0.75f, 0.0f), new Vector3(halfWidth*2, 1.5f, halfLength*2));
	}

	public void setSameDirection(bool isSame)
	{
		// Oncoming cars are turned 180 degrees and their shadow is mirrored in x.
		isSameDirection = isSame;
		if(isSame)
		{
			aiTransform.eulerAngles = new Vector3(0, 0, 0);
			if(shadowTransform != null)
				shadowTransform.localScale = Vector3.one;
		}
		else
		{
			aiTransform.eulerAngles = new Vector3(0, 180, 0);
			if(shadowTransform != null)
				shadowTransform.localScale = new Vector3(-1, 1, 1);
		}
	}

	public void Setup()
	{
		carController = CarController.instance;
		playerTransform = CarController.instance.transform;
		aiTransform = transform;
		if(shadowTransform != null)
			originalShadowPosition = shadowTransform.localPosition;
		// The anchor is detached and placed at the level's light zone position.
		lightProbeAnchor.parent = null;
		lightProbeAnchor.position = LevelController.instance.lightZoneTransform.position;
		// Changing sharedMaterial affects every object that uses this material, not only this car.
		GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("Mobile/VertexLit (Only Directional Lights)");

		if(blinkerLeft != null && blinkerRight != null)
			_canBlink = true;
	}

	public void switchSignals(bool isOn)
	{
		if(blinkerLeft != null)
		{
			blinkerLeft.enabled = isOn;
			blinkerRight.enabled = isOn;
		}
	}

	public void switchStops(bool isOn)
	{
		// The renderers are only written when the state changes; the left stop light stands for
		// both.
		if(stopsLeft != null && stopsRight != null && stopsLeft.enabled != isOn)
		{
			stopsLeft.enabled = isOn;
			stopsRight.enabled = isOn;
		}
	}

	private void Update()
	{
		if(isActive)
		{
			// Oncoming cars move toward negative z; 0.52 scales speed into world units.
			var position = aiTransform.position;
			// Move car in the road
			if(isSameDirection)
				position.z +=  speed * Time.deltaTime * 0.52f;
			else
				position.z -=  speed * Time.deltaTime * 0.52f;
			aiTransform.position = position;

			if(isCrashed)
			{
				if(speed > 0)
				{
					// Speed falls by 20 per second down to 0, so a car at 60 stops after 3 s.
					// Same-direction cars also spin and drift sideways by yRotation.
					speed = Mathf.Max(0.0f, speed - Time.deltaTime * 20);
					if(isSameDirection)
					{
						aiTransform.Rotate(new Vector3(0, yRotation * 5 * Time.deltaTime, 0));
						aiTransform.position += new Vector3(yRotation * Time.deltaTime, 0, 0);
					}
				}
				
				if(_canBlink)
				{
					var elapsedTime = Time.time - signalsBeginTime;
					if((elapsedTime % (blinkerDuration * 2)) < blinkerDuration)
					{
						blinkerLeft.enabled = true;
						blinkerRight.enabled = true;
					}
					else
					{
						blinkerLeft.enabled = false;
						blinkerRight.enabled = false;
					}
				}
			}

			positionZ = aiTransform.position.z;
			playerPositionZ = playerTransform.position.z;
			// Negative once the car's front bumper is behind the player's position.
			distanceToPlayer = positionZ - playerPositionZ + halfLength;

			checkFrontCar();

			// A near pass is judged once per car, because canGiveScore is cleared whether or not
			// the pass was close.
			if(carController.currentSpeed > 100 && ApplicationController.gameType != GameType.FREE_RIDE && GameController.carStatus == CarStatus.NORMAL && canGiveScore && positionZ > 0)
			{
				if(distanceToPlayer < -0.5f)
				{
					distanceX = Mathf.Abs(aiTransform.position.x - playerTransform.position.x);
					canGiveScore = false;
					// Close means within both half widths plus 0.8, for example under 2.8 when
					// both half widths are 1. The sign passed is +1 when this car is to the
					// player's right.
					if(distanceX < (halfWidth + carController.halfWidth + 0.8f))
					{
						if(aiTransform.position.x > playerTransform.position.x)
							GameController.playerMadeNearPass(1.0f);
						else
							GameController.playerMadeNearPass(-1.0f);

						SoundController.instance.playFromPool(AudioType.NEAR_PASS);
					}
				}
			}
			
			if(isSameDirection)
			{
				handleLaneChange();
			}
			
			// A stopped or off-road car flips its renderers every 0.1 s and is recycled after 1 s
			// in total. Otherwise it is recycled once it is more than 15 units behind or 225 units
			// ahead of the player.
			if(speed < 5.0f || aiTransform.position.x > 6.0f || aiTransform.position.x < -6.0f)
			{
				if(currentBlinkDuration > singleblinkDuration)
				{
					if(renderers != null)
					{
						var rendererCount = renderers.Length;
						for(var a = 0; a < rendererCount; a++)
						{
							renderers[a].enabled = !renderers[a].enabled;
						}
					}
					currentBlinkDuration = 0.0f;
				}
				
				currentBlinkDuration += Time.deltaTime;
				totalBlinkDuration += Time.deltaTime;
				
				if(totalBlinkDuration >= invulnerableDuration)
				{
					trafficController.makeReusable(this);
				}
			}
			else
			{
				if(aiTransform.position.z < playerTransform.position.z - 15 || aiTransform.position.z > playerTransform.position.z + 225)
					trafficController.makeReusable(this);
			}
		}
	}

}
