/*
 * Describes one car's fixed stats and garage options as serializable data, while everything the
 * player changes about it lives in DataController and is found by the car's model string. Purchase
 * state, chosen color, decal and tire, and the four upgrade levels are read and written through
 * DataController.instance on every access, so nothing here caches them. Upgrade prices come from
 * allprice and the current level. Upgraded stat values add a share of bar limits read from
 * AsyncImageDownload.Instance, which must exist before those getters run.
 */
using System;
using UnityEngine;

[Serializable]
public class CarData
{
	/// <summary>
	/// Key for every DataController lookup in this class, so two cars with the same model share
	/// their progress, and renaming a car detaches it from what is already stored.
	/// </summary>
	public	string	model;
	/// <summary>
	/// Not serialized, so it is 0 after loading until some code assigns it.
	/// </summary>
	[NonSerialized]
	public int	index;
	public	int	price;
	public	bool	hasExtraLife;
	public	float	maxSpeed;
	public	int	maxSpeedMaxUpgrades = 3;
	public	int	brakingMaxUpgrades = 3;
	public	int	handlingMaxUpgrades = 3;
	public	int	accelerationMaxUpgrades = 3;
	public	float	braking;
	public	float	handling;
	public	float	acceleration;
	public	int	engineSoundID;
	public	float	enginePitchModifier;

	public	CarColor[]	availableColors;
	public	CarDecal[]	availableDecals;
	public	CarTire[]	availableTires;

	public	string	CARmodelUrl = string.Empty;

	public	bool	iswholemodel;
	public	bool	IsAbCAR;
	public  bool    IsDownedApp;
	/// <summary>
	/// Basis for all four upgrade prices below; price is only used here for the free-car check in
	/// isPurchased.
	/// </summary>
	public	int	allprice = 15000;
	public	int	ColorIdx;


	public string otherpkgName=string.Empty;
	public bool IsDownded
	{
		get { return	 ( DataController.GetIsLoadABcar(model) ); }
	}
	public void	increaseAccelerationUpgradeLevel()
	{
		DataController.instance.increaseAccelerationUpgradeLevel(model);
	}
	public void	increaseBrakingUpgradeLevel()
	{
		DataController.instance.increaseBrakingSpeedUpgradeLevel(model);
	}

	public void	increaseHandlingUpgradeLevel()
	{
		DataController.instance.increaseStrafeSpeedUpgradeLevel(model);
	}

	public void	increaseMaxSpeedUpgradeLevel()
	{
		DataController.instance.increaseMaxSpeedUpgradeLevel(model);
	}

	public int	accelerationUpgradeLevel
	{
		get
		{
			return	DataController.instance.getAccelerationUpgradeLevelForCar(model);
		}
	}

	public int	brakingUpgradeLevel
	{
		get
		{
			return	DataController.instance.getBrakingUpgradeLevelForCar(model);
		}
	}

	public int	handlingUpgradeLevel
	{
		get
		{
			return	DataController.instance.getHandlingUpgradeLevelForCar(model);
		}
	}

	public bool	isPurchased
	{
		get
		{
			// A price of 0 makes the car owned whatever the stored flag says, and setting false on
			// such a car still writes the flag without changing what this getter returns.
			return	price == 0 || DataController.instance.isCarPurchased(model);
		}
		set
		{
			DataController.instance.setCarPurchased(model, value);
		}
	}

	public CarColor	lastSelectedColor
	{
		get
		{
			int	colorIndex = DataController.instance.getLastSelectedColorForCar(model);
			// The stored index is used as it is: an index past the end of availableColors, or an
			// empty array, throws IndexOutOfRangeException. The decal and tire getters behave the
			// same way.
			return	availableColors[colorIndex];
		}
		set
		{
			DataController.instance.setLastSelectedColorForCar(model, value.index);
		}
	}

	public CarDecal	lastSelectedDecal
	{
		get
		{

			int	decalIndex = DataController.instance.getLastSelectedDecalForCar(model);
			return	availableDecals[decalIndex];
		}
		set
		{
			DataController.instance.setLastSelectedDecalForCar(model, value.index);
		}
	}

