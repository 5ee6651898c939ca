/*
 * Shows the pause panel with the run's results so far: score, distance in kilometres, near passes,
 * and seconds spent at high speed and in the wrong lane. display closes the banner, sets the
 * static isOpen flag, and hides the wrong-lane row when the lane type is ONE_WAY; hide clears the
 * flag and the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseController : MonoBehaviour 
{
	public GameObject container;

    public GameObject wrongLaneRowGO;

    public Text scorePointsLabel;
    public Text distancePointsLabel;
    public Text nearpassPointsLabel;
    public Text highspeedPointsLabel;
    public Text wronglanePointsLabel;

    public static bool isOpen;

    /// <summary>
    /// Falls back to a scene search when accessed before Start has set the instance.
    /// </summary>
    public static PauseController instance 
	{
		get
		{
			if (_instance == null) 
			{
				_instance = FindObjectOfType<PauseController>();
			}
			return _instance;
		}
	}
	
	private static PauseController _instance;
	
	public void display()
	{
        RiseSdk.Instance.CloseBanner();
        isOpen = true;
		if (ApplicationController.laneType == LaneType.ONE_WAY)
		{
            wrongLaneRowGO.SetActive(false);
		}
		else 
		{
            wrongLaneRowGO.SetActive(true);
        }

        // N0 adds group separators and no decimals, e.g. 12345 becomes 12,345 under an English
        // culture.
        scorePointsLabel.text = GameController.getFinalScore().ToString("N0");
        distancePointsLabel.text = GameController.getFinalDistance().ToString("0.0")+" KM";
        nearpassPointsLabel.text = GameController.getFinalNearPass().ToString("0");
        highspeedPointsLabel.text = GameController.getFinalHighSpeed()+" "+ScriptLocalization.seconds;
        wronglanePointsLabel.text = GameController.getFinalWrongLane()+" "+ ScriptLocalization.seconds;

        container.SetActive(true);
        base.gameObject.SetActive(true);
	}

    public void hide()
	{
        isOpen = false;
		container.SetActive(false);
	}

    void Start()
    {
        _instance = this;
    }

}
