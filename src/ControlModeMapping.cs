/*
 * Serializable link from a control mode id to its root object, gas and brake images, and
 * slow-motion objects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class	ControlModeMapping
{
	public	string	id;
	public	ControlMode controlMode;
	public	GameObject rootGO;
	public	AccelerationMode accelerationMode;
	public Image	gasSprite;
	public Image	brakeSprite;
	public	GameObject	slowMotionBGGO;
	public	GameObject	slowMotionFGGO;

	/// <summary>
	/// Not serialized, so it stays null until code assigns it.
	/// </summary>
	[NonSerialized]
	public	Image	slowMotionFGImage;
	
	public	GameObject	slowMotionClickArea;
}
