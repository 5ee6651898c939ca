/*
 * Per-car part of a cloud snapshot, filled by CloudSaveData.create and replayed by reload; the
 * unlocked lists hold indices into the car's color, decal and tire arrays.
 */
using System.Collections.Generic;
using UnityEngine;

public class	CloudCarData
{
	public	string	model;
	public	bool	isPurchased;
	public	int	lastSelectedColor;
	public	int	lastSelectedTire;
	public	int	lastSelectedDecal;
	public	int	maxSpeedUpgradeLevel;
	public	int	brakingUpgradeLevel;
	public	int	accelerationUpgradeLevel;
	public	int	handlingUpgradeLevel;

	public	List<int>	unlockedColors;
	public	List<int>	unlockedDecals;
	public	List<int>	unlockedTires;
}
