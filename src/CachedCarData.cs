/*
 * Holds a snapshot of a CarData's garage and upgrade values: the constructor reads each field of
 * the given object once, and nothing here writes back to it.
 */
using UnityEngine;

public class CachedCarData {
	public CarColor[] availableColors;
	public CarDecal[] availableDecals;
	public CarTire[] availableTires;
	public bool hasExtraLife;
	public float upgradedMaxSpeed;
	public float upgradedBraking;
	public float upgradedHandling;
	public float upgradedAcceleration;
	public int engineSoundID;
	public float enginePitchModifier;
	public CarColor lastSelectedColor;
	public CarDecal lastSelectedDecal;
	public CarTire lastSelectedTire;
	public CarTire lowPolyTires;

	/// <summary>
	/// orgData must not be null, since every field is read from it; arrays and last selections are
	/// assigned as given, not rebuilt.
	/// </summary>
	public CachedCarData (CarData orgData) {
		availableColors = orgData.availableColors;
		availableDecals = orgData.availableDecals;
		availableTires = orgData.availableTires;
		hasExtraLife = orgData.hasExtraLife;
		upgradedMaxSpeed = orgData.upgradedMaxSpeed;
		upgradedBraking = orgData.upgradedBraking;
		upgradedHandling = orgData.upgradedHandling;
		upgradedAcceleration = orgData.upgradedAcceleration;
		enginePitchModifier = orgData.enginePitchModifier;
		engineSoundID = orgData.engineSoundID;
		lastSelectedColor = orgData.lastSelectedColor;
		lastSelectedDecal = orgData.lastSelectedDecal;
		lastSelectedTire = orgData.lastSelectedTire;
		lowPolyTires = orgData.lowPolyTires;
	}
}
