/*
 * Fills one level entry in the level menu from its index in newAbCarMag.Instance.levels and reacts
 * to clicks on it. Index 0 is the built-in level and is always playable. The last index is a
 * greyed-out "coming soon" slot. Every other index is a level from a separate package: its
 * background image is loaded through AsyncImageDownload and shared through SceneLoadBG, and its
 * install state, stored in DataController, picks the Download, Release or Updating badge. After a
 * click sends the player to install or launch that package, the state is worked out again 0.2
 * seconds later and the badges are redrawn.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LevelItem : MonoBehaviour
{   

    public GameObject Download;
    public GameObject Updating;
    public GameObject Release;

    string levelName = "snow";

    Texture leveltex;

    int levelidex = 0;

    bool COMINGSOON = false;

    /// <summary>
    /// Index the item last drew; -1 forces a full rebuild on the first UpdateState call.
    /// </summary>
    int cacheIdx = -1;

    void Update() {
    }

    public void buttonLevelClicked()
    {
        // The coming-soon slot ignores clicks entirely.
        if (COMINGSOON) { return; }

        if (levelidex == 0)
        {
            // The built-in level is marked playable on every click, so the check below always
            // passes for index 0.
            DataController.SaveLoadState(levelName, ABLevelItemState.CanPlay);
            ApplicationController.IsABLevel = false;
        }
        else{
            ApplicationController.IsABLevel = true;
        }
        if (DataController.GetLoadState(levelName) != ABLevelItemState.CanPlay)
        {
            return;
        }

        LevelMenuController.instance.buttonLevelClicked(levelidex);
    }

    public void UpdateState(int index) {
        // Repeat calls with the same index skip the reset. Only a middle item still without a
        // texture tries again to pick up a background that another item's download has since put
        // into SceneLoadBG.
        if (cacheIdx == index) {
            if (index == 0 || index == newAbCarMag.Instance.levels.Count - 1) {
                return;
            }
            if (leveltex != null) {
                return;
            }
            this.transform.FindChild("Name").GetComponent<Text>().text = newAbCarMag.Instance.levels[index].id;
            levelName = newAbCarMag.Instance.levels[index].id;
            if (leveltex == null && newAbCarMag.Instance.SceneLoadBG.ContainsKey(index))
            {
                this.transform.FindChild("img").GetComponent<RawImage>().texture = newAbCarMag.Instance.SceneLoadBG[index];
                leveltex = newAbCarMag.Instance.SceneLoadBG[index];
            }
            return;
        }
        cacheIdx = index;
        levelidex = index;
        // Clearing leveltex and all three badges keeps a reused item from showing the previous
        // level's image or state.
        leveltex = null;
        Download.SetActive (false);
        Release.SetActive (false);
        Updating.SetActive (false);

        if (index == 0) {
            transform.Find("img").GetComponent<RawImage>().texture = LevelMenuController.instance.DefautTexLevel;
            COMINGSOON = false;
            this.transform.Find("Tips").gameObject.SetActive(false);
            transform.Find("img").GetComponent<RawImage>().material = null;
            this.transform.FindChild("Name").GetComponent<Text>().text = newAbCarMag.Instance.levels[0].id;
            this.transform.FindChild("Name").gameObject.SetActive(true);
            levelName = newAbCarMag.Instance.levels[0].id;
            return;

        } else if (index == newAbCarMag.Instance.levels.Count - 1) { //最后一个item
            COMINGSOON = true;
            this.transform.Find("Tips").gameObject.SetActive(true);
            transform.Find("img").GetComponent<RawImage>().material = LevelMenuController.instance.desaturatedLevelMaterial;
            transform.FindChild("img").GetComponent<RawImage>().texture = LevelMenuController.instance.DefautTexLevel;
            this.transform.FindChild("Name").gameObject.SetActive(false);
            return;
        }

        //中间item
        COMINGSOON = false;
        this.transform.Find("Tips").gameObject.SetActive(false);
        transform.Find("img").GetComponent<RawImage>().material = null;
        this.transform.FindChild("Name").gameObject.SetActive(true);
        this.transform.FindChild("Name").GetComponent<Text>().text = newAbCarMag.Instance.levels[index].id;
        levelName = newAbCarMag.Instance.levels[index].id;
        if ( !newAbCarMag.Instance.SceneLoadBG.ContainsKey(index)) {
            // If the image is already in the downloader's memory cache, this callback runs before
            // downloadImage returns, so leveltex may already be set when the check below runs.
            AsyncImageDownload.Instance.downloadImage (newAbCarMag.Instance.levels [index].sceneBg, index, (string filePath, Texture texture, int key) => {
                if (texture != null)
                {
                    // The item may have been given another index before the download finished;
                    // then the texture goes only into the shared cache and not onto this item.
                    if (key == levelidex)
                    {
                        leveltex = texture;
                        this.transform.FindChild("img").GetComponent<RawImage>().texture = texture;
                    }
                    newAbCarMag.Instance.SceneLoadBG[key] = texture;
                }
            }, 128, 128);

        } 
        // Uses the shared cached texture when one exists. Otherwise it assigns leveltex, which
        // stays null while a download is still in progress.
        if (leveltex == null && newAbCarMag.Instance.SceneLoadBG.ContainsKey(index))
        {
            this.transform.FindChild("img").GetComponent<RawImage>().texture = newAbCarMag.Instance.SceneLoadBG[index];
            leveltex = newAbCarMag.Instance.SceneLoadBG[index];
        }
        else
        {
            this.transform.FindChild("img").GetComponent<RawImage>().texture = leveltex;
        }
        UpdateLoadState(index);
    }

    /// <summary>
    /// Only adds a badge and never hides one, so callers clear all three badges first.
    /// </summary>
    public void UpdateLoadState(int index) {
        string levelId = newAbCarMag.Instance.levels [index].id;
        ABLevelItemState state = DataController.GetLoadState (levelId);
        // Error is rewritten and stored as NeedLoad, so a failed level is offered for download
        // again.
        if (state == ABLevelItemState.Error || state == ABLevelItemState.NeedLoad) {
            if (state != ABLevelItemState.NeedLoad) {
                DataController.SaveLoadState (levelId, ABLevelItemState.NeedLoad);
            }
            Download.SetActive (true);
        } else if (state == ABLevelItemState.NeedRelease) {
            Release.SetActive (true);
        } else if (state == ABLevelItemState.NeedUpdate) {
            Updating.SetActive (true);
        }
    }

    public void OnClickItem () {
        ABLevelItemState state = DataController.GetLoadState (levelName);
        if (state == ABLevelItemState.NeedUpdate || state == ABLevelItemState.NeedLoad) {
            string cid = RiseSdk.Instance.GetConfig (1);
            string agentid = RiseSdk.Instance.GetConfig (10);
            // For example, Subpkg "pkg", cid "5" and agentid "7" give
            // "pkg&referrer=utm_source%3DFrom_5_7".
            string subpkgWithReferrer = newAbCarMag.Instance.levels [levelidex].Subpkg + "&referrer=utm_source%3DFrom_" + cid + "_" + agentid;
            RiseSdk.Instance.GetApp (subpkgWithReferrer);
            StartCoroutine ("freshitem");
        } else if (state == ABLevelItemState.NeedRelease) {
            RiseSdk.Instance.LaunchApp (newAbCarMag.Instance.levels [levelidex].Subpkg);
            StartCoroutine ("freshitem");
        }
    } 
    /// Delays the refeash item.
    IEnumerator freshitem () {
        // The short wait lets the request from OnClickItem start before the state is checked
        // again.
        yield return new WaitForSeconds (0.2f);
        UpdateStateInmedi ();
        refreshItem ();
    }

    public void UpdateStateInmedi () {
        // Works out a new stored state for this level. The install marker is the level id plus the
        // version, lowercased: id "Snow" with version "2" gives "snow2".
        LevelData lData = newAbCarMag.Instance.levels [levelidex];
        if (DataController.GetLoadSceneVersion (lData.id) == lData.SubVersion) {  //如果子包版本正确
            if (DataController.GetLoadState (lData.id) == ABLevelItemState.CanPlay) {
                return;
            }

            bool opended = newAbCarMag.IsOpenednotherApp ((lData.id + lData.SubVersion).ToLower ());
            if (!opended) { //子包未激活子包
                // Written first as NeedRelease, then overwritten with NeedLoad below if the
                // package is not installed either.
                DataController.SaveLoadState (lData.id, ABLevelItemState.NeedRelease);
            } else { 
                //子包已激活
                DataController.SaveLoadState (lData.id, ABLevelItemState.CanPlay);
                return;
            }

            bool download = newAbCarMag.IsDownloadotherApp (lData.Subpkg);  
            if (!download) { //子包未下载子包
                DataController.SaveLoadState (lData.id, ABLevelItemState.NeedLoad);
            }
        } else {
            //子包版本错误
            DataController.SaveLoadState (lData.id, ABLevelItemState.NeedUpdate);

            if (newAbCarMag.IsOpenednotherApp ((lData.id + lData.SubVersion).ToLower ())) {
                DataController.SaveLoadState (lData.id, ABLevelItemState.CanPlay);
                // Stores the version, so the next call takes the matching-version branch.
                DataController.SaveLoadSceneVersion (lData.id, lData.SubVersion);
                return;
            }

            if (DataController.GetLoadSceneVersion (lData.id) != "error") { //如果后台激活OK，但本地子包更新失败 下次进入时更新
                // Changes the shared level data in place, so later checks in this session compare
                // against the stored version instead.
                lData.SubVersion = DataController.GetLoadSceneVersion (lData.id);
            }
            // NeedRelease is set only when the package is installed and its reported version
            // (config 9) equals SubVersion.
            if (newAbCarMag.IsDownloadotherApp (lData.Subpkg) && RiseSdk.Instance.GetConfig (lData.Subpkg, 9) == lData.SubVersion) {
                DataController.SaveLoadState (lData.id, ABLevelItemState.NeedRelease);
            }
        }
    }

    void refreshItem () {
        // Clears all badges because UpdateLoadState can only switch one on.
        Download.SetActive (false);
        Release.SetActive (false);
        Updating.SetActive (false);

        UpdateLoadState (levelidex);

    }
}
