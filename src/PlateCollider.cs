/*
 * Reports a quick tap on the plate: a press in the car-select menu, with a listener attached,
 * starts a timer, and a release within 0.3 s fires plateClicked.
 */
using UnityEngine;

public class PlateCollider : MonoBehaviour 
{
	public delegate void plateClickedDelegate();

	public static event plateClickedDelegate plateClicked;

	private float clickStartedTime;

	void OnMouseDown()
	{
		Debug.Log ("PlateCollider OnMouseDown");

		if (MenuController.menuState == MenuState.CARSELECT && plateClicked != null)
		{
			clickStartedTime = Time.time;
		}
	}

	void OnMouseUp()
	{
		if (MenuController.menuState == MenuState.CARSELECT && plateClicked != null && Time.time-clickStartedTime < 0.3f)
		{
			plateClicked();
		}
	}
}
