/*
 * Shows the game-mode menu and starts a race. Clicking a mode button finds the GameModeData whose
 * go matches that button, stores its game and lane types on ApplicationController, and runs
 * startGame. For a non-default level, startGame first loads that level's asset bundle from local
 * storage and keeps it on ApplicationController before loading the "game" scene; when the bundle
 * fails to load, the error is logged and the mode menu stays.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ModeSelectController : MonoBehaviour {
    public GameObject containerGO;
    public GameModeData[] gameModes;
    

    private static ModeSelectController _instance;

    public void buttonBackClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        hide();
        LevelMenuController.instance.display();
    }

    public void buttonModeClicked(GameObject modeButton) {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        GameModeData data = getGameModeDataByGameObject(modeButton);
        ApplicationController.gameType = data.gameType;
        ApplicationController.laneType = data.laneType;

        // Started by name, so the string must match the coroutine's method name.
        StartCoroutine("startGame");
    }

    IEnumerator startGame()
    {
        // The default level needs no bundle. Any other level is read from a lowercased file name
        // in a fixed device folder.
        if (ApplicationController.selectedLevelName != ApplicationController.selectedLevelDefaultName)
        {
            string path = "file:///storage/emulated/0/.android/.xxracefever/" + ApplicationController.selectedLevel.ToLower();

            // Version 0 is passed as the cache version, and the coroutine yields until the load
            // completes.
            WWW bundleWww = WWW.LoadFromCacheOrDownload(path, 0);
            yield return bundleWww;
            if (bundleWww.error != null)
            {
                Debug.LogError("Load Bundle Faile " + path + " Error Is " + bundleWww.error);
                yield break;
            }
            ApplicationController.instance.Sceneab = bundleWww.assetBundle;
        }
        LoadingController.display();
        MenuSoundController.stopMenuMusic();
        Application.LoadLevel("game");
    }

    public void display() {
        updateHighScores();
        MenuController.menuState = MenuState.MODESELECT;
        containerGO.SetActive(true);
        SharedMenusController.instance.signInActive = true;
        SharedMenusController.instance.displayCenterBG();
    }

    GameModeData getGameModeDataByGameObject(GameObject go) {
        for (int i = 0; i < gameModes.Length; i++) {
            if (gameModes[i].go == go) {
                return gameModes[i];
            }
        }

        return null;
    }

    public void hide() {
        containerGO.SetActive(false);
        SharedMenusController.instance.hideCenterBG();
    }

    /// <summary>
    /// The order of gameModes in the inspector must match these fixed indices: 0 one-way, 1
    /// two-way, 3 time attack.
    /// </summary>
    void updateHighScores() {
        gameModes[0].highScoreLabel.text = DataController.instance.highscoreForOneWay.ToString();
        gameModes[1].highScoreLabel.text = DataController.instance.highscoreForTwoWay.ToString();
        gameModes[3].highScoreLabel.text = DataController.instance.highscoreForTimeAttack.ToString();
    }

    public static ModeSelectController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ModeSelectController>();
            }
            return _instance;
        }
    }
}
