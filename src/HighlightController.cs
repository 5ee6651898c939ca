/*
 * The highlight popup of the main menu: open while its container is active, closed by hide.
 */
using UnityEngine;

public class HighlightController : MonoBehaviour
{
	public GameObject container;

	private static HighlightController _instance;

	public static HighlightController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<HighlightController>();
			}
			return _instance;
		}
	}

	public static bool isOpen
	{
		get
		{
			return instance.container.activeSelf;
		}
	}

	public void hide()
	{
		container.SetActive(false);
	}
}
