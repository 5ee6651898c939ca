/*
 * A garage paint option: a color whose item type is "color".
 */
using System;
using UnityEngine;

[Serializable]
public class CarColor : GarageItem {
	public Color color;

	public override string type {
		get {
			return "color";
		}
	}
}
