/*
 * Places time-attack extra-time strips ahead of the camera by recycling a fixed pool round-robin.
 * Update places one strip when the camera nears nextExtraTimeStartingZ and moves that mark
 * forward; resetExtraTimes parks every strip and puts the mark back to 100.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtraTimeController : MonoBehaviour {

    public List<ExtraTime> extraTimes;
    public float[] lanePositions;
    static ExtraTimeController _instance;
    float nextExtraTimeStartingZ = 100;

    void putExtraTimeAtZ(float startingZ, float length)
    {
        var extraTime = extraTimes[0];
        extraTime.carController = CarController.instance;

        if (!extraTime.enabled) extraTime.enabled = true;

        // Moving the front entry to the back makes the oldest strip the next one reused.
        extraTimes.RemoveAt(0);
        extraTimes.Add(extraTime);
        // Integer Random.Range excludes 4, so lanes 0–3 are picked and lanePositions needs at
        // least four entries.
        extraTime.transform.position = new Vector3(lanePositions[Random.Range(0, 4)], 0.02f, startingZ);
        extraTime.changeSize(length);
    }

    public void resetExtraTimes()
    {
        nextExtraTimeStartingZ = 100;
        foreach (var extraTime in extraTimes)
        {
            extraTime.transform.position = new Vector3(0, 0, -2000);
            // Resizing at the parked position rebuilds each rect far behind the car.
            extraTime.changeSize(extraTime.length);
        }
    }

	void Update () {
        if (CameraController.instance.cameraFarLimit + 10 > nextExtraTimeStartingZ)
        {
            float length = Random.Range(5.0f, 100.0f);
            putExtraTimeAtZ(nextExtraTimeStartingZ, length);
            // Next 100, length 40 and gap 200 give a next start of 340; at most one strip is
            // placed per frame.
            nextExtraTimeStartingZ += (length + Random.Range(100.0f,500.0f));
        }
	}

    public static ExtraTimeController instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<ExtraTimeController>(); ;
            return _instance;
        }
    }
}
