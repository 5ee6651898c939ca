/*
 * A two-state UI toggle: a pointer click flips isChecked, which updates the visuals and notifies
 * listeners only when the value really changes. It runs in edit mode, so inspector edits move the
 * visuals as well.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class Checkbox : MonoBehaviour, IPointerClickHandler
{
	// properties:
	[SerializeField]
	private bool                _isChecked;
	[Serializable]
	public class CheckBoxEvent : UnityEvent<bool> { }

	// references:
	public CheckBoxEvent
	eventListener;
	
	public RectTransform
	toggleTransform;
	
	public bool
	isNewStyle;
	
	public RectTransform
	onTransform;
	
	public RectTransform
	offTransform;
	
	public	bool	isChecked
	{
		get
		{
			return _isChecked;
		}
		set
		{
			// Assigning the current value does nothing, so listeners fire once per real change and
			// never for repeated sets.
			if (this._isChecked != value)
			{
				this._isChecked = value;
				this.updateTogglePosition();
				this.eventListener.Invoke(value);
			}
		}
	}

	public void	OnPointerClick(PointerEventData eventData)
	{
		this.isChecked = !this.isChecked;
	}
	
	private
	void OnValidate()
	{
		// Runs on inspector edits and changes only the visuals; eventListener is not invoked,
		// because the field was set directly.
		this.updateTogglePosition();
	}
	
	private
	void Update()
	{
	}
	
	private
	void updateTogglePosition()
	{
		// The new style shows one of two objects. The old style moves one knob to x = 18 when
		// checked and x = -18 when not. A missing reference makes it return with no change.
		if (this.isNewStyle)
		{
			if (this.onTransform == null || this.offTransform == null)
			{
				return;
			}
			if (this.isChecked)
			{
				this.onTransform.gameObject.SetActive(true);
				this.offTransform.gameObject.SetActive(false);
			}
			else
			{
				this.onTransform.gameObject.SetActive(false);
				this.offTransform.gameObject.SetActive(true);
			}
		}
		else
		{
			if (this.toggleTransform == null)
			{
				return;
			}
			if (this.isChecked)
			{
				this.toggleTransform.localPosition = new Vector2(18, 0);
			}
			else
			{
				this.toggleTransform.localPosition = new Vector2(-18, 0);
			}
		}
	}
}