	public CarTire	lastSelectedTire
	{
		get
		{
			int	tireIndex = DataController.instance.getLastSelectedTiresForCar(model);
			return	availableTires[tireIndex];
		}
		set
		{
			DataController.instance.setLastSelectedTiresForCar(model, value.index);
		}
	}

	public CarTire	lowPolyTires
	{
		get
		{
			// A new instance on every read, so changes made to it are not kept.
			return	new	CarTire
				{
					folder = "0",
				};
		}
	}

	public int	maxSpeedUpgradeLevel
	{
		get
		{
			return	DataController.instance.getMaxSpeedUpgradeLevelForCar(model);
		}
	}

	public int	upgradeAccelerationPrice
	{
		get
		{
			// The sum is computed in integers, then rounded down to a multiple of 100. With
			// allprice 15000 and level 1: 1500 + 1*15000/20 = 2250, 22.5 floors to 22, giving
			// 2200; level 2 gives 3000. The multiplication runs before the /20, so the level is
			// not lost to integer division.
			return	Mathf.FloorToInt((float)((allprice/10) + (((accelerationUpgradeLevel))) * allprice / 20 ) / 100) * 100;
		}
	}

	public int	upgradeBrakingPrice
	{
		get
		{
			return	Mathf.FloorToInt((float)((allprice/10) + (((brakingUpgradeLevel))) * allprice / 20 ) / 100) * 100;
		}
	}

	public float	upgradedAcceleration
	{
		get
		{
			// Each upgrade level adds 3% of the bar limit, so level 2 with a limit of 10 adds 0.6;
			// the other upgraded getters follow the same pattern.
			return	acceleration + accelerationUpgradeLevel * AsyncImageDownload.Instance.barMaxAccelerationLimit * 0.03f;
		}
	}
	public float	upgradedAcceleration_end
	{
		get
		{
			// Bar end value: the fully upgraded acceleration plus 1, where the braking, handling
			// and max speed _end getters add 4 instead.
			return	acceleration + 1 + accelerationMaxUpgrades * AsyncImageDownload.Instance.barMaxAccelerationLimit * 0.03f;
		}
	}

	public float	upgradedBraking
	{
		get
		{
			return	braking + brakingUpgradeLevel * AsyncImageDownload.Instance.barMaxBrakingLimit * 0.03f;
		}
	}
	public float	upgradedBraking_end
	{
		get
		{
				return	braking + 4 + brakingMaxUpgrades * AsyncImageDownload.Instance.barMaxBrakingLimit * 0.03f;
		}
	}
	public float	upgradedHandling
	{
		get
		{
				return	handling + handlingUpgradeLevel * AsyncImageDownload.Instance.barMaxHandlingLimit * 0.03f;
		}
	}
	public float	upgradedHandling_end
	{
		get
		{
				return	handling + 4 + handlingMaxUpgrades * AsyncImageDownload.Instance.barMaxHandlingLimit * 0.03f;
		}
	}
	public float	upgradedMaxSpeed
	{
		get
		{
				return	maxSpeed + maxSpeedUpgradeLevel * AsyncImageDownload.Instance.barMaxSpeedLimit * 0.03f;
		}
	}
	public float	upgradedMaxSpeed_end
	{
		get
		{
				return	maxSpeed + 4 + maxSpeedMaxUpgrades * AsyncImageDownload.Instance.barMaxSpeedLimit * 0.03f;
		}
	}
	
	
	
	public int	upgradeHandlingPrice
	{
		get
		{
			return	Mathf.FloorToInt((float)((allprice/10) + ((handlingUpgradeLevel)) * allprice / 20 ) / 100) * 100;
		}
	}

	public int	upgradeMaxSpeedPrice
	{
		get
		{
			return	Mathf.FloorToInt((float)((allprice/10) + (((maxSpeedUpgradeLevel)) ) * allprice / 20 ) / 100) * 100;
		}

	}
}
