/*
 * Builds a drop-down from a list of option strings. Init clones a hidden item template once per
 * option under list/contents. A click on the box moves its backdrop and list under the nearest
 * Canvas and shows them. A click on an option calls optionSelected on its box, which closes the
 * list, updates value and label, and raises eventListener only when the choice changed. setValue
 * selects an option from code, and SelectBoxContents resizes the list to fit its contents, capped
 * at maxHeight.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public delegate void SelectBoxTapHandler(SelectBox selectBox);

public class SelectBox : MonoBehaviour, IPointerClickHandler
{
	private RectTransform bg;
	public SelectBoxOption currentOption;
	public List<string> options;
	public string localizationPrefix;
	public float maxHeight;
	public string value;
	
	private bool isOpen;
	private Text label;
	private GameObject list;
	private RectTransform listContents;
	public GameObject listItem;
	private List<SelectBoxOption> selectBoxOptions = new List<SelectBoxOption>();
	
	[Serializable]
	public class SelectBoxEvent : UnityEvent<String> { }
	
	public SelectBoxEvent eventListener;
	
	private void Awake()
	{
		Init();
	}
	
	public void close()
	{
		isOpen = false;
		list.SetActive(false);
		bg.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Climbs from this object's parent until a transform carries a Canvas, so the box must sit
	/// under a Canvas.
	/// </summary>
	private Transform findCanvasParent()
	{
        Transform t = transform;
		
		do {
			t = t.parent;
		}
		while(t.GetComponent<Canvas>() == null);
		
		return t;
	}
	
	private void Init()
	{
		// label doubles as the already-initialised flag, so Awake and later setValue calls build
		// the options only once.
		if (label == null)
		{
			label = transform.FindChild("label").GetComponent<Text>();
			bg = transform.FindChild("bg").GetComponent<RectTransform>();
			list = transform.FindChild("list").gameObject;
			listContents = transform.Find("list/contents").GetComponent<RectTransform>();
			listItem = transform.Find("list/contents/item").gameObject;
			listItem.SetActive(false);
			
			foreach (string optionValue in options)
			{
				GameObject selectBoxOption = Instantiate(listItem);
				
				if (localizationPrefix.Equals(string.Empty))
				{
					selectBoxOption.GetComponent<Text>().text = optionValue;
				}
				else
				{
					selectBoxOption.GetComponent<Text>().text = optionValue;
				}
				
				selectBoxOption.transform.SetParent(listContents, false);
				selectBoxOption.GetComponent<SelectBoxOption>().parentSelectBox = this;
				selectBoxOption.GetComponent<SelectBoxOption>().value = optionValue;

				// The option that matches the starting value becomes current, so picking it again
				// later raises no event.
				if (optionValue == value)
					currentOption = selectBoxOption.GetComponent<SelectBoxOption>();

                selectBoxOption.SetActive(true);

                selectBoxOptions.Add(selectBoxOption.GetComponent<SelectBoxOption>());
            }
			
			if (!localizationPrefix.Equals(string.Empty))
            {
            }
			
			list.SetActive(false);
		}
		
    }
	
	void OnDisable()
	{
	}
	
	void OnEnable()
	{
	}
	
	private void OnLocalize()
	{
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		if (isOpen)
		{
			close();
		}
		else
		{
			// Reparenting the backdrop and list to the canvas while keeping world position lets
			// them draw over sibling UI, and the backdrop is stretched across the canvas; both
			// stay there after close, so later opens reparent to the same canvas.
			bg.SetParent(findCanvasParent(), true);
			bg.anchorMin = new Vector2(0, 0);
			bg.anchorMax = new Vector2(1, 1);
			bg.offsetMin = new Vector2(0, 0);
			bg.offsetMax = new Vector2(1, 1);
			
			list.GetComponent<RectTransform>().SetParent(findCanvasParent(), true);
			
			isOpen = true;
			list.SetActive(true);
			
			bg.gameObject.SetActive(true);
		}
	}
	
	public void optionSelected(SelectBoxOption selectedOption)
	{
		if (isOpen)
		{
			close();
		}
		
		// An unchanged choice skips the event; when nothing is current, the first pick always
		// counts.
		if (currentOption == null || currentOption.value != selectedOption.value)
		{
			value = selectedOption.value;
			
			if (localizationPrefix.Equals(string.Empty))
			{
				label.text = selectedOption.value;
			}
			else
			{	
				label.text = selectedOption.GetComponent<Text>().text; 
			}
			
			eventListener.Invoke(selectedOption.value);
			currentOption = selectedOption;
		}
	}
	
	public void resizeContents()
	{
		if (list != null && list.GetComponent<RectTransform>() != null && listContents != null)
		{
			// The list's height follows its contents up to maxHeight; e.g. contents 600 high with
			// maxHeight 400 give a list 400 high.
			list.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Min(listContents.rect.height, maxHeight));
		}
	}
	
	public void setValue(string newValue)
	{
		Init ();

		// A value that matches no option leaves the selection unchanged.
		for (int i=0; i<selectBoxOptions.Count; i++)
		{
			if (selectBoxOptions[i].value == newValue)
			{
				optionSelected(selectBoxOptions[i]);
				break;
			}
		}
	}
}

public class SelectBoxContents : UIBehaviour
{
	public SelectBox parentSelectBox;
	
	protected override void OnRectTransformDimensionsChange()
	{
		parentSelectBox.resizeContents();
	}
}

public class SelectBoxOption : MonoBehaviour, IPointerClickHandler
{
	public SelectBox parentSelectBox;
	public string value;
	
	public void OnPointerClick(PointerEventData data)
	{
		parentSelectBox.optionSelected(this);
	}
}
