// The "mainmenu" scene as its scene file would hold it: the singletons that live across scenes, the
// garage with its camera, and the menu screens.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class MainMenuScene
    {
        public static void Build()
        {
            // The root carrying the singleton components is created before the garage and menus.
            Singletons();

            // The Garage root holds the car position and the camera target. The garage camera is a
            // separate root object.
            GameObject garage = new GameObject("Garage");
            GameObject carPos = Make.Obj("carPos", garage);
            GarageCameraController garageCamera = Make.Script<GarageCameraController>(null);
            garageCamera.gameObject.AddComponent<Camera>();
            // Only this camera is tagged, so Camera.main refers to it and not to the MenuCamera
            // made below.
            garageCamera.tag = "MainCamera";
            garageCamera.target = Make.Obj("cameraTarget", garage).transform;
            garageCamera.cursorSpeed = Vector3.one;
            garageCamera.dampening = new Vector2(5f, 5f);
            // Both distance and targetDistance start at 5, inside the range of 3 to 8.
            garageCamera.distance = garageCamera.targetDistance = 5f;
            garageCamera.minDistance = 3f;
            garageCamera.maxDistance = 8f;
            garageCamera.canMove = true;
            garageCamera.canAuto = true;
            garageCamera.transform.rotation = Quaternion.Euler(20f, 220f, 0f);
            Camera menuCamera = Make.Add<Camera>("MenuCamera", null);

            GameObject canvas = Shared.Canvas();
            MenuController menu = Make.Script<MenuController>(canvas);
            menu.garageCameraController = garageCamera;
            menu.menuCamera = menuCamera;
            menu.containerGO = Make.Obj("containerGO", menu.gameObject);
            // Unlike the other menu parts, the play-now object hangs directly under the menu
            // object, not under containerGO.
            menu.playnowGO = Make.Obj("playnowGO", menu.gameObject);
            Make.Label("label", menu.playnowGO, "PLAY NOW");
            menu.freerewardGo = Make.Obj("freerewardGo", menu.containerGO);
            menu.freerewardGo.AddComponent<Animation>();
            // The menu receives both cameras before Make.Fill, and the garage and settings
            // controllers afterwards.
            Make.Fill(menu, menu.containerGO);

            SharedMenusController shared = Make.Script<SharedMenusController>(canvas);
            shared.containerGO = Make.Obj("containerGO", shared.gameObject);
            shared.centerBG = Make.Hidden(Make.Obj("centerBG", shared.gameObject));
            shared.miniGameBG = Make.Hidden(Make.Obj("miniGameBG", shared.gameObject));
            Make.Fill(shared, shared.containerGO);

            GarageController garageUI = Make.Script<GarageController>(canvas);
            // The garage UI places cars under carPos, which belongs to the Garage root, not the
            // canvas.
            garageUI.carContainer = carPos.transform;
            garageUI.containerGO = Make.Obj("containerGO", garageUI.gameObject);
            Make.Label("label", garageUI.containerGO, "SELECT CAR");
            menu.garageController = garageUI;

            LevelMenu(canvas);
            ModeSelect(canvas);
            DailyBonus(canvas);
            Store(canvas);
            MiniGame(canvas);
            PassCode(canvas);
            // Shared.Settings creates the settings panel and returns its controller, which the
            // menu keeps.
            menu.settingsController = Shared.Settings(canvas);

            StarterPackController starterPack = Make.Script<StarterPackController>(canvas);
            starterPack.container = Make.Hidden(Make.Obj("container", starterPack.gameObject));
            Make.Fill(starterPack, starterPack.container);

            ShareController share = Make.Script<ShareController>(canvas);
            share.containerGO = Make.Hidden(Make.Obj("containerGO", share.gameObject));
            share.text = Make.Label("text", share.containerGO, "SHARE");
            // The share panel holds exactly one object in hideObjects, named "shareButton".
            share.hideObjects = new[] { Make.Obj("shareButton", share.containerGO) };

            FreeCarPopupController freeCar = Make.Script<FreeCarPopupController>(canvas);
            freeCar.container = Make.Hidden(Make.Obj("container", freeCar.gameObject));
            Make.Fill(freeCar, freeCar.container);

            HighlightController highlight = Make.Script<HighlightController>(canvas);
            highlight.container = Make.Hidden(Make.Obj("container", highlight.gameObject));

            ExitPopup exit = Make.Script<ExitPopup>(canvas);
            exit.GO = Make.Obj("GO", exit.gameObject);
            Make.Label("label", exit.GO, "QUIT?");
            // The exit popup refers to the same containerGO that the menu owns.
            exit.menuContainer = menu.containerGO;

            Shared.Popup(canvas);
            // The game scene passes true here, and this scene passes false.
            Shared.Loading(canvas, false);
        }

        // The singletons that live across scenes, on one root; a later copy destroys itself.
        private static void Singletons()
        {
            // Every singleton component is added to this one root object.
            GameObject root = new GameObject("OnlineSettings");
            root.AddComponent<ApplicationController>().cars = Data.Cars();
            root.AddComponent<DataController>();

            CarSelect carSelect = root.AddComponent<CarSelect>();
            // The car prefabs are copied into a new list, while the tire prefabs are assigned as
            // Prefabs.Tires itself.
            carSelect.CarPrefab = new List<GameObject>(Prefabs.Cars);
            carSelect.Tiers_Prefab = Prefabs.Tires;
            // There are two tire textures and two decal textures, the same number as the tire and
            // decal options each car gets in Data.
            carSelect.Tires = new Texture[] { new Texture2D(64, 64), new Texture2D(64, 64) };
            carSelect.Decals = new Texture[] { new Texture2D(64, 64), new Texture2D(64, 64) };
            carSelect.Decals_cartexture = new Texture[] { new Texture2D(256, 256), new Texture2D(256, 256) };

            root.AddComponent<OnlineSettings>().settings = Data.Settings();

            newAbCarMag abMag = root.AddComponent<newAbCarMag>();
            abMag.abCarimg = Make.Hidden(Make.Obj("abCarimg", root));
            abMag.abCarimg.AddComponent<RawImage>();
            // A single level is listed, "cityday", marked unlocked, released and downloaded. The
            // level menu's first item shows that same name.
            abMag.levels = new List<LevelData> { new LevelData { id = "cityday", SubVersion = string.Empty, Subpkg = string.Empty, sceneBg = string.Empty, isUnlocked = true, isReleased = true, isDownloaded = true } };

            MenuSoundController sound = root.AddComponent<MenuSoundController>();
            sound.pool = Data.Pools();
            Make.Fill(sound, root);

            PlateRenderer plate = root.AddComponent<PlateRenderer>();
            // The plate camera is a component on the root itself and renders into a 256 x 128
            // texture with a 16-bit depth buffer.
            plate.plateCamera = root.AddComponent<Camera>();
            plate.plateCamera.targetTexture = new RenderTexture(256, 128, 16);
            plate.euMembers = new List<string> { "AT", "BE", "DE", "ES", "FR", "IT", "NL", "PL" };
            Make.Fill(plate, root);
        }

        private static void LevelMenu(GameObject canvas)
        {
            LevelMenuController levels = Make.Script<LevelMenuController>(canvas);
            levels.containerGO = Make.Hidden(Make.Obj("containerGO", levels.gameObject));
            ScrollRect scroll = Make.Add<ScrollRect>("levelScroll", levels.containerGO);
            GameObject list = Make.Obj("LevelPanelList", scroll.gameObject);
            scroll.content = (RectTransform)list.transform;
            // itemSize 200 matches the spacing of the items below, which sit at x = i * 200, so
            // item 3 is at 600.
            list.AddComponent<GridAndLoop>().itemSize = 200f;
            levels.LevelPanelList = list.transform;
            // Eight items are made, and only the first has a name.
            for (int i = 0; i < 8; i++)
            {
                LevelItem item = Make.Add<LevelItem>("LevelItem" + i, list);
                item.transform.localPosition = new Vector3(i * 200f, 0f, 0f);
                Make.Label("Name", item.gameObject, i == 0 ? "cityday" : string.Empty);
                Make.Add<RawImage>("img", item.gameObject);
                // Each item holds a "Tips" object, passed through Make.Hidden, carrying "COMING
                // SOON". Its Download, Updating and Release objects also go through Make.Hidden,
                // each has a label, and only these three are stored on the LevelItem.
                Make.Label("label", Make.Hidden(Make.Obj("Tips", item.gameObject)), "COMING SOON");
                item.Download = Make.Hidden(Make.Obj("Download", item.gameObject));
                Make.Label("label", item.Download, "DOWNLOAD");
                item.Updating = Make.Hidden(Make.Obj("Updating", item.gameObject));
                Make.Label("label", item.Updating, "UPDATE");
                item.Release = Make.Hidden(Make.Obj("Release", item.gameObject));
                Make.Label("label", item.Release, "RELEASE");
            }
            Make.Fill(levels, levels.containerGO);
        }

        // Four game modes, in the order that their high scores are read: one-way, two-way, free ride,
        // time attack.
        private static void ModeSelect(GameObject canvas)
        {
            ModeSelectController modes = Make.Script<ModeSelectController>(canvas);
            modes.containerGO = Make.Hidden(Make.Obj("containerGO", modes.gameObject));
            // Each entry makes a button under containerGO with its own high-score label. The array
            // order must follow the comment above, since that order is stated as the order in
            // which high scores are read.
            modes.gameModes = new[]
            {
                Mode(modes, "oneWay", GameType.CLASSIC, LaneType.ONE_WAY),
                Mode(modes, "twoWay", GameType.CLASSIC, LaneType.TWOLANES),
                Mode(modes, "freeRide", GameType.FREE_RIDE, LaneType.ONE_WAY),
                Mode(modes, "timeAttack", GameType.TIME_ATTACK, LaneType.ONE_WAY)
            };
        }

        private static GameModeData Mode(ModeSelectController modes, string name, GameType gameType, LaneType laneType)
        {
            GameObject button = Make.Obj(name, modes.containerGO);
            return new GameModeData { go = button, gameType = gameType, laneType = laneType, highScoreLabel = Make.Label("highScoreLabel", button, string.Empty) };
        }

        private static void DailyBonus(GameObject canvas)
        {
            DailyBonusController daily = Make.Script<DailyBonusController>(canvas);
            daily.container = Make.Hidden(Make.Obj("container", daily.gameObject));
            // The arrays are indexed by day minus one, so day 4 gives 7000 coins and 2 tickets.
            // The objects are named day1 to day4.
            int[] coins = { 0, 2000, 5000, 7000 };
            int[] tickets = { 1, 1, 1, 2 };
            for (int i = 0; i < 4; i++)
            {
                daily.dailyBonuses.Add(Make.Fill(new DailyBonus { coins = coins[i], tickets = tickets[i] }, Make.Obj("day" + (i + 1), daily.container)));
            }
        }

        private static void Store(GameObject canvas)
        {
            StoreController store = Make.Script<StoreController>(canvas);
            store.storeGO = Make.Hidden(Make.Obj("storeGO", store.gameObject));
            store.paidTabGO = Make.Obj("paidTabGO", store.storeGO);
            store.freeTabGO = Make.Hidden(Make.Obj("freeTabGO", store.storeGO));
            // Six highlight objects sit under storeGO, named highlight0 to highlight5.
            store.Hightlights = new GameObject[6];
            for (int i = 0; i < store.Hightlights.Length; i++)
            {
                store.Hightlights[i] = Make.Obj("highlight" + i, store.storeGO);
            }
            // Packs come from a new Settings() call. Each gets an object on the paid tab, named
            // coinPack0, coinPack1 and so on, and its CoinPack carries the pack's id.
            List<CoinPackData> packs = Data.Settings().coinPacks;
            store.coinPacks = new CoinPack[packs.Count];
            for (int i = 0; i < packs.Count; i++)
            {
                GameObject container = Make.Obj("coinPack" + i, store.paidTabGO);
                store.coinPacks[i] = Make.Fill(new CoinPack { id = packs[i].id, container = container }, container);
            }
            // The six free offers all sit on the free tab and are each built by Offer.
            store.offerFacebook = Offer("offerFacebook", store.freeTabGO);
            store.offerGooglePlus = Offer("offerGooglePlus", store.freeTabGO);
            store.offerRate = Offer("offerRate", store.freeTabGO);
            store.offerVideo = Offer("offerVideo", store.freeTabGO);
            store.gameOffer1 = Offer("gameOffer1", store.freeTabGO);
            store.gameOffer2 = Offer("gameOffer2", store.freeTabGO);
            Make.Fill(store, store.storeGO);
        }

        /// <summary>
        /// Builds one offer: a container with a coin label carrying a Text, plus a complete label
        /// and a big tick, both passed through Make.Hidden, then calls Make.Fill on the container.
        /// </summary>
        private static FreeOffer Offer(string name, GameObject parent)
        {
            GameObject container = Make.Obj(name, parent);
            FreeOffer offer = new FreeOffer { containerGO = container, coinLabelGO = Make.Obj("coinLabelGO", container) };
            offer.coinLabelGO.AddComponent<Text>();
            offer.completeLabelGO = Make.Hidden(Make.Obj("completeLabelGO", container));
            offer.bigTickGO = Make.Hidden(Make.Obj("bigTickGO", container));
            return Make.Fill(offer, container);
        }

        // The prize wheel: a strip of pieces 250 wide that slides under a pin, and the tickets popup.
        private static void MiniGame(GameObject canvas)
        {
            MiniGameController wheel = Make.Script<MiniGameController>(canvas);
            GameObject container = Make.Hidden(Make.Obj("container", wheel.gameObject));
            wheel.container = container.transform;
            wheel.tickets_id = "tickets";
            wheel.wheelAnimation = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            // Piece stores the weight in both count and realCount. The seven weights sum to 14.
            wheel.pieceDatas = new[]
            {
                Piece(MiniGamePieceType.COIN, 500, 4),
                Piece(MiniGamePieceType.COIN, 2000, 3),
                Piece(MiniGamePieceType.COIN, 10000, 1),
                Piece(MiniGamePieceType.TICKET, 1, 3),
                Piece(MiniGamePieceType.TICKET, 3, 1),
                Piece(MiniGamePieceType.CAR, 1, 1),
                Piece(MiniGamePieceType.TIRE, 1, 1)
            };
            // Seven pieces of width 250 give 1750.
            wheel.totalLength = 250f * wheel.pieceDatas.Length;
            wheel.pieces = (RectTransform)Make.Obj("pieces", container).transform;
            wheel.pieces.gameObject.AddComponent<Rigidbody2D>();
            for (int i = 0; i < wheel.pieceDatas.Length; i++)
            {
                MiniGamePiece piece = Make.Add<MiniGamePiece>("piece" + i, wheel.pieces.gameObject);
                // Piece i is centred at 125 + 250i, so piece 0 spans 0 to 250 and piece 6 spans
                // 1500 to 1750, ending exactly at totalLength.
                piece.transform.localPosition = new Vector3(125f + 250f * i, 0f, 0f);
                // Each collider is as wide as its piece. The Rigidbody2D belongs to the strip that
                // holds them all.
                piece.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(250f, 100f);
                MiniGamePieceData data = wheel.pieceDatas[i];
                // Each piece gets a new MiniGamePieceData holding the same four values.
                piece.data = new MiniGamePieceData { type = data.type, amount = data.amount, count = data.count, realCount = data.realCount };
                Make.Fill(piece, piece.gameObject);
                // Coin and ticket pieces show the amount and the type's name, for example "500
                // COIN". Car and tire pieces show empty text.
                piece.text.text = data.type == MiniGamePieceType.COIN || data.type == MiniGamePieceType.TICKET ? data.amount + " " + data.type : string.Empty;
                // These six components are not created in this method, so they must exist after
                // Make.Fill. Their objects start inactive.
                foreach (Component hidden in new Component[] { piece.carTexture, piece.tireTexture, piece.tireCarTexture, piece.button, piece.youwinLabel, piece.iconClose })
                {
                    hidden.gameObject.SetActive(false);
                }
            }
            wheel.topPin = Make.Obj("topPin", container).transform;
            // The pin sits at x = 0 and y = 60. Its 10 x 200 collider is a trigger.
            wheel.topPin.localPosition = new Vector3(0f, 60f, 0f);
            BoxCollider2D pin = wheel.topPin.gameObject.AddComponent<BoxCollider2D>();
            pin.size = new Vector2(10f, 200f);
            pin.isTrigger = true;
            wheel.fadeSprite = Make.Add<Image>("fadeSprite", container);
            wheel.fadeSprite.enabled = false;
            Make.Fill(wheel, container);
            // The three rain effects must also exist once Make.Fill has run, and each starts
            // inactive.
            wheel.coinRain7Seconds.SetActive(false);
            wheel.coinRain3Seconds.SetActive(false);
            wheel.confettiRain2Seconds.SetActive(false);

            Ticketspop tickets = Make.Script<Ticketspop>(canvas);
            tickets.container = Make.Hidden(Make.Obj("container", tickets.gameObject));
            tickets.des = Make.Label("des", tickets.container, string.Empty);
        }

        /// <summary>
        /// The weight is written to both count and realCount.
        /// </summary>
        private static MiniGamePieceData Piece(MiniGamePieceType type, int amount, int weight)
        {
            return new MiniGamePieceData { type = type, amount = amount, count = weight, realCount = weight };
        }

        private static void PassCode(GameObject canvas)
        {
            PassCodeController pass = Make.Script<PassCodeController>(canvas);
            // The friend-key group is passed through Make.Hidden. The self group stays visible,
            // and only its key part and wait label are passed through Make.Hidden.
            pass.container = Make.Hidden(Make.Obj("container", pass.gameObject));
            pass.forFriendKey = Make.Hidden(Make.Obj("forFriendKey", pass.container));
            pass.forFriendKeyWait = Make.Obj("forFriendKeyWait", pass.forFriendKey);
            pass.forFriendKeyLabel = Make.Obj("forFriendKeyLabel", pass.forFriendKey);
            pass.forFriendKeyCode = Make.Obj("forFriendKeyCode", pass.forFriendKey);
            pass.forFriendKeyCode.AddComponent<Text>();
            pass.forSelfGroupGO = Make.Obj("forSelfGroupGO", pass.container);
            pass.forSelfDescription = Make.Obj("forSelfDescription", pass.forSelfGroupGO);
            pass.forSelfButton = Make.Obj("forSelfButton", pass.forSelfGroupGO);
            pass.forSelfKey = Make.Hidden(Make.Obj("forSelfKey", pass.forSelfGroupGO));
            pass.forSelfKeyInput = Make.Obj("forSelfKeyInput", pass.forSelfKey);
            pass.keyInput = Make.Add<InputField>("keyInput", pass.forSelfKeyInput);
            pass.forSelfKeyButton = Make.Obj("forSelfKeyButton", pass.forSelfKey);
            pass.forSelfKeyWait = Make.Hidden(Make.Obj("forSelfKeyWait", pass.forSelfKey));
            Make.Label("label", pass.forSelfKeyWait, "PLEASE WAIT");
            // Three key images are made directly under the container, each with a fill amount of
            // 0.
            pass.keyOn = new Image[3];
            for (int i = 0; i < pass.keyOn.Length; i++)
            {
                pass.keyOn[i] = Make.Add<Image>("keyOn" + i, pass.container);
                pass.keyOn[i].fillAmount = 0f;
            }
            Make.Fill(pass, pass.container);
        }
    }
}
