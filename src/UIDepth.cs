/*
 * On start, applies order as a sorting order. UI objects get a Canvas, added if missing, that
 * overrides inherited sorting; other objects set order on every child renderer.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour
{
	public int order = 0;
	public bool isUI = true;

	void Start()
	{
		if (isUI)
		{
			Canvas can = GetComponent<Canvas>();
			if (can == null)
			{
				can = gameObject.AddComponent<Canvas>();
			}
			can.overrideSorting = true;
			can.sortingOrder = order;
		}
		else
		{
			Renderer[] childRenderers = GetComponentsInChildren<Renderer>();
			foreach (Renderer childRenderer in childRenderers)
			{
				childRenderer.sortingOrder = order;
			}
		}
	}
}
