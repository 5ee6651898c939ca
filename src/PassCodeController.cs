/*
 * Drives the pass-code screen, which has one half for showing a code to give a friend and one half
 * for entering a friend's code. Static display refreshes the key icons, hides the entry half once
 * three codes are held, and opens the container a frame later. Button handlers swap the
 * description, button, wait and key objects inside each half. A typed code is checked for length
 * and against the player's own code before the wait object shows and the check coroutine runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PassCodeController : MonoBehaviour 
{
	public GameObject container;

	public GameObject forFriendDescription;
	public GameObject forFriendButton;

	public GameObject forFriendKey;
	public GameObject forFriendKeyWait;
	public GameObject forFriendKeyLabel;
	public GameObject forFriendKeyCode;

	public GameObject forSelfGroupGO;
	public GameObject forSelfDescription;
	public GameObject forSelfButton;

	public GameObject forSelfKey;
	public GameObject forSelfKeyInput;
	public GameObject forSelfKeyButton;
	public GameObject forSelfKeyWait;

	public InputField keyInput;

	public Image[] keyOn;
	
	private static PassCodeController _instance;

	public static string codeForFriend;

	/// <summary>
	/// Searches the scene on first access and caches the result; later calls reuse the cached
	/// object.
	/// </summary>
	public static PassCodeController instance
	{
		get
		{
			if (_instance == null) 
			{
				_instance = FindObjectOfType<PassCodeController>();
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

    public void buttonCloseClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        this.hide();
    }

	public void buttonEnterKeyClicked()
	{
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        forSelfButton.SetActive(false);
		forSelfDescription.SetActive(false);
		forSelfKey.SetActive(true);
	}
	
	public void buttonGenerateClicked()
	{
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        forFriendButton.SetActive(false);
		forFriendDescription.SetActive(false);
		forFriendKey.SetActive(true);
		
		// A cached code is shown at once; with none, the label and code stay hidden behind the
		// wait object while the coroutine runs.
		if (codeForFriend != null)
		{
			forFriendKeyCode.GetComponent<Text>().text = codeForFriend;
			forFriendKeyCode.SetActive(true);
			forFriendKeyLabel.SetActive(true);
			forFriendKeyWait.SetActive(false);
		}
		else
		{
			forFriendKeyCode.SetActive(false);
			forFriendKeyLabel.SetActive(false);
			forFriendKeyWait.SetActive(true);

			StartCoroutine(getCodeFromWeb());
		}
	}
	
	public void buttonSubmitKeyClicked()
	{
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        // Codes must be exactly six characters, and the player's own generated code is refused;
        // each case shows an error popup with a single OK button that only closes it.
        if (keyInput.text.Length != 6)
        {
            PopupController.display(ScriptLocalization.error, ScriptLocalization.freecarlength);
            PopupController.addButton(ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
        }
        else if (keyInput.text.Equals(codeForFriend))
        {
            PopupController.display(ScriptLocalization.error, ScriptLocalization.freecaraskfriend);
            PopupController.addButton(ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
        }
        else
        {
            forSelfKeyButton.SetActive(false);
            forSelfKeyInput.SetActive(false);
            forSelfKeyWait.SetActive(true);

            StartCoroutine(checkCodeFromWeb(keyInput.text));
        }
	}

    IEnumerator checkCodeFromWeb(string key)
    {
        yield return null;
    }
		
	public static void display()
	{
		instance.updateKeyCount();
		
		// Three or more stored codes hide the whole entry group.
		if (DataController.instance.codes >= 3)
		{
			instance.forSelfGroupGO.SetActive(false);
		}

		instance.StartCoroutine(instance.displayDelayed());
	}

	public IEnumerator displayDelayed()
	{
		// Defers opening the container to the end of the current frame.
		yield return new WaitForEndOfFrame();

		container.SetActive(true);
	}
	
	IEnumerator getCodeFromWeb()
	{

        yield return null;

    }
	
	public void hide()
	{
		container.SetActive(false);
	}
	
	public void updateKeyCount()
	{
		StartCoroutine(updateKeyCountAnimation());
	}
	
	/// <summary>
	/// Fills the first codes icons one after another, each over 0.3 s, while each shrinks from
	/// double size to normal; for example, icon 2 starts at 0.6 s and is full at 0.9 s. The loop
	/// runs for 0.3 s times the number of icons, then snaps the filled icons to their end state.
	/// Mathf.Lerp and Vector3.Lerp clamp t to 0..1, so icons that have not started stay empty at
	/// double size. The codes count must not exceed keyOn.Length.
	/// </summary>
	IEnumerator updateKeyCountAnimation()
	{
		float startTime = Time.time;
		float duration = 0.3f;
		float endTime = startTime+duration*keyOn.Length;
		int codeCount = DataController.instance.codes;
		
		while (Time.time <= endTime)
		{
			for (int i=0; i<codeCount; i++)
			{
				keyOn[i].fillAmount = Mathf.Lerp(0, 1, (Time.time-startTime-(i*duration))/duration);
				keyOn[i].rectTransform.localScale = Vector3.Lerp(Vector3.one*2, Vector3.one, (Time.time-startTime-(i*duration))/duration);
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		for (int i=0; i<codeCount; i++)
		{
			keyOn[i].fillAmount = (codeCount <= i) ? 0 : 1;
			keyOn[i].rectTransform.localScale = Vector3.one;
		}
	}
}
