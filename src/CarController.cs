/*
 * Drives the player's car in a road game. While the menu is in its in-game state, Update turns
 * brake and gas input into speed through a seven-gear model, derives engine RPM and pitch, tilts
 * and slides the car from steering, clamps it to the road edges, and runs skid, blink and score
 * logic. The AI car zone callbacks (AIColliderEnter, Stay and Exit) change this car's speed, the
 * shared GameController.carStatus and the AI car's crash state. prepareForGame, started from
 * Start, must run first because it caches the transform, sound controller, skid trails and
 * renderers that Update and the callbacks use. Car stats are loaded lazily from
 * ApplicationController by model name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarController : MonoBehaviour {

	public string model;
	[System.NonSerialized]
	public float currentSpeed = 25f;
	
	[HideInInspector]
	public float speedFactor = 0.52f;
	/// <summary>
	/// Multiplies the roll angle and divides the sideways move in Update, so part of a larger roll
	/// is cancelled out in the strafe distance.
	/// </summary>
	public float zRotationCameraMultiplier = 1;
	
	public Shader bodyShader;
	public Shader bodyWithDecalShader;
	
	public Transform[] muzzleContainers;

	public Transform[] tireContainers;

	public Transform[] tires;

	/// <summary>
	/// World height of the last tire that setTires built; Update pins every tire to it so the tires
	/// stay level while the body pitches and rolls.
	/// </summary>
	public float originalTireHeight;
	
	public Transform lightProbeAnchor;
	public GameObject muzzlePrefab;
	public ParticleSystem[] muzzleParticleSystems;

	public Transform plateTransform;

	public Transform shadowGameTransform;
	public Transform shadowGarageTransform;

	/// <summary>
	/// Half of the car's footprint, used by the road clamp, crash particle points, rect and the
	/// gizmo.
	/// </summary>
	public float halfWidth;
	public float halfLength;

	public float cameraOffsetZ;
	public float cameraOffsetY;

	[HideInInspector]
	public bool hasExtraLife = true;

	[HideInInspector]
	public float totalGasDuration;

	[HideInInspector]
	public float maxGasDuration;

	/// <summary>
	/// Latch so one touch of a road edge gives one penalty; checkRoadCollission rearms it only once
	/// the car is 0.25 back inside the edge.
	/// </summary>
	private bool canHitRoadSide = true;

	[HideInInspector]
	public float currentStrafeSpeed;

	private Transform carTransform;

	public Renderer stopsRenderer;

	private bool colliderEnabled = false;

	public GameObject skidMark;

	private int currentGear = 1;
	/// <summary>
	/// Seconds of blinking after realignCar before makeVulnerable ends it.
	/// </summary>
	private float invulnerableDuration = 1f;
	private float maxRPM = 3000f;

	/// <summary>
	/// Distance from the road centre to its edge; prepareForGame subtracts halfWidth from it to get
	/// availableRoadWidth.
	/// </summary>
	private float roadWidth = 8f;

	/// <summary>
	/// Body renderers flip each time more than this many seconds have gathered during blinking.
	/// </summary>
	private float singleblinkDuration = 0.1f;

	/// <summary>
	/// Speed after realign or reset, the floor for braking outside SMALL_HIT, the point where drag
	/// stops, and the least speed left after a road-edge hit.
	/// </summary>
	private float baseSpeed = 25f;
	/// <summary>
	/// Pitch in degrees: xRotationSpeed is -1 on gas, 1 while braking above baseSpeed + 1,
	/// otherwise 0, giving -5, 5 or 0 degrees.
	/// </summary>
	private float xRotationFactor = 5f;

	/// <summary>
	/// Copied from input only while the game status is INGAME; handleSkid treats values past ±0.94
	/// as a hard turn.
	/// </summary>
	public float steeringAngle = 0f;

	private float yanaYatmaSmooth = 10f;
	private float yRotationConstant = 5f;
	private float zRotationConstant = 5f;

	/// <summary>
	/// Lower speed of each gear, indexed by gear number; rpmForSpeed subtracts the current gear's
	/// entry, and the upshift thresholds in Update equal the next entry.
	/// </summary>
	private float[] speedAtGears = new float[] { 0f, 25f, 50f, 75f, 102f, 130f, 150f, 175f };

	private float currentBlinkDuration = 0f;
	/// <summary>
	/// Set from rpmForSpeed each frame except while changeGear is lowering it; it feeds the engine
	/// pitch.
	/// </summary>
	private float currentRPM = 0f;

	private GameFlareController gameFlareController;

	private bool inGame = false;

	private bool skidLeftEnabled = false;

	private SoundController soundController;

	private int layerOfAI_BACK;
	private int layerOfAI_FRONT;
	private int layerOfAI_LEFT;
	private int layerOfAI_RIGHT;
	private int layerOfEXTRA_TILECOLLIDER;
	private int layerOfEXTRA_TIME;

	private TrailRenderer skidRightTrail;
	private ParticleSystem skidRightSmoke;
	private bool skidRightEnabled = false;

	private MeshRenderer[] renderers;

	private float shadowXOffset;

	/// <summary>
	/// Seconds spent blinking so far; compared with invulnerableDuration.
	/// </summary>
	private float totalBlinkDuration;

	/// <summary>
	/// Guards the skid and brake sounds so each starts once per skid; cleared only when all three
	/// skid flags are off.
	/// </summary>
	private bool isSkidding = false;

	/// <summary>
	/// Shader property ID for "_On", cached so turnStopsOn and turnStopsOff need no name lookup.
	/// </summary>
	private int stopsFloatID;

	private Quaternion targetRotation;

	/// <summary>
	/// SpecailCar spins the wheels by currentSpeed divided by this, in degrees per frame; at speed
	/// 100 that is 5 degrees.
	/// </summary>
	public float WheelcurrentLevel = 20f;
	/// <summary>
	/// Multiplies yRotationAngle to get the steer yaw of the wheel parents in SpecailCar.
	/// </summary>
	public float WheelTurnLevel = 4f;

	private TrailRenderer skidLeftTrail;

	/// <summary>
	/// Largest x the car centre may reach on either side; with halfWidth 1 it is 7.
	/// </summary>
	private float availableRoadWidth;


	private float xRotationAngle;
	private float xRotationSpeed;

	private float yRotationAngle;
	private float yRotationFactor;
	private float yRotationSpeed;

	private float zRotationAngle;
	private float zRotationFactor;
	private float zRotationSpeed;

	public float barMaxSpeedLimit = 300f;
	public float barMaxAccelerationLimit = 100f;
	public float barMaxHandlingLimit = 250f;
	public float barMaxBrakingLimit = 250f;

	private ParticleSystem skidLeftSmoke;

	private CachedCarData _cachedCarData;

	/// <summary>
	/// True during a brake skid; handleSkid keeps it on down to speed 30 while the brake stays
	/// held.
	/// </summary>
	private bool skidBrakeEnabled = false;

	private CarData _carData;

	/// <summary>
	/// True while changeGear runs; acceleration, drag and the RPM update pause while it is set.
	/// </summary>
	private bool isChangingGear = false;

	private Quaternion bodyTargetRotation;

	public void Awake() {
		stopsFloatID = Shader.PropertyToID("_On");
	}
	
	/// <summary>
	/// Runs when a zone of an AI car meets this car, and acts only while carStatus is NORMAL and
	/// the game is INGAME. The hard-crash branch fires for any oncoming car or a closing speed of
	/// 35 or more on an AI car that is not crashed; lower closing speeds are split by the zone that
	/// was hit.
	/// </summary>
	public void AIColliderEnter(CollisionType collisionType, AIController aiController) {
		float aiSpeed = aiController.speed;
		// Closing speed: at 90 against an AI car at 50 this is 40, which leads to a crash for a
		// same-direction car.
		float mySpeed = currentSpeed - aiSpeed;
		bool aiIsInSameDir = aiController.isSameDirection;

		if(GameController.carStatus == CarStatus.NORMAL  && GameController.gameStatus == GameStatus.INGAME) {
			// A same-direction AI car that has already crashed and is hit at 35 or more matches no
			// branch, so nothing happens.
			if(!aiIsInSameDir || (mySpeed >= 35f && !aiController.isCrashed)) {
				GameController.instance.playerMadeCrash();
				CameraController.instance.shakeCamera(this.currentSpeed);
				if(aiController.aiTransform.position.x < carTransform.position.x){
					InGameController.instance.displayBrokenGlass(true);
				}else{
					InGameController.instance.displayBrokenGlass(false);
				}
				// BACK and FRONT both put the particle at the front edge of this car.
				if(collisionType == CollisionType.RIGHT) {
					GameController.instance.playCrashParticleAtPos(transform.position + halfWidth * Vector3.right);
				} else if(collisionType == CollisionType.LEFT) {
					GameController.instance.playCrashParticleAtPos(transform.position - halfWidth * Vector3.right);
				}
				else {
					GameController.instance.playCrashParticleAtPos(transform.position + halfLength * Vector3.forward);
				}
					
				soundController.playFromPool(AudioType.CRASH);

                // After a crash the car takes the AI car's speed, negated for an oncoming car; if
                // the status becomes CRASHED, Update keeps moving the car at this speed, so a
                // negative value carries it backward.
                if(aiController.isSameDirection) {
					this.currentSpeed = aiSpeed;
				}
				else {
					this.currentSpeed = -aiSpeed;
				}
				soundController.fadeOutCarEngineVolume();
				aiController.isCrashed = true;
				aiController.switchStops(true);

            } else if(mySpeed < 35f && collisionType == CollisionType.RIGHT) {
				// A side touch at low speed only knocks the AI car once: it is marked crashed and
				// turned away from this car by its yRotation.
				if(!aiController.isCrashed) {
					CameraController.instance.shakeCamera(this.currentSpeed);
					aiController.isCrashed = true;
					aiController.yRotation = 1f;
					aiController.switchStops(true);
					soundController.playFromPool(aiController.hornType);
					soundController.playFromPool(AudioType.HIT);
				}

			} else if(mySpeed < 35f && collisionType == CollisionType.LEFT) {
				if(!aiController.isCrashed) {
					CameraController.instance.shakeCamera(this.currentSpeed);
					aiController.isCrashed = true;
					aiController.yRotation = -1f;
					aiController.switchStops(true);
					soundController.playFromPool(aiController.hornType);
					soundController.playFromPool(AudioType.HIT);
				}

			} else if (mySpeed < 35f && collisionType == CollisionType.FRONT){
                // Moves the car back so its front ends where the AI car's back begins; with the AI
                // car at z 100 and both half-lengths 2, the car may be at z 96 at most.
                GameController.carStatus = CarStatus.SMALL_HIT;
				Vector3 pos = carTransform.position;
				pos.z = Mathf.Min(pos.z, aiController.aiTransform.position.z - aiController.halfLength - halfLength);
				carTransform.position = pos;
				if(!aiController.isCrashed) {
					// New speed is the AI car's speed minus half the closing speed, capped at the
					// current speed and floored at 0; 60 against 40 gives 40 - 10 = 30.
					currentSpeed = Mathf.Max(0f, Mathf.Min(currentSpeed,aiController.speed - ((currentSpeed - aiController.speed) * 0.5f)));
					CameraController.instance.shakeCamera(this.currentSpeed);
					soundController.playFromPool(aiController.hornType);
					soundController.playFromPool(AudioType.HIT);
					aiController.isCrashed = true;
					aiController.switchStops(true);

					// Sideways gaps over 5 units turn the AI car away to the matching side; gaps
					// within ±5 leave it straight.
					float xDifference = carTransform.position.x - aiController.transform.position.x;

					if (xDifference > 5f) {
						aiController.yRotation = 1f;
					} else if (xDifference >= -5f) {
						aiController.yRotation = 0f;
					} else {
						aiController.yRotation = -1f;
					}
				}

			} else if (mySpeed < 35f && collisionType == CollisionType.BACK){
				GameController.carStatus = CarStatus.SMALL_HIT;
				if(!aiController.isCrashed) {
					CameraController.instance.shakeCamera(this.currentSpeed);
					soundController.playFromPool(aiController.hornType);
					soundController.playFromPool(AudioType.HIT);
					// The AI car is set to 2 below this car's speed, floored at 0.
					aiController.speed = Mathf.Max(0f,currentSpeed - 2f);
					aiController.isCrashed = true;
					aiController.switchStops(true);

					float xDifference = carTransform.position.x - aiController.transform.position.x;

					// This branch uses a ±1 gap to pick the AI car's turn, narrower than the ±5 in
					// the FRONT branch.
					if (xDifference > 1f) {
						aiController.yRotation = 1f;
					} else if (xDifference < -1f) {
						aiController.yRotation = -1f;
					} else {
						aiController.yRotation = 0f;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Undoes what AIColliderStay and the slow FRONT/BACK hits changed: restores the handling
	/// strafe speed and drops SMALL_HIT back to NORMAL.
	/// </summary>
	public void AIColliderExit() {
		currentStrafeSpeed = carData.upgradedHandling;
		if(GameController.carStatus == CarStatus.SMALL_HIT) {
			GameController.carStatus = CarStatus.NORMAL;
		}
		
		
	}
	
	/// <summary>
	/// Called for each frame of contact: side contacts limit sliding and bleed speed, and a front
	/// contact holds the car 1 below the AI car's speed and behind it, except while crashed or
	/// blinking.
	/// </summary>
	public void AIColliderStay(CollisionType collisionType, AIController aiController) {
		if(collisionType == CollisionType.RIGHT) {
			
			handleRightSideHit();
			
			
		} else if(collisionType == CollisionType.LEFT) {
			
			handleLeftSideHit();
			
			
		} else if(collisionType == CollisionType.FRONT) {
			
			if(GameController.gameStatus == GameStatus.INGAME && GameController.carStatus != CarStatus.CRASHED  && GameController.carStatus != CarStatus.BLINKING) {
				currentSpeed = Mathf.Max(0f, Mathf.Min(currentSpeed,aiController.speed - 1f));
				Vector3 pos = carTransform.position;
				pos.z = Mathf.Min(pos.z, aiController.aiTransform.position.z - aiController.halfLength - halfLength);
				carTransform.position = pos;
			}
		}
	}

	/// <summary>
	/// Drops RPM by 170 times the acceleration stat per second until it falls to newRPM, so an
	/// acceleration of 10 lowers it by 1700 a second; if RPM is already at or below newRPM, the
	/// flag clears at once.
	/// </summary>
	private IEnumerator changeGear(float newRPM) {
		isChangingGear = true;
		while(currentRPM > newRPM) {
			currentRPM -= cachedCarData.upgradedAcceleration * Time.deltaTime * 170f;
			yield return new WaitForEndOfFrame();
		}
		isChangingGear = false;
	}

	/// <summary>
	/// Rearms the edge latch when the car is back inside, then clamps x to ±availableRoadWidth and
	/// penalizes the first touch.
	/// </summary>
	private void checkRoadCollission() {
		if(!canHitRoadSide) {
			// With availableRoadWidth 7, the car must return within ±6.75 before another edge hit
			// counts.
			if(carTransform.position.x < availableRoadWidth - 0.25f) {
				if(carTransform.position.x > (-availableRoadWidth + 0.25f)) {
					canHitRoadSide = true;
				}
			}
		}

		if(carTransform.position.x > availableRoadWidth) {
			carTransform.position = new Vector3(availableRoadWidth, carTransform.position.y,carTransform.position.z);
			// Resetting the rotation matters because Update's sideways move comes from the roll; a
			// kept roll would keep pushing the car into the edge.
			carTransform.rotation = Quaternion.identity;
			if(canHitRoadSide) {
				canHitRoadSide = false;
				hitRoadSide();
			}
		} else if(carTransform.localPosition.x < -availableRoadWidth) {
			carTransform.position = new Vector3(-availableRoadWidth, carTransform.position.y, carTransform.position.z);
			carTransform.rotation = Quaternion.identity;
			if(canHitRoadSide) {
				canHitRoadSide = false;
				hitRoadSide();
			}
		}
	}

	/// <summary>
	/// The anchor was detached in prepareForGame and is the probe anchor of the tires built by
	/// setTires, so moving it changes their probe lighting.
	/// </summary>
	public void enterDarkZone() {
		lightProbeAnchor.position = LevelController.instance.darkZoneTransform.position;
	}

	public void enterLightZone() {
		lightProbeAnchor.position = LevelController.instance.lightZoneTransform.position;
	}

	public void ExtraTimeColliderEnter() {
		GameController.extraTimeRoadStarted();
	}

	public void ExtraTimeColliderExit() {
		GameController.extraTimeRoadEnded();
	}

	public Vector3 getPosition() {
		return this.carTransform.position;
	}

	/// <summary>
	/// Goes through the static instance and needs carTransform, which prepareForGame sets.
	/// </summary>
	public static float getPositionZ() {
		return instance.carTransform.position.z;
	}

	/// <summary>
	/// Sets SMALL_HIT for half a second, and returns to NORMAL only if nothing else changed the
	/// status during the wait.
	/// </summary>
	private IEnumerator handleFrontSideHit() {
		GameController.carStatus = CarStatus.SMALL_HIT;
		yield return new WaitForSeconds(0.5f);
		if(GameController.carStatus == CarStatus.SMALL_HIT) {
			GameController.carStatus = CarStatus.NORMAL;
		}
	}

	/// <summary>
	/// Against a car on the left, positive steering slides away at 120 while other steering is held
	/// to 5; contact takes 1.3 speed units a second.
	/// </summary>
	private void handleLeftSideHit() {
		if(InputController.steeringAngle > 0f) {
			currentStrafeSpeed = 120f;
		}else{
			currentStrafeSpeed = 5f;
		}
		currentSpeed -= 1.3f * Time.deltaTime;
	}


	private void handleRightSideHit() {
		if(InputController.steeringAngle < 0f) {
			currentStrafeSpeed = 120f;
		} else {
			currentStrafeSpeed = 5f;
		}
		currentSpeed -= 1.3f * Time.deltaTime;
	}

	/// <summary>
	/// Flags are picked in order: a brake skid at 80 or more, then a hard turn at 100 or more, then
	/// a held brake skid, otherwise none.
	/// </summary>
	private void handleSkid() {
		if(currentSpeed >= 80 && InputController.isBrakePressed) {
			skidRightEnabled = true;
			skidLeftEnabled = true;
			skidBrakeEnabled = true;
		} else if(currentSpeed >= 100 && steeringAngle > 0.94f) {
			skidRightEnabled = false;
			skidLeftEnabled = true;
			skidBrakeEnabled = false;
		} else if(currentSpeed >= 100 && steeringAngle < -0.94f) {
			skidRightEnabled = true;
			skidLeftEnabled = false;
			skidBrakeEnabled = false;
		} else if(currentSpeed >= 30 && skidBrakeEnabled && InputController.isBrakePressed){

		} else {
			skidRightEnabled = false;
			skidLeftEnabled = false;
			skidBrakeEnabled = false;
		}

		if(skidBrakeEnabled) {
			// The brake sound starts only if no skid was already running, so a running turn skid
			// suppresses it.
			if(!isSkidding) {
				isSkidding = true;
				soundController.startBrakeSound();
			}
		} else {
			if(isSkidding) {
				soundController.endBrakeSound();
			}
		}

		if(skidLeftEnabled) {
			if(!isSkidding) {
				isSkidding = true;
				soundController.playFromPool(AudioType.SKID);
			}
			skidLeftTrail.enabled = true;
			if(DataController.instance.qualityLevel > 0) {
				skidLeftSmoke.Play();
			}
			// Trails are children of the car, so their height is pinned at 0.02 to keep the marks
			// on the road while the body tilts.
			skidLeftTrail.transform.position = new Vector3(skidLeftTrail.transform.position.x, 0.02f, skidLeftTrail.transform.position.z);
		} else {
			skidLeftTrail.enabled = false;
		}

		if(skidRightEnabled) {
			if(!isSkidding) {
				isSkidding = true;
				soundController.playFromPool(AudioType.SKID);
			}
			skidRightTrail.enabled = true;
			if(DataController.instance.qualityLevel > 0) {
				skidRightSmoke.Play();
			}
			skidRightTrail.transform.position = new Vector3(skidRightTrail.transform.position.x, 0.02f, skidRightTrail.transform.position.z);
		} else {
			skidRightTrail.enabled = false;
		}

		if(!skidLeftEnabled && !skidRightEnabled && !skidBrakeEnabled) {
			isSkidding = false;
		}
	}

	/// <summary>
	/// Takes 15 speed units but not below baseSpeed: 60 becomes 45 and 30 becomes 25.
	/// </summary>
	private void hitRoadSide() {
		CameraController.instance.shakeCamera(this.currentSpeed);
		totalGasDuration = 0f;
		currentSpeed = Mathf.Max(baseSpeed, currentSpeed - 15f);
		soundController.playFromPool(AudioType.HIT);
	}

	/// <summary>
	/// BLINKING drives the flashing in Update and blocks the front-contact push and another realign
	/// until makeVulnerable.
	/// </summary>
	private void makeInvulnerable() {
		GameController.carStatus = CarStatus.BLINKING;
		turnStopsOff();
		colliderEnabled = false;
	}

	private void makeVulnerable() {
		// Re-enables the same body renderers that blinking toggles, skipping the light meshes by
		// name, so blinking always ends with the body visible.
		for(int i = 0, len = renderers.Length; i < len;i++) {
			if(renderers[i].gameObject.name != "light_ground" && renderers[i].gameObject.name != "far_lights" && renderers[i].gameObject.name != "stop_left" && renderers[i].gameObject.name != "stop_right" && renderers[i].gameObject.name != "stop_middle") {
				renderers[i].enabled = true;
			}
		}
		turnStopsOn();
		colliderEnabled = true;
		currentBlinkDuration = 0f;
		totalBlinkDuration = 0f;
		GameController.carStatus = CarStatus.NORMAL;
	}

	private void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position + new Vector3(0f, 0.75f, 0f), new Vector3(halfWidth * 2f, 1.5f, halfLength * 2f));
	}

	/// <summary>
	/// Both the sound and the particles play only when the quality level is above 0.
	/// </summary>
	private void playMuzzle() {
		if(DataController.instance.qualityLevel > 0) {
			soundController.playFromPool(AudioType.MUZZLE);
			for(int i = 0; i < muzzleParticleSystems.Length; i++) {
				muzzleParticleSystems[i].Play();
			}
		}
	}
	
	/// <summary>
	/// The order matters: carTransform must be set before prepareSkids parents the trails to it,
	/// and soundController before the engine sound is set. Ends by telling GameController the car
	/// is ready.
	/// </summary>
	private void prepareForGame() {
		inGame = true;

		layerOfAI_BACK = LayerMask.NameToLayer("AI_BACK");
		layerOfAI_FRONT = LayerMask.NameToLayer("AI_FRONT");
		layerOfAI_LEFT = LayerMask.NameToLayer("AI_LEFT");
		layerOfAI_RIGHT = LayerMask.NameToLayer("AI_RIGHT");
		layerOfEXTRA_TIME = LayerMask.NameToLayer("EXTRA_TIME");
		layerOfEXTRA_TILECOLLIDER = LayerMask.NameToLayer("Tiles");

		carTransform = transform;

		hasExtraLife = carData.hasExtraLife;
		gameFlareController = GetComponent<GameFlareController>();
		currentStrafeSpeed = carData.upgradedHandling;
		soundController = SoundController.instance;

		// With halfWidth 1.1 the car centre may reach ±6.9.
		availableRoadWidth = roadWidth - halfWidth;

		shadowXOffset = shadowGameTransform.position.x - carTransform.position.x;

		if(shadowGarageTransform != null) {
			shadowGarageTransform.gameObject.SetActive(false);
			shadowGameTransform.gameObject.SetActive(true);	
		}


		soundController.setCarEngineSound(carData.engineSoundID);
		SoundController.instance.startCarEngineSound();
		renderers = GetComponentsInChildren<MeshRenderer>();
		prepareSkids();
		// Detached so that later moves by enterDarkZone and enterLightZone do not follow the car.
		lightProbeAnchor.parent = null;
		lightProbeAnchor.position = LevelController.instance.lightZoneTransform.position;
		// Replaces any inspector-set array with one particle system per muzzle container, each
		// made from muzzlePrefab.
		muzzleParticleSystems = new ParticleSystem[muzzleContainers.Length];
		for(int i = 0; i < muzzleContainers.Length; i++) {
			Transform muzzleContainer = muzzleContainers[i];
			GameObject muzzleGameObject = Instantiate(muzzlePrefab);
			muzzleGameObject.transform.parent = muzzleContainer;
			muzzleGameObject.transform.localPosition = Vector3.zero;
			muzzleParticleSystems[i] = muzzleGameObject.GetComponent<ParticleSystem>();
		}
		if(plateTransform != null) {
			Destroy(plateTransform.GetComponent<MeshCollider>());
		}
		if(gameFlareController != null) {
			gameFlareController.prepare();
		}
		
		GameController.instance.carReady();
	}

	private void prepareSkids() {
		// Expects container names that contain back_left and back_right; these provide the trail
		// and smoke that handleSkid uses, placed 0.2 behind the tire and parented to the car.
		foreach(Transform tireContainer in tireContainers) {
			if(tireContainer.name.Contains("back_left")) {
				GameObject skidLeftClone = Instantiate(skidMark);
				skidLeftClone.transform.parent = carTransform;
				skidLeftClone.transform.position = new Vector3(tireContainer.position.x, 0.02f, tireContainer.position.z - 0.2f);
				skidLeftTrail = skidLeftClone.GetComponent<TrailRenderer>();
				
				skidLeftSmoke = skidLeftClone.GetComponent<ParticleSystem>();
			}
			if(tireContainer.name.Contains("back_right")) {
				GameObject skidRightClone = Instantiate(skidMark);
				skidRightClone.transform.parent = carTransform;
				skidRightClone.transform.position = new Vector3(tireContainer.position.x, 0.02f, tireContainer.position.z - 0.2f);
				skidRightTrail = skidRightClone.GetComponent<TrailRenderer>();
				
				skidRightSmoke = skidRightClone.GetComponent<ParticleSystem>();
			}
		}
	}

	/// <summary>
	/// Used by Update when the car is nearly stopped: starts blinking, puts the car in front of the
	/// camera and returns speed, handling and gear to their start values.
	/// </summary>
	private void realignCar() {
		makeInvulnerable();
		realignPosition();
		currentSpeed = baseSpeed;
		currentStrafeSpeed = carData.upgradedHandling;
		currentGear = 1;
		turnStopsOff();
		soundController.startCarEngineSound();
	}

	private void realignPosition() {
		// Centres the car in x and sets z to the camera's z minus the camera setting's offsetZ.
		carTransform.position = new Vector3(0, 0, CameraController.instance.transform.position.z - CameraController.instance.currentCameraSettings.offsetZ);
	}

	/// <summary>
	/// Full reset for a new run, including the extra life, gas timers, steering and rotation.
	/// </summary>
	public void resetCar() {
		hasExtraLife = carData.hasExtraLife;
		carTransform.position = Vector3.zero;
		currentSpeed = baseSpeed;
		currentStrafeSpeed = carData.upgradedHandling;
		currentGear = 1;
		turnStopsOff();
		totalGasDuration = 0;
		maxGasDuration = 0;
		steeringAngle = 0f;
		carTransform.localEulerAngles = Vector3.zero;
		resetPosition();
		soundController.startCarEngineSound();
	}

	private void resetPosition() {
		carTransform.position = new Vector3(0f, 0f,0f);
	}

	/// <summary>
	/// Piecewise linear RPM by gear: in gear 3 at speed 90 it gives 70 × 15 + 1100 = 2150, and gear
	/// 1 runs from 0 at speed 25 to 2125 at 50; any other gear gives 0.
	/// </summary>
	private float rpmForSpeed() {
		if(currentGear == 1) {
			return 85f * (currentSpeed - speedAtGears[1]);
		} else if(currentGear == 2) {
			return 70f * (currentSpeed - speedAtGears[2]) + 400f;
		} else if(currentGear == 3) {
			return 70f * (currentSpeed - speedAtGears[3]) + 1100f;
		}else if(currentGear == 4) {
			return 70f * (currentSpeed - speedAtGears[4]) + 1600f;
		}else if(currentGear == 5) {
			return 70f * (currentSpeed - speedAtGears[5]) + 2000f;
		}else if(currentGear == 6) {
			return 70f * (currentSpeed - speedAtGears[6]) + 2400f;
		} else if(currentGear == 7) {
			return 70f * (currentSpeed - speedAtGears[7]) + 3150f;
		}
		return 0;
	}

	public void setColor(CarColor color) {
		if(this.GetComponent<Renderer>() == null) {
			return;
		}
		if(LevelController.instance != null) {
			// Renderer.material gives this renderer its own material instance, so the colour does
			// not reach other cars that share the material.
			GetComponent<Renderer>().material.color = LevelController.instance.adjustedColor(color.color);
		} else {
			GetComponent<Renderer>().material.color = color.color;
		}
	}

	public void setDecal(CarDecal decal) {
		if(this.GetComponent<Renderer>() == null) {
			return;
		}
		// A folder of "0" selects the plain body shader; any other value is parsed as an index
		// into CarSelect's decal textures.
		if(decal.folder == "0") {
			GetComponent<Renderer>().material.shader = bodyShader;
		} else {
			GetComponent<Renderer>().material.shader = bodyWithDecalShader;
			GetComponent<Renderer>().material.SetTexture("_DecalTex", CarSelect.Instance.Decals_cartexture[int.Parse(decal.folder)]);
		}

	}

	public void setPlate(string newPlate) {
		plate = newPlate;
		PlateRenderer.instance.changeText(plate);
	}

	/// <summary>
	/// Rebuilds the four tire models from CarSelect's prefab list, indexed by the tire's folder. A
	/// "lowpoly" folder is replaced with "0" in the passed object, so index 0 is used.
	/// </summary>
	public void setTires(CarTire tire) {

		if (this.GetComponent<Renderer>() == null) {
			return;
		}

		string folder;
		if(!tire.folder.Equals("lowpoly")) {
			folder = "Tires/" + tire.folder + "/model";
		} else {
			folder = "Tires/" + tire.folder + "/model_low";
			tire.folder = "0";
		}

		tires = new Transform[4];
		for(int i = 0; i < tireContainers.Length; i++) {
			Transform tireContainer = tireContainers[i];

			for(int j = tireContainer.childCount - 1; j >= 0; j--) {
				Destroy(tireContainer.GetChild(j).gameObject);
			}
			GameObject newModel = Instantiate(CarSelect.Instance.Tiers_Prefab[int.Parse(tire.folder)]);
			tires[i] = newModel.transform;
			newModel.transform.parent = tireContainer;
			// Scale follows the container's height relative to the car's y scale, so the tire fits
			// the wheel arch it sits in.
			newModel.transform.localScale = (tireContainer.position.y / (0.625996f * transform.localScale.y)) * 2 * Vector3.one;
			newModel.transform.localPosition = Vector3.zero;
			newModel.transform.localEulerAngles = Vector3.zero;
			newModel.GetComponent<Renderer>().useLightProbes = true;
			newModel.GetComponent<Renderer>().probeAnchor = lightProbeAnchor;
			// Each pass overwrites this, so the last tire's height is the one Update uses for all
			// four.
			originalTireHeight = newModel.transform.position.y;
		}
	}

	private void Start() {

		// Only the controller that the static instance resolves to prepares itself; any other copy
		// in the scene stays idle.
		if(!instance.Equals(this)) {
			return;
		}
		if(MenuController.menuState == MenuState.INGAME) {
			prepareForGame();
		}
	}

	private void stopCar() {
		currentSpeed = 0f;
	}

	public void turnStopsOff() {
		// Sets the value on the shared material, so every renderer using it changes; 0.5 is the
		// dim level and 1 the lit one.
		stopsRenderer.sharedMaterial.SetFloat(stopsFloatID,0.5f);

		if(inGame && gameFlareController != null) {
			gameFlareController.toggle(false);
		}  
	}

	public void turnStopsOn() {
		stopsRenderer.sharedMaterial.SetFloat(stopsFloatID,1f);

		if(inGame && gameFlareController != null) {
			gameFlareController.toggle(true);
		}
	}

	private void Update() {

		if(MenuController.menuState == MenuState.INGAME) {
			// A crashed car keeps moving at currentSpeed, which may be negative after a head-on
			// crash, without steering, clamping or gear logic.
			if(GameController.carStatus == CarStatus.CRASHED) {
				totalGasDuration = 0f;
				carTransform.Translate(new Vector3(0f, 0f, currentSpeed) * Time.deltaTime * speedFactor, Space.World);
			} else {
				if(InputController.isBrakePressed && GameController.gameStatus == GameStatus.INGAME) {
					totalGasDuration = 0f;

					currentSpeed -= cachedCarData.upgradedBraking * Time.deltaTime;

					
					// A small hit lets braking take speed below baseSpeed, which is how the
					// realign check under 10 can be reached.
					if(GameController.carStatus != CarStatus.SMALL_HIT) {
						currentSpeed = Mathf.Max(currentSpeed, baseSpeed);
					}
					
					if(currentSpeed >= baseSpeed + 1f) {
						xRotationSpeed = 1;
					} else {
						xRotationSpeed = 0f;
					}

					turnStopsOn();
				} else if(InputController.isGasPressed && GameController.gameStatus == GameStatus.INGAME) {
					totalGasDuration += Time.deltaTime;
					maxGasDuration = Mathf.Max(maxGasDuration, totalGasDuration);
					if(!isChangingGear) {
						turnStopsOff();

						// Gear divides the acceleration stat: with 20, gear 1 gains 20 a second,
						// gear 3 about 5.6 and gear 7 about 1.3.
						if(currentGear == 1) {
							currentSpeed += Time.deltaTime * cachedCarData.upgradedAcceleration;
						} else if(currentGear == 2) {
							currentSpeed += Time.deltaTime *  (cachedCarData.upgradedAcceleration / 1.9f);
						} else if(currentGear == 3) {
							currentSpeed += Time.deltaTime * (cachedCarData.upgradedAcceleration / 3.6f);
						} else if(currentGear == 4) {
							currentSpeed += Time.deltaTime * (cachedCarData.upgradedAcceleration / 6.4f);
						} else if(currentGear == 5) {
							currentSpeed += Time.deltaTime * (cachedCarData.upgradedAcceleration / 8f);
						} else if(currentGear == 6) {
							currentSpeed += Time.deltaTime * (cachedCarData.upgradedAcceleration / 11f);
						} else if(currentGear == 7) {
							currentSpeed += Time.deltaTime *  (cachedCarData.upgradedAcceleration / 15f);
						}

						if(currentSpeed >= cachedCarData.upgradedMaxSpeed) {
							currentSpeed = cachedCarData.upgradedMaxSpeed;
						}

						xRotationSpeed = -1;
					} else {
						xRotationSpeed = 0f;
					}
				} else {
					totalGasDuration = 0f;
					turnStopsOff();
					xRotationSpeed = 0f;
				}

				// Drag of 1.5 speed units a second above baseSpeed, paused during a gear change.
				if(currentSpeed > baseSpeed) {
					if(!isChangingGear) {
						currentSpeed -= 1.5f * Time.deltaTime;
					}
				}

				// The chain changes at most one gear per frame; upshifts start the RPM drop, and
				// some shifts fire the muzzle effect.
				if(currentGear == 1 && currentSpeed > 50f) {
					currentGear = 2;
					StartCoroutine(changeGear(900f));
				} else if(currentGear == 2 && currentSpeed > 75f) {
					currentGear = 3;
					StartCoroutine(changeGear(1200f));
					playMuzzle();
				} else if(currentGear == 3 && currentSpeed > 102f) {
					currentGear = 4;
					StartCoroutine(changeGear(1500f));
					playMuzzle();
				}else if(currentGear == 4 && currentSpeed > 130f) {
					currentGear = 5;
					StartCoroutine(changeGear(1800f));
					playMuzzle();
				} else if(currentGear == 5 && currentSpeed > 150f) {
					currentGear = 6;
					StartCoroutine(changeGear(2100f));
				} else if(currentGear == 6 && currentSpeed > 175f) {
					currentGear = 7;
					StartCoroutine(changeGear(2400f));
				} else if(currentGear == 7 && currentSpeed < 175f) {
					currentGear = 6;
					playMuzzle();
				} else if(currentGear == 6 && currentSpeed < 150f) {
					currentGear = 5;
					playMuzzle();
				} else if(currentGear == 5 && currentSpeed < 130f) {
					currentGear = 4;
				} else if(currentGear == 4 && currentSpeed < 102f) {
					currentGear = 3;
				} else if(currentGear == 3 && currentSpeed < 75f) {
					currentGear = 2;
					playMuzzle();
				} else if(currentGear == 2 && currentSpeed < 50) {
					currentGear = 1;
				}

				if(!isChangingGear) {
					currentRPM = rpmForSpeed();
				}

				if(GameController.gameStatus == GameStatus.INGAME) {
					steeringAngle = InputController.steeringAngle;
				}
				// Roll and yaw grow with speed through their factors; the roll is also scaled by
				// zRotationCameraMultiplier.
				zRotationSpeed = zRotationConstant + (currentSpeed * zRotationFactor);
				yRotationSpeed = yRotationConstant + (currentSpeed * yRotationFactor);
				zRotationAngle = steeringAngle * zRotationSpeed * zRotationCameraMultiplier;
				yRotationAngle = steeringAngle * yRotationSpeed;
				xRotationAngle = xRotationSpeed * xRotationFactor;
				targetRotation = Quaternion.Euler(xRotationAngle, yRotationAngle, zRotationAngle);
				// Eases toward the target at about ten times the frame time, so the body reaches a
				// new tilt over several frames.
				carTransform.rotation = Quaternion.Slerp(carTransform.rotation, targetRotation, Time.deltaTime * yanaYatmaSmooth);

				// Sideways motion uses the rotation's quaternion z component, not an angle, so the
				// slide follows how far the body has already rolled.
				carTransform.Translate(new Vector3(carTransform.rotation.z * currentStrafeSpeed * Time.deltaTime / zRotationCameraMultiplier, 0f, currentSpeed * Time.deltaTime * speedFactor), Space.World);
				shadowGameTransform.eulerAngles = new Vector3(0f, carTransform.eulerAngles.y, 0f);
				shadowGameTransform.position = new Vector3(shadowXOffset + carTransform.position.x, 0.01f, carTransform.position.z);

				checkRoadCollission();
				// Pitch rises with RPM: 1500 of 3000 gives 1.5 plus the car's pitch modifier.
				soundController.setCarEngineSoundPitch(((currentRPM / maxRPM) + 1f) + cachedCarData.enginePitchModifier);
				handleSkid();
				// In classic two-lane mode, time with x below -0.5 adds to the wrong-lane totals;
				// the current streak resets on return.
				if(ApplicationController.gameType == GameType.CLASSIC && ApplicationController.laneType == LaneType.TWOLANES) {
					if(carTransform.position.x < -0.5f) {
						GameController.currentOppositeLaneDuration += Time.deltaTime;
						GameController.finalWrongLaneDuration += Time.deltaTime;
					} else {
						GameController.currentOppositeLaneDuration = 0f;
					}
				}

				if(currentSpeed >= 100f) {
					GameController.finalHighspeedDuration += Time.deltaTime;
				}
				// Fixed at four tires and done only when the root has a Renderer, the same case in
				// which setTires fills the array.
				for(int i = 0; i < 4; i++) {
					if(this.GetComponent<Renderer>() != null) {
						tires[i].position = new Vector3(tireContainers[i].position.x, originalTireHeight, tireContainers[i].position.z);
					}
				}

			
				if(MenuController.menuState == MenuState.INGAME) {

					if(GameController.carStatus == CarStatus.BLINKING) {
						// Blinking flips the body renderers' visibility whenever more than
						// singleblinkDuration has gathered, leaving the light meshes alone, and
						// ends after invulnerableDuration.
						if(currentBlinkDuration > singleblinkDuration) {
							for(int i = renderers.Length - 1; i >= 0; i--) {
								if(renderers[i].gameObject.name != "light_ground" && renderers[i].gameObject.name != "far_lights" && renderers[i].gameObject.name != "stop_left" && renderers[i].gameObject.name != "stop_right" && renderers[i].gameObject.name != "stop_middle") {
									renderers[i].enabled = !renderers[i].enabled;
								}
							}
							currentBlinkDuration = 0f;
						}

						currentBlinkDuration += Time.deltaTime;
						totalBlinkDuration += Time.deltaTime;

						if(totalBlinkDuration >= invulnerableDuration) {
							makeVulnerable();
						}
					}

					// A car below speed 10 is put back on the road, unless the game is starting or
					// the car is crashed or blinking.
					if(currentSpeed < 10f && GameController.gameStatus != GameStatus.STARTING && GameController.carStatus != CarStatus.CRASHED && GameController.carStatus != CarStatus.BLINKING) {
						realignCar();
					}

					if(currentSpeed > 60f) {
						// Score grows with the cube of speed: 100 gives 60 points a second, 200
						// gives 480.
						GameController.score += (currentSpeed * currentSpeed * currentSpeed * 0.000001f) * Time.deltaTime * 60f;
					}
				}
			}
		}
		SpecailCar();
	}

	/// <summary>
	/// Runs only for cars without a Renderer on the root and turns the wheel objects directly by
	/// degrees per frame. Indexes 2 and 3 spin and ease their parents toward the steer yaw; index 1
	/// instead spins the parent of container 0.
	/// </summary>
	private void SpecailCar() {
		if(this.GetComponent<Renderer>() != null) {
			return;
		}

		float tCurrentLevel = currentSpeed / WheelcurrentLevel;

		if(MenuController.menuState == MenuState.INGAME) {
			for(int i = 1; i < 4; i++) {
				if(i > 1) {
					tireContainers[i].Rotate(new Vector3(1f, 0, 0), tCurrentLevel, Space.Self);
					tireContainers[i].parent.localRotation = Quaternion.Slerp(tireContainers[i].parent.localRotation, Quaternion.Euler(0f, yRotationAngle * WheelTurnLevel, 0f), Time.deltaTime * yanaYatmaSmooth);
				} else {
					tireContainers[0].parent.Rotate(new Vector3(1f, 0, 0), tCurrentLevel);
				}
			}
		}
	}

	/// <summary>
	/// Built once from the car data for model; a later change to model leaves the cached copy as it
	/// was.
	/// </summary>
	public CachedCarData cachedCarData {
		get {
			if(_cachedCarData == null) {
				CarData data = ApplicationController.getCarWithModel(model);
				_cachedCarData = new CachedCarData(data);
			}

			return _cachedCarData;
		}
	}

	public CarData carData {
		get {
			if(_carData == null) {
				_carData = ApplicationController.getCarWithModel(model);
			}
			return _carData;
		}
	}

	private static CarController _instance;
	/// <summary>
	/// Unity reports a destroyed object as null here, so after the cached car is destroyed the next
	/// access searches the scene again.
	/// </summary>
	public static CarController instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<CarController>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Plate text is stored per car model in DataController, not on this component.
	/// </summary>
	public string plate {
		get {
			return DataController.instance.getPlateForCar(model);
		}
		set {
			DataController.instance.setPlateForCar(model, value);
		}
	}

	/// <summary>
	/// The car's footprint in the x-z plane, from its centre minus the half sizes.
	/// </summary>
	public Rect rect {
		get {
			return new Rect(carTransform.position.x - halfWidth, carTransform.position.z - halfLength, halfWidth * 2f, halfLength * 2f);
		}
	}
}
