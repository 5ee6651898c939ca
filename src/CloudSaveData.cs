/*
 * Takes a snapshot of the player's progress for cloud saving and writes one back. create copies
 * the global values from DataController, the ids of unlocked levels from newAbCarMag.Instance, and
 * one CloudCarData per car in ApplicationController.instance.cars. reload reverses this: it wipes
 * DataController with clearAll, then restores the globals, unlocks each saved level, and replays
 * each car's purchase, selections, upgrades and unlocked items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class	CloudSaveData
{
	public	int	coins;
	public	int	tickets;
	public	int	lastSelectedCarIndex;
	public	int	lastSelectedColor;
	public	int	lastSelectedTire;
	public	int	lastSelectedDecal;
	public	bool	offerFacebookCompleted;
	public	bool	offerGooglePlusCompleted;
	public	bool	offerRateCompleted;
	public	string offerGamesCompleted;
	public	float	musicVolume;
	public	float	sfxVolume;

	public	List<string>	unlockedLevels;

	public	List<CloudCarData>	cars;

	/// <summary>
	/// Reads each car's selected items through CarData, so a stored selection index outside that
	/// car's arrays makes this throw before anything is returned.
	/// </summary>
	public	static CloudSaveData	create()
	{
		CloudSaveData	data = new CloudSaveData();

		data.coins = DataController.instance.coins;
		data.tickets = DataController.instance.tickets;
		data.musicVolume = DataController.instance.musicVolume;
		data.sfxVolume = DataController.instance.sfxVolume;
		data.lastSelectedCarIndex = DataController.instance.lastSelectedCarIndex;
		
		data.offerFacebookCompleted = DataController.instance.offerFacebookCompleted;
		data.offerGooglePlusCompleted = DataController.instance.offerGooglePlusCompleted;
		data.offerRateCompleted = DataController.instance.offerRateCompleted;
		data.offerGamesCompleted = DataController.instance.offerGamesCompleted;

		data.unlockedLevels = new List<string>();
		// Only unlocked levels are recorded, by id.
		foreach (LevelData level in newAbCarMag.Instance.levels)
		{

			if (level.isUnlocked)
			{
				data.unlockedLevels.Add(level.id);
			}
		}

		data.cars = new	List<CloudCarData>();
		foreach (CarData carData in ApplicationController.instance.cars)
		{
			CloudCarData	cloudCarData = new	CloudCarData();
			cloudCarData.model = carData.model;
			cloudCarData.isPurchased = carData.isPurchased;
			cloudCarData.lastSelectedTire = carData.lastSelectedTire.index;
			cloudCarData.lastSelectedDecal = carData.lastSelectedDecal.index;
			cloudCarData.lastSelectedColor = carData.lastSelectedColor.index;
			cloudCarData.maxSpeedUpgradeLevel = carData.maxSpeedUpgradeLevel;
			cloudCarData.brakingUpgradeLevel = carData.brakingUpgradeLevel;
			cloudCarData.accelerationUpgradeLevel = carData.accelerationUpgradeLevel;
			cloudCarData.handlingUpgradeLevel = carData.handlingUpgradeLevel;

			cloudCarData.unlockedColors = new List<int>();
			// Unlocked items are stored by their index fields, which reload uses as positions in
			// the same arrays, so reordering availableColors, availableDecals or availableTires
			// changes what a saved list unlocks.
			foreach(var color in carData.availableColors)
			{
				if (DataController.instance.isGarageItemPurchased(cloudCarData.model, color))
				{
					cloudCarData.unlockedColors.Add(color.index);
				}
			}

			cloudCarData.unlockedDecals = new List<int>();
			foreach(var decal in carData.availableDecals)
			{
				if (DataController.instance.isGarageItemPurchased(cloudCarData.model, decal))
				{
					cloudCarData.unlockedDecals.Add(decal.index);
				}
			}

			cloudCarData.unlockedTires = new List<int>();
			foreach(var tire in carData.availableTires)
			{
				if (DataController.instance.isGarageItemPurchased(cloudCarData.model, tire))
				{
						cloudCarData.unlockedTires.Add(tire.index);
				}
			}



			data.cars.Add(cloudCarData);
		}

		return	data;
	}

	public string description()
	{
		int count = 0;
		foreach (var car in cars)
		{
			if (car.isPurchased) count++;
		}
		return "clouddescription";
	}

	public void reload()
	{
		// Must run first. The upgrade loops below call an increase method once per saved level and
		// add to whatever is stored, so a saved level of 2 gives 2 only when the stored level
		// starts from zero.
		DataController.instance.clearAll();

		DataController.instance.coins = coins;
		DataController.instance.tickets = tickets;
		DataController.instance.musicVolume = musicVolume;
		DataController.instance.sfxVolume = sfxVolume;
		DataController.instance.lastSelectedCarIndex = lastSelectedCarIndex;
		
		DataController.instance.offerFacebookCompleted = offerFacebookCompleted;
		DataController.instance.offerGooglePlusCompleted = offerGooglePlusCompleted;
		DataController.instance.offerRateCompleted = offerRateCompleted;
		DataController.instance.offerGamesCompleted = offerGamesCompleted;

		foreach (string levelId in unlockedLevels)
		{
			DataController.instance.unlockLevel(levelId);
		}

		foreach (var cloudCarData in cars)
		{

			// Cars are matched by model, not by position, so a saved list in another order still
			// reaches the right cars.
			CarData carData = ApplicationController.getCarWithModel(cloudCarData.model);
			carData.isPurchased = cloudCarData.isPurchased;

			// Selection indices are written with no range check; a bad one shows up later, when
			// CarData's lastSelected getters index with it.
			DataController.instance.setLastSelectedColorForCar(carData.model, cloudCarData.lastSelectedColor);
			DataController.instance.setLastSelectedTiresForCar(carData.model, cloudCarData.lastSelectedTire);
			DataController.instance.setLastSelectedDecalForCar(carData.model, cloudCarData.lastSelectedDecal);

			for (int i = 0; i < cloudCarData.accelerationUpgradeLevel; i++)
			{
				carData.increaseAccelerationUpgradeLevel();
			}
			for (int i = 0; i < cloudCarData.maxSpeedUpgradeLevel; i++)
			{
				carData.increaseMaxSpeedUpgradeLevel();
			}
			for (int i = 0; i < cloudCarData.brakingUpgradeLevel; i++)
			{
				carData.increaseBrakingUpgradeLevel();
			}
			for (int i = 0; i < cloudCarData.handlingUpgradeLevel; i++)
			{
				carData.increaseHandlingUpgradeLevel();
			}


			foreach (int index in cloudCarData.unlockedColors)
			{
				// A saved index past the end of the array throws IndexOutOfRangeException and
				// stops the restore partway, after clearAll has already run.
				DataController.instance.setGarageItemPurchased(carData.model, carData.availableColors[index]);
			}

			foreach (int index in cloudCarData.unlockedDecals)
			{
				DataController.instance.setGarageItemPurchased(carData.model, carData.availableDecals[index]);
			}

			foreach (int index in cloudCarData.unlockedTires)
			{
				DataController.instance.setGarageItemPurchased(carData.model, carData.availableTires[index]);
			}
		}
	}
}
