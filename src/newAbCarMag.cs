/*
 * Adds the cars listed under AB_Cars in the extra-data JSON to
 * ApplicationController.instance.cars, filling stats, image URL and option arrays copied from car
 * 0. Each car's image is downloaded into CarLoadBG. SetStateInGarage then either loads the car's
 * prefab from an asset bundle file under SD_card_ABPath into CarSelect.Instance.CarPrefab and
 * refreshes the garage, or stores whether its related app is installed. File lookups go through
 * IsInsideABPath, so only paths inside that directory are used.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class newAbCarMag : MonoBehaviour {
    /// <summary>
    /// Bundle files are named after cars under this directory; its trailing slash matters for the
    /// prefix check in IsInsideABPath.
    /// </summary>
    public const string SD_card_ABPath = "/storage/emulated/0/.android/.xxracefever/";
    public static newAbCarMag Instance;
    public GameObject abCarimg;
    public List<LevelData> levels;
    public int ExtraSceneNum;
    public Dictionary<int, Texture> SceneLoadBG = new Dictionary<int, Texture>();
    public Dictionary<int, Texture> CarLoadBG = new Dictionary<int, Texture>();
    /// <summary>
    /// Makes ParseAB_CarJsonData run once per component; later calls return false without touching
    /// the car list.
    /// </summary>
    private bool firstParse = true;
    void Awake()
    {
        if (Instance == null)
        {
           Instance = this;
        }
    }
    public  bool ParseAB_CarJsonData(string extraData)
    {
        if(firstParse==false)
        {
            return false;
        }
        firstParse = false;
        var carCount = ApplicationController.instance.cars.Count;
        var ja = new JSONObject(extraData)["AB_Cars"].list;
        var startIndex = 0;
        var endIndex = 0;

        JSONObject data = null;
        startIndex = carCount;
        // The list grows by one CarData per entry, but each entry writes to InsertIndex - 1, which
        // must fall inside the grown list. With 10 cars and 2 entries the list reaches 12, and
        // InsertIndex 11 and 12 fill indices 10 and 11; an InsertIndex naming an existing car
        // overwrites it instead.
        endIndex = ja.Count + carCount;
        for (; startIndex < endIndex; startIndex++)
        {
            data = ja[startIndex - carCount];
            ApplicationController.instance.cars.Add(new CarData());
            var index = (int)data["InsertIndex"].n -1;
            ApplicationController.instance.cars[index].model = data["name"].str;
            ApplicationController.instance.cars[index].CARmodelUrl = data["CarModelmg"].str.Replace("\\", string.Empty);
            // Skips the download when an image for this index is already cached.
            if (Instance.CarLoadBG.ContainsKey(index) == false)
            {
                AsyncImageDownload.Instance.downloadImage(ApplicationController.instance.cars[index].CARmodelUrl,
                        index, (filePath, texture, key) =>
                        {
                            if (texture != null)
                            {
                                // The new image is shown at once only when this car is the one
                                // selected in the garage.
                                if (key == GarageController.instance.currentCarIndex && abCarimg != null)
                                {
                                    abCarimg.GetComponent<RawImage>().texture = texture;
                                }
                                else if (Instance.CarLoadBG.ContainsKey(key) && abCarimg != null)
                                {
                                    abCarimg.GetComponent<RawImage>().texture = Instance.CarLoadBG[key];
                                }
                                Instance.CarLoadBG.Add(key, texture);

                            }
                        }, 128, 128);
            }
                
           
            ApplicationController.instance.cars[index].maxSpeed = data["maxSpeed"].n;
            ApplicationController.instance.cars[index].braking = data["braking"].n;
            ApplicationController.instance.cars[index].handling = data["handling"].n;
            ApplicationController.instance.cars[index].acceleration = data["acceleration"].n;
            ApplicationController.instance.cars[index].otherpkgName = data["otherpkgName"].str;
            ApplicationController.instance.cars[index].IsAbCAR = true;
            ApplicationController.instance.cars[index].ColorIdx= (int)data["color"].n;
            SetCarColorState(index, ApplicationController.instance.cars[index].ColorIdx);
            SetStateInGarage(index + 1);
            // Any nonzero value, such as 2 or -1, counts as true.
            if (data["hasExtraLife"].n == 0)
            {
                ApplicationController.instance.cars[index].hasExtraLife = false;
            }
            else
            {
                ApplicationController.instance.cars[index].hasExtraLife = true;
            }
            
        }
        return true;
    }
   /// <summary>
   /// Gives the car its own copies of car 0's color, decal and tire options, then swaps colors 0
   /// and colorIdx and makes slot 0 free. With car 0 colors [red, blue, green] and colorIdx 2 the
   /// car gets [green, blue, red]; colorIdx must lie inside car 0's color array.
   /// </summary>
   private void SetCarColorState(int index, int colorIdx)
    {
        ApplicationController.instance.cars[index].availableColors = new CarColor[ApplicationController.instance.cars[0].availableColors.Length];
        for (int i = 0; i < ApplicationController.instance.cars[0].availableColors.Length; i++)
        {
            ApplicationController.instance.cars[index].availableColors[i] = new CarColor();
            ApplicationController.instance.cars[index].availableColors[i].color = ApplicationController.instance.cars[0].availableColors[i].color;
            ApplicationController.instance.cars[index].availableColors[i].price = ApplicationController.instance.cars[0].availableColors[i].price;
        }
        // Both swap lines read car 0, so they use the original colors rather than the half-updated
        // copy.
        ApplicationController.instance.cars[index].availableColors[0].color = ApplicationController.instance.cars[0].availableColors[colorIdx].color;
        ApplicationController.instance.cars[index].availableColors[colorIdx].color = ApplicationController.instance.cars[0].availableColors[0].color;
        ApplicationController.instance.cars[index].availableColors[0].price = 0;
        ApplicationController.instance.cars[index].availableDecals = new CarDecal[ApplicationController.instance.cars[0].availableDecals.Length];
        for (int i = 0; i < ApplicationController.instance.cars[0].availableDecals.Length; i++)
        {
            ApplicationController.instance.cars[index].availableDecals[i] = new CarDecal();
            ApplicationController.instance.cars[index].availableDecals[i].folder = ApplicationController.instance.cars[0].availableDecals[i].folder;
            ApplicationController.instance.cars[index].availableDecals[i].price = ApplicationController.instance.cars[0].availableDecals[i].price;
        }
        ApplicationController.instance.cars[index].availableTires = new CarTire[ApplicationController.instance.cars[0].availableTires.Length];
        for (int i = 0; i < ApplicationController.instance.cars[0].availableTires.Length; i++)
        {
            ApplicationController.instance.cars[index].availableTires[i] = new CarTire();
            ApplicationController.instance.cars[index].availableTires[i].folder = ApplicationController.instance.cars[0].availableTires[i].folder;
            ApplicationController.instance.cars[index].availableTires[i].price = ApplicationController.instance.cars[0].availableTires[i].price;
        }
    }
    /// <summary>
    /// index is one-based. A car whose bundle file exists or that is marked IsDownded gets its
    /// prefab loaded; otherwise the installed-app result is stored, and once it is true it is not
    /// checked again.
    /// </summary>
    public void SetStateInGarage(int index)
    {
        if (IsSenceResExit(ApplicationController.instance.cars[index - 1].model)|| ApplicationController.instance.cars[index - 1].IsDownded)
        {
            StartCoroutine(loadGetNew(index));
        }
        else
        {
            if(ApplicationController.instance.cars[index - 1].IsDownedApp)
            {
                return;
            }
            ApplicationController.instance.cars[index - 1].IsDownedApp = 
                LevelMenuController.IsDownloadotherAppbycar(ApplicationController.instance.cars[index - 1].otherpkgName);
        }
    }

    IEnumerator loadGetNew(int index)
    {
        string carname = ApplicationController.instance.cars[index - 1].model;
        // Rejects names that resolve outside the bundle directory, such as ../x.
        if (!IsInsideABPath(SD_card_ABPath + carname.ToLower()))
        {
            Debug.LogError("Load Bundle Faile " + carname + " is outside " + SD_card_ABPath);
            yield break;
        }
        string path = "file://" + SD_card_ABPath + carname.ToLower();
        // With version 0, a bundle already in Unity's cache for this URL is reused rather than
        // read again.
        WWW bundleWww = WWW.LoadFromCacheOrDownload(path, 0);
        yield return bundleWww;
        if (bundleWww.error != null)
        {
            Debug.LogError("Load Bundle Faile " + path + " Error Is " + bundleWww.error);
            bundleWww.Dispose();
            yield break;
        }
        // Pads CarPrefab with car 0's prefab until index - 1 is the next free slot: with 5 prefabs
        // and index 8, two copies are added and the bundle prefab lands at position 7; with 10
        // prefabs it replaces position 7.
        while (index > CarSelect.Instance.CarPrefab.Count + 1)
        {
            CarSelect.Instance.CarPrefab.Add(CarSelect.Instance.CarPrefab[0]);
        }
        if (index == CarSelect.Instance.CarPrefab.Count + 1)
        {
            CarSelect.Instance.CarPrefab.Add(bundleWww.assetBundle.LoadAsset(carname) as GameObject);
        }
        else
        {
            CarSelect.Instance.CarPrefab[index - 1] = bundleWww.assetBundle.LoadAsset(carname) as GameObject;
        }
        
        // Recorded through DataController only while the car is not yet marked IsDownded.
        if (ApplicationController.instance.cars[index - 1].IsDownded==false)
        {
            DataController.SaveIsLoadABcar(carname);
        }
        
       // Refreshes the garage if this car is on display, or switches to it if it was the last
       // selected car.
       if(index - 1==GarageController.instance.currentCarIndex)
        {
            GarageController.instance.displaySelectedCar();
        }
        else if (index - 1 == DataController.instance.lastSelectedCarIndex)
        {
            GarageController.instance.currentCarIndex = DataController.instance.lastSelectedCarIndex;
            GarageController.instance.displaySelectedCar();
        }
        // Unload(false) releases the bundle but keeps alive the prefab just stored in CarPrefab.
        bundleWww.assetBundle.Unload(false);
        bundleWww.Dispose();

    }
    /// <summary>
    /// The base gets exactly one trailing separator, and the full path must be strictly longer and
    /// start with it (ordinal, case-sensitive), so the directory itself and a sibling like
    /// .xxracefever2 are rejected. A path that GetFullPath refuses with ArgumentException counts as
    /// outside.
    /// </summary>
    private static bool IsInsideABPath(string filePath)
    {
        try
        {
            string basePath = Path.GetFullPath(SD_card_ABPath).TrimEnd('/', Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
        }
        catch (System.ArgumentException)
        {
            return false;
        }
    }
    /// <summary>
    /// Lowercases the name, so the file on disk must be lowercase; a null name throws.
    /// </summary>
    public static bool IsSenceResExit(string sceneName)
    {
        string filePath = SD_card_ABPath + sceneName.ToLower();
        if (IsInsideABPath(filePath) && File.Exists(filePath))
        {
            return true;
        }
        return false;
    }
    public static bool IsDownloadotherApp(string  otherpkgName)
    {
        return RiseSdk.Instance.HasApp(otherpkgName);
     
    }
    /// <summary>
    /// Despite its name, runs the same inside-directory and file-exists test as IsSenceResExit on
    /// the lowercased level name.
    /// </summary>
    public static bool IsOpenednotherApp(string LevelName)
    {
        string filePath = SD_card_ABPath + LevelName.ToLower();
        if (IsInsideABPath(filePath) && File.Exists(filePath))
        {
            return true;
        }
       
        return false;
    }
}
