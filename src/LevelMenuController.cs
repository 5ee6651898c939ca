/*
 * Runs the level-selection menu. Start requests the extra JSON, parses cars through newAbCarMag
 * and, only if that succeeds, the scene list, then refreshes the panel either way. Each remote
 * scene becomes a LevelData in newAbCarMag.Instance.levels. SetLevelScenState stores a per-level
 * load state in DataController by comparing the saved and remote versions, checking for a local
 * bundle file, and checking for an installed sub-package app. Choosing a level records it in
 * ApplicationController and opens the mode-select menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelMenuController : MonoBehaviour
{
    /// <summary>
    /// Local folder checked for bundle files, which are named by the lower-cased level id followed
    /// by the version.
    /// </summary>
    public const string SD_card_ABPath = "/storage/emulated/0/.android/.xxracefever/";
    
    public GameObject containerGO;
    public Material desaturatedLevelMaterial;
    private static LevelMenuController _instance;

    public Transform LevelPanelList;
    public Texture DefautTexLevel;

    public void buttonBackClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        this.hide();
        GarageController.instance.display();
    }

    /// <summary>
    /// levelidex indexes newAbCarMag.Instance.levels directly.
    /// </summary>
    public void buttonLevelClicked(int levelidex)
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        SelectScene(newAbCarMag.Instance.levels[levelidex]);
    }

    void Awake()
    {
        RiseSdk.Instance.Init();
        ReadExtraJson.AddListener();
    }

    void Start()
    {
        ReadExtraJson.initExtraData(delegate (string extraData)
        {
            if (newAbCarMag.Instance.ParseAB_CarJsonData(extraData))
                ParseAB_SceneJsonData(extraData);
            resetLevelPanel();
        });

    }
    public static LevelMenuController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (LevelMenuController)FindObjectOfType(typeof(LevelMenuController));
            }
            return _instance;
        }
    }

    public void resetLevelPanel()
    {
        // The item count is the scene count plus one, or plus two once that exceeds 7. Items 0–7
        // are fixed children updated directly, and GridAndLoop feeds the rest to UpScroolItem. For
        // example, 8 scenes give 10, and the handler is added once each for 8, 9 and 10.
        int maxIndex = LevelPanelList.GetComponent<GridAndLoop>().maxIndex = newAbCarMag.Instance.ExtraSceneNum + 1;
        if (maxIndex > 7)
        {
            maxIndex = LevelPanelList.GetComponent<GridAndLoop>().maxIndex = newAbCarMag.Instance.ExtraSceneNum + 2;
        }
        for (int i = 0; i < maxIndex + 1; i++)
        {
            if (i < 8)
            {
                Transform item = LevelPanelList.Find("LevelItem" + i.ToString());
                item.GetComponent<LevelItem>().UpdateState(i);
            }
            else
            {
                LevelPanelList.GetComponent<GridAndLoop>().onInitializeItem += UpScroolItem;
            }
        }
    }

    void UpScroolItem(GameObject item, int index, int realIndex)
    {
        item.GetComponent<LevelItem>().UpdateState(realIndex);
    }

   
  

    /// <summary>
    /// Index 0 of levels is a blank entry, scene i goes to index i+1, and each call appends another
    /// blank at the end. For example, 3 scenes into a null list give [blank, s1, s2, s3, blank].
    /// </summary>
    public void ParseAB_SceneJsonData(string extraData)
    {
        JSONObject wholeJsonData = new JSONObject(extraData);
        List<JSONObject> scenes = wholeJsonData["scenes"].list;
        int i = 0;
        int sceneCount = 0;
        JSONObject sceneInfo = null;
        newAbCarMag.Instance.ExtraSceneNum = scenes.Count;

        if (newAbCarMag.Instance.levels == null)
        {
            newAbCarMag.Instance.levels = new List<LevelData>();
            newAbCarMag.Instance.levels.Add(new LevelData());
        }

        for (i = 0, sceneCount = scenes.Count; i < sceneCount; i++)
        {
            if (newAbCarMag.Instance.levels.Count < i + 2)
                newAbCarMag.Instance.levels.Add(new LevelData());
            sceneInfo = scenes[i];




            newAbCarMag.Instance.levels[i + 1].sceneBg = sceneInfo["SceneBg"].str.Replace("\\", string.Empty);
            newAbCarMag.Instance.levels[i + 1].Subpkg = sceneInfo["SubPackage"].str;
            newAbCarMag.Instance.levels[i + 1].id = sceneInfo["SceneName"].str;
            newAbCarMag.Instance.levels[i + 1].SubVersion = sceneInfo["Subversion"].str;

            SetLevelScenState(newAbCarMag.Instance.levels[i + 1], i + 1);
        }
        newAbCarMag.Instance.levels.Add(new LevelData());
    }

    /// <summary>
    /// A stored version of "error" is first replaced with the remote one. If the versions match, a
    /// Loading level is left alone; otherwise it becomes CanPlay when its bundle file exists, else
    /// NeedRelease, then NeedLoad if the sub-package app is missing. If the versions differ, it
    /// becomes NeedUpdate unless the new file exists.
    /// </summary>
    private void SetLevelScenState(LevelData level, int index)
    {

        if (DataController.GetLoadSceneVersion(level.id) == "error")
        {
            DataController.SaveLoadSceneVersion(level.id, level.SubVersion);
        }

        if (DataController.GetLoadSceneVersion(level.id) == level.SubVersion)
        {
            if (DataController.GetLoadState(level.id) == ABLevelItemState.Loading)
            {

                return;
            }
            else
            {
                bool isOpened = IsOpenednotherApp(level.id.ToLower() + level.SubVersion.ToLower());
                if (!isOpened)
                    DataController.SaveLoadState(level.id, ABLevelItemState.NeedRelease);
                else
                {
                    DataController.SaveLoadState(level.id, ABLevelItemState.CanPlay);
                    return;
                }

            }
            bool isDownloadSubpkg = IsDownloadotherApp(level.Subpkg, level.SubVersion);
            if (!isDownloadSubpkg)
                DataController.SaveLoadState(level.id, ABLevelItemState.NeedLoad);


        }
        else
        {
            DataController.SaveLoadState(level.id, ABLevelItemState.NeedUpdate);
            if (IsOpenednotherApp(level.id.ToLower() + level.SubVersion.ToLower()))
            {
                DataController.SaveLoadState(level.id, ABLevelItemState.CanPlay);
                DataController.SaveLoadSceneVersion(level.id, level.SubVersion);
                return;
            }
            // level is the same object as levels[index], so this sets level.SubVersion back to the
            // stored version before the check below uses it.
            newAbCarMag.Instance.levels[index].SubVersion = DataController.GetLoadSceneVersion(level.id);
            if (IsDownloadotherApp(level.Subpkg, level.SubVersion))
                if (RiseSdk.Instance.GetConfig(level.Subpkg, 9) == level.SubVersion)
                    DataController.SaveLoadState(level.id, ABLevelItemState.NeedRelease);

        }
    }

    /// <summary>
    /// The lower-cased id plus version matches the bundle file name; selectedLevelName keeps the
    /// plain id.
    /// </summary>
    private void SelectScene(LevelData level)
    {
        ApplicationController.selectedLevel = level.id.ToLower() + level.SubVersion.ToLower();
        ApplicationController.selectedLevelName = level.id;
        this.hide();
        ModeSelectController.instance.display();
    }

    public static bool IsSenceResExit(string sceneName)
    {
        string newPath = SD_card_ABPath + sceneName.ToLower();
        if (System.IO.File.Exists(newPath))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unload(false) releases the bundle but keeps any objects already loaded from it.
    /// </summary>
    IEnumerator loadGetNew(LevelData level)
    {

        string path = "file://" + SD_card_ABPath + (level.id.ToLower() + level.SubVersion.ToLower());
        WWW bundleWww = WWW.LoadFromCacheOrDownload(path, 0);
        yield return bundleWww;
        if (bundleWww.error != null)
        {
            Debug.LogError("Load Bundle Faile " + path + " Error Is " + bundleWww.error);
            yield break;
        }
        bundleWww.assetBundle.Unload(false);

    }



    /// <summary>
    /// True only when the app is installed and GetConfig(otherpkgName, 9) equals VersionName.
    /// </summary>
    public static bool IsDownloadotherApp(string otherpkgName, string VersionName)
    {
        if (RiseSdk.Instance.HasApp(otherpkgName))
        {
            if (RiseSdk.Instance.GetConfig(otherpkgName, 9) == VersionName)
                return true;
            else
                return false;
        }
        else
        {
            return false;
        }
    }

    public static bool IsDownloadotherAppbycar(string otherpkgName)
    {
        if (RiseSdk.Instance.HasApp(otherpkgName))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool IsOpenednotherApp(string LevelName)
    {
        string newPath = SD_card_ABPath + LevelName.ToLower();
        if (System.IO.File.Exists(newPath))
        {
            return true;
        }
        return false;
    }

    private void updateLevelPreviews()
    {
    }

    /// <summary>
    /// For a released level that is unlocked and streamed, not yet loadable, and not already
    /// downloading, the routine downloads it; on error it clears the downloader so a retry can
    /// start, and stops without selecting. A locked level is bought if the player has enough coins.
    /// </summary>
    private IEnumerator buttonLevelClickedRoutine(LevelData level)
    {
        if (level.isReleased)
        {
            if (level.isUnlocked)
            {
                if (level.streamed && (level.downloader == null) && !Application.CanStreamedLevelBeLoaded(level.id))
                {
                    level.downloader = WWW.LoadFromCacheOrDownload(this.levelDownloadUrl(level.id), 1);
                    yield return level.downloader;
                    if (level.downloader.error == null)
                    {
                        AssetBundle levelBundle = level.downloader.assetBundle;
                        level.isDownloaded = true;
                        this.updateLevelPreviews();
                    }
                    else
                    {
                        PopupController.display("ScriptLocalization.error", "ScriptLocalization.leveldownloaderror" + level.downloader.error);
                        PopupController.addButton("ScriptLocalization.ok", null, PopupButtonColor.GRAY);
                        level.downloader = null;
                        this.updateLevelPreviews();
                        yield return null;
                        yield break;
                    }
                }
            }
            else if (DataController.instance.coins >= level.price)
            {
                DataController.instance.removeCoins(level.price);
                DataController.instance.unlockLevel(level.id);
                level.isUnlocked = true;
                this.updateLevelPreviews();
                MenuSoundController.instance.playFromPool(AudioType.UI_PURCHASE);
            }
        }
        ApplicationController.selectedLevel = level.id;
        this.hide();
        ModeSelectController.instance.display();
        yield return null;
    }

    public void display()
    {
        MenuController.menuState = MenuState.LEVELSELECT;
        this.containerGO.SetActive(true);
        SharedMenusController.instance.signInActive = true;
        SharedMenusController.instance.displayCenterBG();
    }

    public void hide()
    {
        this.containerGO.SetActive(false);
        SharedMenusController.instance.hideCenterBG();
    }

    /// <summary>
    /// Substitutes the level id for "%1".
    /// </summary>
    public string levelDownloadUrl(string levelID)
    {
        return "http://bundles.example/bundle/scene/%1.unity3D".Replace("%1", levelID);
    }

    /// <summary>
    /// Returns the first level with a matching id, or null.
    /// </summary>
    public LevelData levelFromID(string levelID)
    {

        foreach (LevelData level in newAbCarMag.Instance.levels)
        {
            if (level.id == levelID)
            {
                return level;
            }
        }
        return null;
    }
}
