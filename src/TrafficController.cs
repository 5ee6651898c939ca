/*
 * Spawns and recycles AI traffic cars around the player's car. Each AI is a child of this object
 * and sits in one of two lists: usableAI holds parked cars and activeAI holds cars on the road.
 * While in game, Update puts a random parked car in a random lane 145 to 160 units ahead, provided
 * the spot is clear and the cap allows it. resetTraffic parks every car and sets the speed range
 * from the player's upgraded top speed. The query methods let AI cars find other cars in their
 * lane.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TrafficController : MonoBehaviour {

    private static TrafficController _instance;
    private CarController carController;
    private float maxSpeed;
    private float minSpeed;
    private float nextAISpawnTime;

    public int maxAICount = 5;
    public float AISpawnInterval = 0.4f;

    private float maxSpawnDistance = 160f;
    private float minSpawnDistance = 145f;

    /// <summary>
    /// Each AI is in exactly one of these lists; placeCar and makeReusable move it between them.
    /// </summary>
    public List<AIController> activeAI;
    public List<AIController> usableAI;

    /// <summary>
    /// The world x position of each lane. Update picks lanes 0 to 3, so at least four entries are
    /// needed.
    /// </summary>
    public float[] lanePositions;


    public static TrafficController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<TrafficController>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Builds a z window around a reference car. The window ends end units past its front and
    /// begins begin units past its front, or that far behind its back when begin is negative. For
    /// example, firstCarZ 100, frontLength 3, halfLength 2, begin -5 and end 20 give 93 to 123.
    /// Cars whose extent overlaps the window qualify, and the one with the smallest back wins.
    /// </summary>
    public AIController getAICarInArea(int laneIndex, float firstCarZ, float frontLength, float halfLength, float begin, float end) {
        float frontDistance = firstCarZ + frontLength;
        float backDistance = firstCarZ - halfLength;

        float endPosition = frontDistance + end;
        float beginPosition = 0f;
        if (begin < 0) {
            beginPosition = backDistance + begin;
        } else {
            beginPosition = frontDistance + begin;
        }

        float nearestCarZ = -1;
        int nearestCarIndex = -1;

        float carZ = 0f;
        float carFront = 0f;
        float carBack = 0f;

        for (int i = 0; i < activeAI.Count; i++) {
            if (activeAI[i].currentLaneIndex == laneIndex) {
                carZ = activeAI[i].transform.position.z;
                carFront = carZ + activeAI[i].halfLength;
                carBack = carZ - activeAI[i].halfLength;

                if (beginPosition <= carFront && endPosition >= carBack) {
                    if (nearestCarIndex == -1 || carBack < nearestCarZ) {
                        nearestCarZ = carBack;
                        nearestCarIndex = i;
                    }
                }
            }
        }

        if (nearestCarIndex >= 0) {
            return activeAI[nearestCarIndex];
        }

        return null;
    }

    /// <summary>
    /// Returns the nearest car in the same lane in this car's direction of travel: greater z for
    /// same-direction cars, smaller z for oncoming ones. The strict comparisons skip the car
    /// itself, and cars 10000 or more away are ignored.
    /// </summary>
    public AIController getNextCar(AIController thisCar) {
        int laneIndex = thisCar.currentLaneIndex;
        float carZ = thisCar.aiTransform.position.z;
        float difference = 10000f;
        int carIndex = -1;

        float otherCarZ = 0f;

        for (int i = 0; i < activeAI.Count; i++) {
            if (activeAI[i].currentLaneIndex == laneIndex) {
                otherCarZ = activeAI[i].aiTransform.position.z;
                if (thisCar.isSameDirection) {
                    if (otherCarZ > carZ) {
                        if (otherCarZ - carZ < difference) {
                            difference = otherCarZ - carZ;
                            carIndex = i;
                        }
                    }
                } else {
                    if (otherCarZ < carZ) {
                        if (carZ - otherCarZ < difference) {
                            difference = carZ - otherCarZ;
                            carIndex = i;
                        }
                    }
                }
            }
        }

        if (carIndex != -1) {
            return activeAI[carIndex];
        }

        return null;
    }

    /// <summary>
    /// Raises the cap by one every 25 seconds and drops it back to 6 after 14; for example, 14
    /// becomes 15 and is then set to 6.
    /// </summary>
    private IEnumerator increaseMaxAICount() {
        while (true) {
            yield return new WaitForSeconds(25);

            maxAICount++;

            if (maxAICount > 14) {
                maxAICount = 6;
            }
        }
    }

    /// <summary>
    /// Rejects a spot when the new car's extent, widened by 15 units on each side, overlaps a car
    /// in the same lane. For example, a new car at 200 spanning 198 to 202 passes against a car
    /// spanning 218 to 222 but is rejected against one spanning 213 to 217.
    /// </summary>
    private bool isPositionSuitable(int laneIndex, float positionZ, AIController ai) {
        float newCarFront = 0f;
        float newCarBack = 0f;
        
        if(laneIndex < 2 && ApplicationController.laneType == LaneType.TWOLANES) {
            newCarFront = positionZ + ai.halfLength;
            newCarBack = positionZ - ai.halfLength;
        } else {
            newCarFront = positionZ + ai.halfLength;
            newCarBack = positionZ - ai.halfLength;
        }

        for (int i = 0; i < activeAI.Count; i++) {
            if (activeAI[i].currentLaneIndex == laneIndex) {
                float otherCarZ = activeAI[i].transform.position.z;
                float otherCarFront = 0f;
                float otherCarBack = 0f;

                if (laneIndex < 2 && ApplicationController.laneType == LaneType.TWOLANES) {
                    otherCarFront = otherCarZ + activeAI[i].halfLength;
                    otherCarBack = otherCarZ - activeAI[i].halfLength;
                } else {
                    otherCarFront = otherCarZ + activeAI[i].halfLength;
                    otherCarBack = otherCarZ - activeAI[i].halfLength;
                }

                if (newCarBack <= otherCarFront + 15f && newCarFront >= otherCarBack - 15f) {
                    return false;
                }
            }
        }

        return true;
    }

    public void makeReusable(AIController ai) {
        ai.transform.position = new Vector3(0f, 0f, -200f);
        ai.isActive = false;

        activeAI.Remove(ai);
        usableAI.Add(ai);
    }

    /// <summary>
    /// In two-lane mode, lanes 0 and 1 carry oncoming traffic, clamped to speeds 25 to 33 and never
    /// switching lanes. Other lanes travel with the player and get a one-in-five lane-switch chance
    /// when canSwitchLane is set.
    /// </summary>
    private void placeCar(AIController ai, int laneIndex, float speed, float distance) {
        usableAI.Remove(ai);
        activeAI.Add(ai);

        ai.currentLaneIndex = laneIndex;
        ai.transform.position = new Vector3(lanePositions[laneIndex], 0, carController.transform.position.z + distance);
        if (ApplicationController.laneType == LaneType.TWOLANES && laneIndex < 2) {
            ai.willSwitchLane = false;
            ai.setSameDirection(false);
            ai.speed = Mathf.Clamp(speed, 25f, 33f);
        } else {
            ai.speed = speed;
            ai.setSameDirection(true);

            if (ai.canSwitchLane && Random.Range(0, 5) == 0) {
                ai.willSwitchLane = true;
            } else {
                ai.willSwitchLane = false;
            }
        }

        resetAI(ai);
        ai.isActive = true;
    }

    private void resetAI(AIController ai) {
        ai.didSwitchLane = false;
        ai.isCrashed = false;
        ai.yRotation = 0;
        ai.currentBlinkDuration = 0f;
        ai.totalBlinkDuration = 0f;
        ai.canGiveScore = true;

        if (ai.renderers != null) {
            for(int i =0, count = ai.renderers.Length; i < count; i ++) {
                ai.renderers[i].enabled = true;
            }

            ai.switchStops(false);
            ai.switchSignals(false);
        }
    }

    public void resetTraffic() {
        // Iterates backwards because makeReusable removes each car from activeAI.
        for (int i = activeAI.Count - 1; i >= 0; i--) {
            makeReusable(activeAI[i]);
        }

        nextAISpawnTime = 0f;

        // For example, upgradedMaxSpeed 200 with freeModeSpeed 1 gives speeds 150 to 190 in free
        // ride. Other modes give 50 to 90 for the same car and reset the cap to 5.
        if (ApplicationController.gameType == GameType.FREE_RIDE) {
            minSpeed = carController.cachedCarData.upgradedMaxSpeed * (GameController.instance.freeModeSpeed * 0.4f + 0.6f) - 50f;
            maxSpeed = carController.cachedCarData.upgradedMaxSpeed * (GameController.instance.freeModeSpeed * 0.4f + 0.6f) - 10f;
        } else {
            maxAICount = 5;
            minSpeed = 10f + carController.cachedCarData.upgradedMaxSpeed / 5f;
            maxSpeed = 50f + carController.cachedCarData.upgradedMaxSpeed / 5f;
        }
    }

    private void Start() {
        carController = CarController.instance;

        if (ApplicationController.gameType != GameType.FREE_RIDE) {
            StartCoroutine(increaseMaxAICount());
        }

        // Every child must carry an AIController. Each one is registered as usable and set up
        // before the first reset.
        for (int i = 0; i < transform.childCount; i++) {
            AIController ai = transform.GetChild(i).GetComponent<AIController>();

            usableAI.Add(ai);
            ai.trafficController = this;
            ai.Setup();
        }

        resetTraffic();
    }

    /// <summary>
    /// At most one car is placed per frame. A rejected spot leaves nextAISpawnTime unchanged, so a
    /// new random lane and distance are tried on the next frame. usableAI must not be empty when a
    /// spawn is attempted.
    /// </summary>
    private void Update() {
        if (GameController.gameStatus == GameStatus.INGAME) {
            if (activeAI.Count < maxAICount) {
                if (Time.time > nextAISpawnTime) {
                    int laneIndex = Random.Range(0, 4);
                    int aiIndex = Random.Range(0, usableAI.Count);
                    float distance = Random.Range(minSpawnDistance, maxSpawnDistance);
                    if (isPositionSuitable(laneIndex, carController.transform.position.z + distance, usableAI[aiIndex])) {
                        nextAISpawnTime = Time.time + AISpawnInterval;
                        placeCar(usableAI[aiIndex], laneIndex, Random.Range(minSpeed, maxSpeed), distance);
                    }
                }
            }
        }
    }
}
