/*
 * Runs one shared message popup with a title, a message and a pool of reusable buttons. Callers
 * call display first, then addButton for each choice. addButton moves a button from usableButtons
 * to activeButtons and wires its click to play a sound, hide the popup and run the caller's
 * action. hide returns every active button to the pool and strips its listeners, so a button never
 * keeps an earlier popup's action.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[Serializable]
public class PopupButton
{
	public GameObject gameObject;
	public Image buttonSprite;
	public Text buttonLabel;
	public ButtonDelegate buttonDelegate;
	public delegate void ButtonDelegate();
}

public class PopupController : MonoBehaviour 
{
	public Text titleLabel;
	public Sprite yellowSprite;
	public Sprite graySprite;

	public Text messageLabel;
	
	public List<PopupButton> usableButtons;
	public List<PopupButton> activeButtons;
	
	public Transform container;

	private static PopupController _instance;
    
	public static PopupController instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<PopupController>();
            }
            return _instance;
        }
    }
    
	public static bool isOpen
	{
		get
		{
			return instance.container.gameObject.activeSelf;
		}
	}
	
	public static void addButton(string text, UnityEngine.Events.UnityAction buttonDelegate, PopupButtonColor color)
	{
		// Takes the first free button; the pool must hold at least one, since indexing an empty
		// list throws.
		PopupButton popupButton = instance.usableButtons[0];
		instance.usableButtons.Remove(popupButton);
		instance.activeButtons.Add(popupButton);
		
		popupButton.buttonLabel.text = text;
		
		popupButton.gameObject.SetActive(true);
		popupButton.buttonSprite.GetComponent<Button>().onClick.AddListener(() =>
			{
            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
            hide();
				
            if (buttonDelegate != null)
            {
				buttonDelegate();
            }
        });
		
		if (color == PopupButtonColor.YELLOW)
		{
			popupButton.buttonSprite.sprite = instance.yellowSprite;
		}
		else
		{
			popupButton.buttonSprite.sprite = instance.graySprite;
		}
	}

    public void Freecoins()
    {
        DataController.instance.coins += 2500;
    }

    public void buttonCloseClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        hide();
    }
	
	public static void display(string title, string message)
	{
        // Clears any open popup and its buttons first, so buttons added after this call belong
        // only to the new popup.
        hide();

        instance.StartCoroutine(instance.displayDelayed(title, message));
	}
	
	public IEnumerator displayDelayed(string title, string message)
	{
		// The container opens at the end of the frame, after the synchronous addButton calls that
		// follow display.
		yield return new WaitForEndOfFrame();
		
		instance.container.gameObject.SetActive(true);
		
		if (instance.titleLabel != null)
		{
			instance.titleLabel.text = title;
		}
		instance.messageLabel.text = message;
		MenuSoundController.instance.playFromPool(AudioType.UI_POPUP);
    }

    public static void hide()
    {
        instance.container.gameObject.SetActive(false);

        foreach (PopupButton popupButton in instance.activeButtons)
        {
            popupButton.buttonSprite.GetComponent<Button>().onClick.RemoveAllListeners();
            popupButton.gameObject.SetActive(false);
			instance.usableButtons.Add(popupButton);
		}
        instance.activeButtons.Clear();
    }
}
