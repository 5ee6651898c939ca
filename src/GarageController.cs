/*
 * The car-select screen. display shows the saved car, previous and next browse the car list, cancel
 * goes back to the saved car, and select hands an owned car on to the level menu and the race; while
 * the plate's keyboard is open, previous, next and select do nothing. A car
 * is shown as GameController shows it in the race: its prefab with the car's saved colour, decal,
 * tires and plate. An asset-bundle car whose model is not downloaded yet shows its picture instead.
 * A quick tap on the plate opens the keyboard on the plate text, and the text typed becomes the car's
 * plate.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageController : MonoBehaviour
{
	public delegate void bottomMenuExpandedDelegate(bool isExpanded);

	public static event bottomMenuExpandedDelegate bottomMenuExpanded;

	public static TouchScreenKeyboard keyboard;
	public static bool isScrollerDragging;

	public GameObject containerGO;
	public Transform carContainer;
	public CarController currentCar;
	public int currentCarIndex;

	private static GarageController _instance;

	public static GarageController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GarageController>();
			}
			return _instance;
		}
	}

	public void buttonCancelClicked()
	{
		if (currentCarIndex != DataController.instance.lastSelectedCarIndex)
		{
			currentCarIndex = DataController.instance.lastSelectedCarIndex;
			displaySelectedCar();
		}
	}

	public void buttonNextClicked()
	{
		if (keyboard != null)
		{
			return;
		}
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		currentCarIndex = (currentCarIndex + 1) % ApplicationController.instance.cars.Count;
		displaySelectedCar();
	}

	public void buttonPreviousClicked()
	{
		if (keyboard != null)
		{
			return;
		}
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		currentCarIndex = (currentCarIndex + ApplicationController.instance.cars.Count - 1) % ApplicationController.instance.cars.Count;
		displaySelectedCar();
	}

	/// <summary>
	/// Only a car that is owned and shown as a model can be driven, and not while the plate's keyboard is open.
	/// </summary>
	public void buttonSelectClicked()
	{
		CarData carData = ApplicationController.instance.cars[currentCarIndex];
		if (keyboard != null || currentCar == null || !carData.isPurchased)
		{
			return;
		}
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

		DataController.instance.lastSelectedCarIndex = currentCarIndex;
		ApplicationController.curentcarindex = currentCarIndex;
		ApplicationController.selectedCar = carData.model;

		hide();
		LevelMenuController.instance.display();
	}

	public void display()
	{
		MenuController.menuState = MenuState.CARSELECT;
		containerGO.SetActive(true);

		currentCarIndex = DataController.instance.lastSelectedCarIndex;
		displaySelectedCar();
		GarageCameraController.instance.setCameraType(CameraType.GARAGE);
	}

	public void displayCarModel(string model)
	{
		currentCarIndex = ApplicationController.instance.cars.IndexOf(ApplicationController.getCarWithModel(model));
		displaySelectedCar();
	}

	public void displaySelectedCar()
	{
		if (currentCar != null)
		{
			Destroy(currentCar.gameObject);
			currentCar = null;
		}

		CarData carData = ApplicationController.instance.cars[currentCarIndex];
		bool hasModel = currentCarIndex < CarSelect.Instance.CarPrefab.Count && CarSelect.Instance.CarPrefab[currentCarIndex] != null;

		newAbCarMag.Instance.abCarimg.SetActive(!hasModel);
		GarageCameraController.instance.SetABcarGarageCam(hasModel);
		if (!hasModel)
		{
			Texture picture;
			newAbCarMag.Instance.CarLoadBG.TryGetValue(currentCarIndex, out picture);
			newAbCarMag.Instance.abCarimg.GetComponent<RawImage>().texture = picture;
			return;
		}

		GameObject car = Instantiate(CarSelect.Instance.CarPrefab[currentCarIndex]);
		car.transform.SetParent(carContainer, false);
		currentCar = car.GetComponent<CarController>();

		if (!carData.iswholemodel)
		{
			currentCar.setColor(carData.lastSelectedColor);
			currentCar.setDecal(carData.lastSelectedDecal);
			currentCar.setTires(carData.lastSelectedTire);
			currentCar.setPlate(currentCar.plate);
		}
	}

	public void hide()
	{
		containerGO.SetActive(false);
	}

	void OnDisable()
	{
		PlateCollider.plateClicked -= plateClicked;
	}

	void OnEnable()
	{
		PlateCollider.plateClicked += plateClicked;
	}

	void plateClicked()
	{
		keyboard = TouchScreenKeyboard.Open(currentCar.plate);
	}

	void Update()
	{
		if (keyboard != null && keyboard.done)
		{
			currentCar.setPlate(keyboard.text);
			keyboard = null;
		}
	}
}
