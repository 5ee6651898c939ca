/*
 * Loops a fixed row of items over a longer list under a scrolling content. The items are its children,
 * itemSize apart along x. Each frame, an item that has scrolled more than half the row away from the
 * row's centre moves to the other end, as long as the entry it would show lies below maxIndex,
 * and onInitializeItem is told which entry it now shows.
 */
using UnityEngine;

public class GridAndLoop : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject item, int index, int realIndex);

	public float itemSize = 200f;
	public int maxIndex;
	public OnInitializeItem onInitializeItem;

	void LateUpdate()
	{
		int count = transform.childCount;
		float extent = itemSize * count;
		float centre = (extent - itemSize) / 2f;
		float scroll = ((RectTransform)transform).anchoredPosition.x;

		for (int i = 0; i < count; i++)
		{
			Transform item = transform.GetChild(i);
			Vector3 position = item.localPosition;
			float distance = scroll + position.x - centre;
			float shift = 0f;
			if (distance < -extent / 2f)
			{
				shift = extent;
			}
			else if (distance > extent / 2f)
			{
				shift = -extent;
			}
			if (shift == 0f)
			{
				continue;
			}

			int realIndex = Mathf.RoundToInt((position.x + shift) / itemSize);
			if (realIndex < 0 || realIndex >= maxIndex)
			{
				continue;
			}
			item.localPosition = new Vector3(position.x + shift, position.y, position.z);
			if (onInitializeItem != null)
			{
				onInitializeItem(item.gameObject, i, realIndex);
			}
		}
	}
}
