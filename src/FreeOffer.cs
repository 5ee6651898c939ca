/*
 * Serializable set of UI references for one free-offer entry: label, icon, coin and completion
 * markers, background, button and tick.
 */
using UnityEngine;
using UnityEngine.UI;



[System.Serializable]
public class FreeOffer
{
	public Text descriptionLabel;
	public RawImage gameIconTexture;
	public GameObject containerGO;
	public GameObject coinIconGO;
	public GameObject coinLabelGO;
	public GameObject completeLabelGO;
	public Image backgroundSprite;
	public GameObject buttonGO;
	public GameObject bigTickGO;

}
