// The garage, plate, garage camera, share, extra data, level list, image cache, mode select, prize
// wheel, store and pass code; then the rules that they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests of the menu screens that come before a race, built on GameTest: each test runs in a
    /// new data folder with fresh static state and fails if the game logs an error. Two of the
    /// folders below are fixed device paths shared by every run, so names placed there carry the
    /// per-test id and are listed in deviceFiles for removal.
    /// </summary>
    public class GarageJobTests : GameTest
    {
        /// <summary>
        /// Folder the game reads downloaded bundles from; tests name a level bundle as the
        /// lowercased scene name followed by its version, as in "mesa" + id + "3" for Mesa version
        /// 3.
        /// </summary>
        private const string BundleFolder = "/storage/emulated/0/.android/.xxracefever/";
        /// <summary>
        /// Folder of the image cache, where each file is named by the MD5 hash of its URL, as
        /// CacheFile computes it.
        /// </summary>
        private const string ImageFolder = "/storage/emulated/0/.android/.imgcache/.img/";

        // Device files that a test made, deleted at its end; names carry this test's id.
        private readonly List<string> deviceFiles = new List<string>();
        /// <summary>
        /// The first eight hex characters of a new GUID, appended to car and scene names so that
        /// files from one run in the shared device folders do not clash with another run's.
        /// </summary>
        private readonly string id = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Device files go first, then base.Dispose checks the log and deletes DataPath. Paths the
        /// game never wrote are listed too, such as those the image test expects to stay absent;
        /// File.Delete does nothing for a missing file in an existing folder.
        /// </summary>
        public override void Dispose()
        {
            foreach (string file in deviceFiles)
            {
                File.Delete(file);
            }
            base.Dispose();
        }

        private string Png(string name, int width, int height)
        {
            string path = Path.Combine(DataPath, name);
            File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
            return path;
        }

        // The image cache's file of a URL, deleted at the end.
        private string CacheFile(string url)
        {
            // Only computes the path and registers it for deletion; the game's cache writes the
            // file. The URLs used hold DataPath or id, so their hashes, and so the cache files,
            // differ from run to run.
            string path = ImageFolder + AsyncImageDownload.calculateMD5Hash(url);
            deviceFiles.Add(path);
            return path;
        }

        // A downloaded bundle in the device folder.
        private void Bundle(string fileName)
        {
            // CreateDirectory does nothing if the folder exists; the file is listed so it is
            // removed at the end of the test.
            Directory.CreateDirectory(BundleFolder);
            File.WriteAllText(BundleFolder + fileName, "bundle");
            deviceFiles.Add(BundleFolder + fileName);
        }

        /// <summary>
        /// Builds one scene entry of the extra-data JSON. Values are joined in without escaping, so
        /// names and pictures must hold no quote or backslash.
        /// </summary>
        private static string Scene(string name, string version, string picture)
        {
            // SubPackage is "com.example." plus the lowercased name: Scene("Dune" + id, "2", "")
            // gives "com.example.dune" + id, the package the tests later expect in RiseSdk.GetApp
            // and RISESDK_INSTALLED_APPS.
            return "{\"SceneBg\": \"" + picture + "\", \"SubPackage\": \"com.example." + name.ToLower() + "\", \"SceneName\": \"" + name
                + "\", \"Subversion\": \"" + version + "\"}";
        }

        /// <summary>
        /// Builds one car entry with fixed stats, read back by the extra-data test as maxSpeed 210,
        /// braking 55, handling 75, acceleration 42.
        /// </summary>
        private static string AbCar(int insertIndex, string name, string picture)
        {
            return "{\"InsertIndex\": " + insertIndex + ", \"name\": \"" + name + "\", \"CarModelmg\": \"" + picture + "\", \"maxSpeed\": 210, "
                + "\"braking\": 55, \"handling\": 75, \"acceleration\": 42, \"otherpkgName\": \"com.example.rally\", \"color\": 2, \"hasExtraLife\": 1}";
        }

        /// <summary>
        /// Wraps cars, already joined as raw text, and scenes into one document; an empty cars
        /// string gives an empty AB_Cars array, and no scenes gives an empty scenes array.
        /// </summary>
        private static string ExtraJson(int version, string cars, params string[] scenes)
        {
            return "{\"version\": " + version + ", \"AB_Cars\": [" + cars + "], \"scenes\": [" + string.Join(", ", scenes) + "]}";
        }

        // A new run with the server's extra data, which the SDK hands on at the first frame.
        private void StartWithExtraData(string json)
        {
            // The file sits in DataPath and is deleted with it. RISESDK_EXTRA_DATA stays set for
            // any later Restart in the same test until a test clears it, and GameTest's
            // constructor clears it before the next test.
            File.WriteAllText(Path.Combine(DataPath, "extra.json"), json);
            Environment.SetEnvironmentVariable("RISESDK_EXTRA_DATA", Path.Combine(DataPath, "extra.json"));
            Restart();
        }

        /// <summary>
        /// Runs at most 500 frames with a 5 ms sleep after each, so background loads and HTTP
        /// replies have real time to finish. It returns without failing when the condition never
        /// comes true, which leaves the next assertion to report it.
        /// </summary>
        private static void FramesUntil(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++)
            {
                Engine.Frame();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Colour of the current garage car's material; this throws while currentCar is null, as it
        /// is while a bundle car's picture is shown instead of a model.
        /// </summary>
        private static Color BodyColor()
        {
            return GarageController.instance.currentCar.GetComponent<Renderer>().material.color;
        }

        /// <summary>
        /// Saved choices made before Restart must come back in the garage: Sedan bought, index 1
        /// for colour, decal and tires, a plate, and lastSelectedCarIndex 1. Browsing and
        /// cancelling must return to Sedan, and selecting must carry it into the race.
        /// </summary>
        [Fact]
        public void GarageShowsSavedCarBrowsesCancelsAndHandsSelectedCarToRace()
        {
            DataController.instance.setCarPurchased("Sedan", true);
            DataController.instance.setLastSelectedColorForCar("Sedan", 1);
            DataController.instance.setLastSelectedDecalForCar("Sedan", 1);
            DataController.instance.setLastSelectedTiresForCar("Sedan", 1);
            DataController.instance.setPlateForCar("Sedan", "SED 01");
            DataController.instance.lastSelectedCarIndex = 1;
            Restart();
            // Set after Restart, so the saved data and the host's start have already run with the
            // original folder.
            ApplicationController.instance.cars[0].availableTires[0].folder = "lowpoly";

            Do("click MenuController buttonPlaynowClicked", "wait 1");
            CarController car = GarageController.instance.currentCar;
            Assert.Equal("Sedan", car.model);
            // Colour index 1 on Sedan shows as blue; the saved decal index switches the body to
            // the BodyWithDecal shader.
            Assert.Equal(Color.blue, BodyColor());
            Assert.Equal("BodyWithDecal", car.GetComponent<Renderer>().material.shader.name);
            Assert.Equal("tire1(Clone)", car.tireContainers[0].GetChild(0).name);
            Assert.Equal("SED 01", PlateRenderer.instance.textMesh.text);

            // Select on Coupe leaves the menu in CARSELECT, while Select on Sedan at 241 moves on
            // to LEVELSELECT.
            Do("click GarageController buttonNextClicked", "click GarageController buttonSelectClicked");
            Assert.Equal("Coupe", GarageController.instance.currentCar.model);
            Assert.Equal(MenuState.CARSELECT, MenuController.menuState);
            Do("click GarageController buttonNextClicked");
            Assert.Equal("Hatchback", GarageController.instance.currentCar.model);
            Assert.Equal(Color.red, BodyColor());
            Assert.Equal("tire0(Clone)", GarageController.instance.currentCar.tireContainers[3].GetChild(0).name);
            // Previous back to Coupe, then Cancel: the garage returns to the saved Sedan, not the
            // car last browsed to.
            Do("click GarageController buttonPreviousClicked", "click GarageController buttonCancelClicked");
            Assert.Equal("Sedan", GarageController.instance.currentCar.model);

            Do("click GarageController buttonSelectClicked");
            Assert.Equal(MenuState.LEVELSELECT, MenuController.menuState);
            Assert.Equal("Sedan", ApplicationController.selectedCar);
            // The race's car index equals the lastSelectedCarIndex saved above.
            Assert.Equal(1, ApplicationController.curentcarindex);
            // LevelItem0 is the built-in level; a mode click and three seconds of waiting load the
            // "game" scene, whose CarController must carry the chosen model.
            Do("click LevelItem0 buttonLevelClicked", "click ModeSelectController buttonModeClicked oneWay", "wait 3");
            Assert.Equal("game", Engine.LoadedScene);
            Assert.Equal("Sedan", CarController.instance.model);
        }

        /// <summary>
        /// A press held for half a second opens no keyboard; a quick tap does. The plate text comes
        /// from what is typed, and the EU badge and country text follow OnlineSettings' country
        /// code.
        /// </summary>
        [Fact]
        public void QuickTapOnPlateOpensKeyboardAndTypedPlateIsSavedAndDrawn()
        {
            Do("click MenuController buttonPlaynowClicked", "wait 1", "send plate OnMouseDown", "wait 0.5", "send plate OnMouseUp");
            Assert.Null(TouchScreenKeyboard.Current);

            Do("send plate OnMouseDown", "send plate OnMouseUp");
            // A quick tap opens the keyboard holding the plate's current text, here the default
            // plate.
            Assert.Equal("DRARERO", TouchScreenKeyboard.Current.text);
            Do("keyboard B 1234");
            Assert.Equal("B 1234", PlateRenderer.instance.textMesh.text);
            Assert.Equal("DE", PlateRenderer.instance.countryTextMesh.text);
            Assert.True(PlateRenderer.instance.euGO.activeSelf);

            // Changed at run time, so the next plate drawn uses it: with "US" the EU badge is
            // hidden.
            OnlineSettings.instance.settings.countryCode = "US";
            // The typed text arrives only after browsing and a Select, and the test expects it on
            // the car shown then, Hatchback, with the garage container still active.
            Do("send plate OnMouseDown", "send plate OnMouseUp", "click GarageController buttonNextClicked", "click GarageController buttonPreviousClicked",
                "click GarageController buttonPreviousClicked", "click GarageController buttonSelectClicked", "keyboard NY 55");
            Assert.Equal("Hatchback", GarageController.instance.currentCar.model);
            Assert.True(GarageController.instance.containerGO.activeSelf);
            Assert.Equal("NY 55", PlateRenderer.instance.textMesh.text);
            Assert.False(PlateRenderer.instance.euGO.activeSelf);

            // The plate was saved through DataController into the data folder, which Restart
            // keeps, so the new run reads it back.
            Restart();
            Assert.Equal("NY 55", DataController.instance.getPlateForCar("Hatchback"));
        }

        /// <summary>
        /// Orbit, zoom and framing of the garage camera, checked through its transform and fields
        /// after scripted mouse, touch and wait commands.
        /// </summary>
        [Fact]
        public void GarageCameraOrbitsWithinPitchLimitsZoomsWithinRangeAndAutoRotates()
        {
            Do("click MenuController buttonPlaynowClicked", "wait 1");
            GarageCameraController cam = GarageCameraController.instance;
            Transform t = cam.transform;
            // The start pitch is about 12 degrees; eulerAngles.x runs from 0 to 360, so the pitch
            // checks below hold only while it stays positive.
            Assert.InRange(t.eulerAngles.x, 11f, 13f);
            float yaw = t.eulerAngles.y;
            Do("wait 2");
            // Two seconds of auto-rotation turn the yaw by 6 degrees, about 3 a second; adding 360
            // and taking the remainder keeps the difference right when the yaw wraps past 360.
            Assert.Equal(6f, (t.eulerAngles.y - yaw + 360f) % 360f, 0);

            // Start values that any real pitch replaces: lowest starts above and highest below the
            // expected ranges.
            float lowest = 90f, highest = 0f;
            Do("mouse 640 360 drag", "mouse 640 360 down");
            // Drags the pointer upward in 60-pixel steps far past the screen; however far it goes,
            // the pitch must stop between 50 and 60.
            for (int y = 300; y > -3000; y -= 60)
            {
                Do("mouse 640 " + y + " drag");
                highest = Mathf.Max(highest, t.eulerAngles.x);
            }
            // Measured again after a second in case the camera keeps easing after the last drag.
            Do("wait 1");
            highest = Mathf.Max(highest, t.eulerAngles.x);
            Assert.InRange(highest, 50f, 60f);
            // Drags back down past the other edge; the pitch must stop between 10 and 20.
            for (int y = -3000; y < 3000; y += 60)
            {
                Do("mouse 640 " + y + " drag");
                lowest = Mathf.Min(lowest, t.eulerAngles.x);
            }
            Do("wait 1", "mouse 640 3000 up");
            lowest = Mathf.Min(lowest, t.eulerAngles.x);
            Assert.InRange(lowest, 10f, 20f);

            // Two touches 100 pixels apart, then 700 apart: spreading the fingers must set the
            // target distance to its minimum, and pinching back to 100 to its maximum.
            Input.SetTouches(new Touch { position = new Vector2(600, 300) }, new Touch { position = new Vector2(700, 300) });
            Engine.Frame();
            Input.SetTouches(new Touch { position = new Vector2(300, 300) }, new Touch { position = new Vector2(1000, 300) });
            Engine.Frame();
            Assert.Equal(cam.minDistance, cam.targetDistance);
            Input.SetTouches(new Touch { position = new Vector2(600, 300) }, new Touch { position = new Vector2(700, 300) });
            Engine.Frame();
            Assert.Equal(cam.maxDistance, cam.targetDistance);
            // With no touches, the real distance eases to the target; two seconds bring it to
            // maxDistance within one decimal.
            Input.SetTouches();
            Do("wait 2");
            Assert.Equal(cam.maxDistance, cam.distance, 1);

            // The PLAYNOW view moves the camera to a fixed distance and target and stops the user
            // from orbiting; PICKER moves the target back and allows it again.
            cam.setCameraType(CameraType.PLAYNOW);
            Do("wait 0.6");
            Assert.Equal(2.48f, cam.distance, 2);
            Assert.InRange(Vector3.Distance(new Vector3(2.6f, 0.5f, 0.5f), cam.target.localPosition), 0f, 0.1f);
            Assert.False(cam.canMove);
            cam.setCameraType(CameraType.PICKER);
            Do("wait 0.6");
            Assert.InRange(Vector3.Distance(new Vector3(0f, 0.3f, 0f), cam.target.localPosition), 0f, 0.1f);
            Assert.True(cam.canMove);
        }

        /// <summary>
        /// Picture mode hides the garage and its labels; sharing saves a screenshot into the data
        /// folder and hands it to Android, and Escape brings the garage back.
        /// </summary>
        [Fact]
        public void SharePictureModeHidesGarageAndSharesScreenshot()
        {
            Do("click MenuController buttonPlaynowClicked", "wait 1", "click ShareController buttonPictureClicked");
            Assert.True(ShareController.isOpen);
            Assert.False(GarageController.instance.containerGO.activeSelf);
            Assert.DoesNotContain("SELECT CAR", Show());

            Do("click ShareController buttonPictureShareClicked");
            // Single throws unless exactly one PNG was written; its first four bytes must be the
            // PNG signature.
            string png = Directory.GetFiles(DataPath, "*.png").Single();
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
            Assert.Contains(Engine.Log, l => l.StartsWith("Android: android.net.Uri.parse") && l.Contains("file://" + png));
            Assert.Contains(Engine.Log, l => l.StartsWith("Android: ") && l.Contains(".startActivity(android.content.Intent)"));
            Assert.True(ShareController.instance.hideObjects[0].activeSelf);

            Do("key Escape");
            Assert.False(ShareController.isOpen);
            Assert.Contains("SELECT CAR", Show());
            Assert.Equal(MenuState.CARSELECT, MenuController.menuState);
        }

        /// <summary>
        /// Server data with one bundle car and one scene: the car joins the garage list with its
        /// stats, default colours, prices and tires, its picture loads, the scene joins the levels,
        /// and version and raw JSON are stored.
        /// </summary>
        [Fact]
        public void ExtraDataFromServerAddsBundleCarAndScenesAndKeepsVersions()
        {
            string picture = "file://" + Png("rally.png", 160, 96);
            string json = ExtraJson(3, AbCar(4, "Rally" + id, picture), Scene("Dune" + id, "2", string.Empty));
            // Registers the cache file of the picture so the copy the game saves is removed at the
            // end.
            CacheFile(picture);
            StartWithExtraData(json);
            Do("wait 0.1");
            List<CarData> cars = ApplicationController.instance.cars;
            // Three built-in cars plus the one from the server.
            Assert.Equal(4, cars.Count);
            CarData rally = cars[3];
            Assert.Equal("Rally" + id, rally.model);
            Assert.True(rally.IsAbCAR);
            Assert.True(rally.hasExtraLife);
            Assert.Equal(new[] { 210f, 55f, 75f, 42f }, new[] { rally.maxSpeed, rally.braking, rally.handling, rally.acceleration });
            Assert.Equal(new[] { Color.white, Color.blue, Color.red }, rally.availableColors.Select(c => c.color));
            Assert.Equal(new[] { 0, 1000, 2000 }, rally.availableColors.Select(c => c.price));
            Assert.Equal(new[] { "0", "1" }, rally.availableTires.Select(c => c.folder));
            // The picture is keyed by list index: InsertIndex 4 gives key 3 here, and InsertIndex
            // 5 gives key 4 for Baja below.
            FramesUntil(() => newAbCarMag.Instance.CarLoadBG.ContainsKey(3));
            Assert.Equal(160, newAbCarMag.Instance.CarLoadBG[3].width);

            // Built-in level first, then the server's scene, then an entry with a null id, which
            // the level list shows as COMING SOON.
            Assert.Equal(new[] { "cityday", "Dune" + id, null }, newAbCarMag.Instance.levels.Select(l => l.id));
            Assert.Equal("com.example.dune" + id, newAbCarMag.Instance.levels[1].Subpkg);
            Assert.Equal("2", DataController.GetLoadSceneVersion("Dune" + id));
            Assert.Equal(3, ReadExtraJson.getExtraDataVersion());
            Assert.Equal(json, PlayerPrefs.GetString("ExtDt"));
        }

        /// <summary>
        /// The level list shows a built-in item, an item to download and a COMING SOON item. Only
        /// the built-in one leads to mode select; the downloadable one asks the SDK for its app
        /// instead.
        /// </summary>
        [Fact]
        public void LevelListShowsBuiltInDownloadableAndComingSoonItems()
        {
            StartWithExtraData(ExtraJson(1, string.Empty, Scene("Dune" + id, "2", string.Empty)));
            Do("wait 0.1", "click MenuController buttonPlaynowClicked", "wait 1", "click GarageController buttonSelectClicked");
            string shown = Show();
            Assert.Contains("LevelItem0/Name: cityday", shown);
            Assert.Contains("LevelItem1/Name: Dune" + id, shown);
            Assert.Contains("LevelItem1/Download/label: DOWNLOAD", shown);
            Assert.Contains("LevelItem2/Tips/label: COMING SOON", shown);
            Assert.DoesNotContain("LevelItem2/Name", shown);

            // Neither a level still to download nor the COMING SOON item opens mode select.
            Do("click LevelItem1 buttonLevelClicked", "click LevelItem2 buttonLevelClicked");
            Assert.Equal(MenuState.LEVELSELECT, MenuController.menuState);
            // OnClickItem on a level to download asks RiseSdk.GetApp for its package with a
            // referrer after it; nothing gets installed, so the label stays DOWNLOAD.
            Do("click LevelItem1 OnClickItem", "wait 0.5");
            Assert.Contains("RiseSdk.GetApp com.example.dune" + id + "&referrer=utm_source%3DFrom__", Engine.Log);
            Assert.Contains("LevelItem1/Download/label: DOWNLOAD", Show());

            Do("click LevelItem0 buttonLevelClicked");
            Assert.Equal(MenuState.MODESELECT, MenuController.menuState);
            Assert.Equal("cityday", ApplicationController.selectedLevelName);
            Assert.False(ApplicationController.IsABLevel);
        }

        /// <summary>
        /// The image cache with file and HTTP URLs: a loaded image is saved under the MD5 of its
        /// URL and served from there in a later run; duplicate requests, failures and back-to-back
        /// local loads are checked too.
        /// </summary>
        [Fact]
        public void ImageCacheDownloadsSavesUnderMd5AndLoadsFromDisk()
        {
            string source = Png("picture.png", 120, 80);
            string url = "file://" + source;
            string cached = CacheFile(url);
            Texture texture = null;
            int key = -1;
            // The callback gets the path, the texture and the key passed in; key stays -1 until
            // the callback runs, which is what FramesUntil waits for.
            AsyncImageDownload.Instance.downloadImage(url, 7, (path, t, k) => { texture = t; key = k; });
            FramesUntil(() => key >= 0);
            Assert.Equal(7, key);
            Assert.Equal(120, texture.width);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(cached));

            // With the source gone and a new run, the texture can only come from the cache file,
            // and the log must show LoadLocalImage.
            File.Delete(source);
            Restart();
            texture = null;
            AsyncImageDownload.Instance.downloadImage(url, 8, (path, t, k) => texture = t);
            FramesUntil(() => texture != null);
            Assert.Equal(80, texture.height);
            Assert.Contains("LoadLocalImage", Engine.Log);

            // Binding to port 0 makes the system pick a free port, which is read and released so
            // HttpListener can serve on it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            byte[] served = new Texture2D(64, 200).EncodeToPNG();
            string httpUrl = "http://127.0.0.1:" + port + "/car-" + id + ".png";
            string httpCached = CacheFile(httpUrl);
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                // Answers exactly one request with a 64×200 PNG; the height of 200 shows the
                // texture came over HTTP.
                Task serving = server.GetContextAsync().ContinueWith(c =>
                {
                    c.Result.Response.OutputStream.Write(served, 0, served.Length);
                    c.Result.Response.Close();
                });
                texture = null;
                AsyncImageDownload.Instance.downloadImage(httpUrl, 9, (path, t, k) => texture = t);
                FramesUntil(() => texture != null);
                // Waited inside the using block so the listener is not disposed before the reply
                // is written.
                serving.Wait(5000);
            }
            Assert.Equal(200, texture.height);
            Assert.True(File.Exists(httpCached));

            // Two requests for one URL before either finishes must both get a texture of width 90.
            string twice = "file://" + Png("twice.png", 90, 60);
            CacheFile(twice);
            List<int> done = new List<int>();
            AsyncImageDownload.Instance.downloadImage(twice, 10, (path, t, k) => done.Add(t.width));
            AsyncImageDownload.Instance.downloadImage(twice, 11, (path, t, k) => done.Add(t.width));
            Do("wait 0.2");
            Assert.Equal(new[] { 90, 90 }, done);

            // Empty URL, missing file, a 2×2 image, a missing local path and the HTTP cache file:
            // only the last must give a texture, and the tiny and missing URLs must leave no cache
            // file.
            string tiny = "file://" + Png("tiny.png", 2, 2);
            string missing = "file://" + DataPath + "/missing.png";
            string[] notCached = { CacheFile(tiny), CacheFile(missing) };
            List<string> misses = new List<string>();
            Action<string, Texture, int> miss = (path, t, k) => misses.Add(t == null ? "none" : "texture");
            AsyncImageDownload.Instance.downloadImage(string.Empty, 1, miss);
            AsyncImageDownload.Instance.downloadImage(missing, 2, miss);
            AsyncImageDownload.Instance.downloadImage(tiny, 3, miss);
            AsyncImageDownload.Instance.loadLocalImage(DataPath + "/missing.png", 4, miss);
            AsyncImageDownload.Instance.loadLocalImage(httpCached, 5, miss);
            Do("wait 0.2");
            // Callbacks can come in any order, so they are sorted; "none" sorts before "texture".
            Assert.Equal(new[] { "none", "none", "none", "none", "texture" }, misses.OrderBy(m => m));
            Assert.DoesNotContain(notCached, File.Exists);

            // A second local load after the first has finished must not change the first's
            // texture: heights 50 and 70.
            Texture first = null, second = null;
            AsyncImageDownload.Instance.loadLocalImage(Png("first.png", 120, 50), 6, (path, t, k) => first = t);
            Do("wait 0.2");
            AsyncImageDownload.Instance.loadLocalImage(Png("second.png", 140, 70), 7, (path, t, k) => second = t);
            Do("wait 0.2");
            Assert.Equal(new[] { 50, 70 }, new[] { first.height, second.height });
        }

        /// <summary>
        /// Mode select shows the saved high score of each mode, Back returns to the level list, a
        /// bundle level loads its bundle from the device folder, and each mode sets the game and
        /// lane types.
        /// </summary>
        [Fact]
        public void ModeSelectShowsHighscoresAndLoadsGameWithLevelBundle()
        {
            // Set before the Restart inside StartWithExtraData and still expected in the labels
            // after it.
            DataController.instance.highscoreForOneWay = 1200;
            DataController.instance.highscoreForTwoWay = 3400;
            DataController.instance.highscoreForTimeAttack = 560;
            // File name = lowercased scene name + version 3, matching the Mesa scene below.
            Bundle("mesa" + id + "3");
            StartWithExtraData(ExtraJson(1, string.Empty, Scene("Mesa" + id, "3", string.Empty)));
            Do("wait 0.1");
            // The built-in cityday theme is registered under the level's name as the asset that
            // loading it returns.
            Engine.RegisterAsset("Mesa" + id, Resources.Load("Theme/cityday"));
            Do("click MenuController buttonPlaynowClicked", "wait 1", "click GarageController buttonSelectClicked", "click LevelItem1 buttonLevelClicked");
            string shown = Show();
            Assert.Contains("oneWay/highScoreLabel: 1200", shown);
            Assert.Contains("twoWay/highScoreLabel: 3400", shown);
            Assert.Contains("timeAttack/highScoreLabel: 560", shown);
            Do("click ModeSelectController buttonBackClicked");
            Assert.Equal(MenuState.LEVELSELECT, MenuController.menuState);

            // A level whose bundle is gone from the device stays in the menu; the Restart below clears the error it logs.
            File.Delete(BundleFolder + "mesa" + id + "3");
            Do("click LevelItem1 buttonLevelClicked", "click ModeSelectController buttonModeClicked oneWay", "wait 1");
            Assert.Equal("mainmenu", Engine.LoadedScene);
            Assert.Contains(Engine.Log, l => l.StartsWith("Error") && l.Contains("Load Bundle Faile"));
            Bundle("mesa" + id + "3");
            Do("click ModeSelectController buttonBackClicked");

            Do("click LevelItem1 buttonLevelClicked", "click ModeSelectController buttonModeClicked timeAttack", "wait 2");
            Assert.Equal("game", Engine.LoadedScene);
            Assert.Equal(GameType.TIME_ATTACK, ApplicationController.gameType);
            Assert.Equal(LaneType.ONE_WAY, ApplicationController.laneType);
            Assert.Equal("file://" + BundleFolder + "mesa" + id + "3", ApplicationController.instance.Sceneab.name);
            Assert.NotNull(LevelController.instance);

            // Without extra data the next run has only the built-in level, which StartRace picks
            // as LevelItem0.
            Environment.SetEnvironmentVariable("RISESDK_EXTRA_DATA", null);
            Restart();
            StartRace("twoWay");
            Assert.Equal("game", Engine.LoadedScene);
            // The twoWay mode gives two lanes and the classic game.
            Assert.Equal(LaneType.TWOLANES, ApplicationController.laneType);
            Assert.Equal(GameType.CLASSIC, ApplicationController.gameType);
        }

        /// <summary>
        /// The wheel asks for tickets when there are none, a spin costs one ticket, lasts 11 to 14
        /// seconds and pays only at its end, the winning piece stops under the top pin, and Back
        /// returns to the main menu.
        /// </summary>
        [Fact]
        public void PrizeWheelNeedsTicketSpendsOneAndPaysPieceUnderPin()
        {
            DataController.instance.tickets = 0;
            Do("click MenuController buttonBonusGameClicked", "click MiniGameController buttonSwipeClicked");
            MiniGameController wheel = MiniGameController.instance;
            Assert.True(MiniGameController.isOpen);
            Assert.True(Ticketspop.instance.container.activeSelf);
            Assert.Equal(ScriptLocalization.noticketsleft, Ticketspop.instance.des.text);
            Assert.False(wheel.isBusy);

            Do("click Ticketspop Close", "click MiniGameController buttonBuyTicketsClicked");
            // Buying tickets gives 10, with a loading overlay that is gone after 1.1 seconds.
            Assert.Equal(10, DataController.instance.tickets);
            Assert.True(LoadingController.instance.container.activeSelf);
            Do("wait 1.1");
            Assert.False(LoadingController.instance.container.activeSelf);

            int coins = DataController.instance.coins;
            Do("click MiniGameController buttonSwipeClicked");
            Assert.Equal(9, DataController.instance.tickets);
            Assert.InRange(wheel.totalSpinDuration, 11f, 14f);
            // At 10.5 seconds the wheel is still turning and has paid nothing.
            Do("wait 10.5");
            Assert.True(wheel.hasStartedSpinning > 0);
            Assert.Equal(coins, DataController.instance.coins);

            // 14.5 seconds in total, past the longest spin: the test expects a ticket prize, paid
            // in tickets and not coins.
            Do("wait 4");
            MiniGamePiece won = MiniGameController.activePiece;
            Assert.Equal(wheel.winningPiece, won);
            Assert.Equal(MiniGamePieceType.TICKET, won.data.type);
            Assert.Equal(9 + won.data.amount, DataController.instance.tickets);
            Assert.Equal(coins, DataController.instance.coins);
            // The winner must lie within 125 units either way of the pin.
            Assert.InRange(won.transform.position.x - wheel.topPin.position.x, -125f, 125f);
            // Ten more seconds for the wheel to finish its result, after which it is free and the
            // label shows the new count.
            Do("wait 10");
            Assert.False(wheel.isBusy);
            Assert.Equal((9 + won.data.amount).ToString(), wheel.ticketCountLabel.text);

            // The wheel's music, faded out by a result, starts again within the fade's second.
            AudioSource music = MenuSoundController.instance.miniGameMusicSource;
            MenuSoundController.stopMiniGameMusic(true);
            Do("wait 0.5");
            MenuSoundController.startMiniGameMusic();
            Do("wait 1");
            Assert.True(music.isPlaying);
            Assert.Equal(DataController.instance.musicVolume, music.volume);

            Do("click MiniGameController buttonBackClicked");
            Assert.False(MiniGameController.isOpen);
            Assert.Contains("PLAY NOW", Show());
        }

        /// <summary>
        /// Store tabs, a coin pack bought through the SMS tab with its loading overlay, and the
        /// free tab's offers; a game offer pays after five seconds away and shows as done after the
        /// tabs are switched.
        /// </summary>
        [Fact]
        public void StoreShowsPacksTabsLoadingAndFreeOffers()
        {
            Do("click SharedMenusController buttonStoreClicked");
            Assert.True(StoreController.isOpen);
            CoinPack pack = StoreController.instance.coinPacks[1];
            // N0 formats with the current culture, so the labels are compared in the same form.
            Assert.Equal(50000.ToString("N0"), pack.oldCoinsLabel.text);
            Assert.Equal(80000.ToString("N0"), pack.newCoinsLabel.text);
            Assert.Equal("$4.99", pack.priceLabel.text);
            // Six tab highlights; the first tab is selected on opening, and choosing SMS moves the
            // highlight to the second.
            Assert.Equal(new[] { true, false, false, false, false, false }, StoreController.instance.Hightlights.Select(h => h.activeSelf));

            Do("click StoreController ChooseTagClick SMS");
            Assert.Equal(new[] { false, true, false, false, false, false }, StoreController.instance.Hightlights.Select(h => h.activeSelf));
            Do("click StoreController buttonCoinPackClicked coinPack1");
            Assert.True(LoadingController.instance.container.activeSelf);
            Do("wait 1.1");
            Assert.False(LoadingController.instance.container.activeSelf);
            Assert.Equal(1000, DataController.instance.coins);

            Do("click StoreController tabFreeClicked");
            Assert.True(StoreController.instance.freeTabGO.activeSelf);
            Assert.False(StoreController.instance.paidTabGO.activeSelf);
            Assert.Equal(1500.ToString("N0"), StoreController.instance.offerRate.coinLabelGO.GetComponent<Text>().text);
            Assert.Equal(2000.ToString("N0"), StoreController.instance.gameOffer2.coinLabelGO.GetComponent<Text>().text);
            Assert.Equal(500.ToString("N0"), StoreController.instance.offerVideo.coinLabelGO.GetComponent<Text>().text);

            // Opening the game offer's URL and staying away five seconds pays 1500, from 1000 to
            // 2500, marks game1 done and opens a popup.
            Do("click StoreController downloadButton1Clicked", "pause 5", "wait 0.1");
            Assert.Contains("OpenURL https://play.example/game1", Engine.Log);
            Assert.Equal(2500, DataController.instance.coins);
            Assert.True(DataController.instance.offerGameCompleted("game1"));
            Assert.True(PopupController.isOpen);
            FreeOffer done = StoreController.instance.gameOffer1;
            // The done state is not drawn while the popup is open; closing it and switching tabs
            // redraws the offer with its button, coin icon and label hidden and the complete label
            // and tick shown.
            Assert.False(done.completeLabelGO.activeSelf);
            Do("click popupButton0", "click StoreController tabPaidClicked", "click StoreController tabFreeClicked");
            Assert.Equal(new[] { false, false, false, true, true },
                new[] { done.buttonGO.activeSelf, done.coinIconGO.activeSelf, done.coinLabelGO.activeSelf, done.completeLabelGO.activeSelf, done.bigTickGO.activeSelf });
        }

        /// <summary>
        /// With two saved codes the first two key icons are full; a five-character code brings the
        /// length error, a six-character one shows the wait state and hides the input and its
        /// button.
        /// </summary>
        [Fact]
        public void PassCodeFillsKeyIconsRefusesShortCodeAndWaitsForValidOne()
        {
            DataController.instance.codes = 2;
            Do("click MenuController buttonFreeCarClicked", "wait 1.2");
            PassCodeController pass = PassCodeController.instance;
            Assert.True(PassCodeController.isOpen);
            Assert.Equal(new[] { 1f, 1f, 0f }, pass.keyOn.Select(k => k.fillAmount));
            Assert.True(pass.forSelfGroupGO.activeSelf);

            Do("click PassCodeController buttonEnterKeyClicked", "input keyInput 12345", "click PassCodeController buttonSubmitKeyClicked");
            Assert.True(PopupController.isOpen);
            Assert.Equal(ScriptLocalization.error, PopupController.instance.titleLabel.text);
            Assert.Equal(ScriptLocalization.freecarlength, PopupController.instance.messageLabel.text);
            Assert.False(pass.forSelfKeyWait.activeSelf);

            Do("click popupButton0", "input keyInput QWE987", "click PassCodeController buttonSubmitKeyClicked");
            Assert.False(PopupController.isOpen);
            Assert.True(pass.forSelfKeyWait.activeSelf);
            Assert.False(pass.forSelfKeyInput.activeSelf);
            Assert.False(pass.forSelfKeyButton.activeSelf);
        }

        /// <summary>
        /// Colour, tires and plate are kept per car. No Restart is needed here because the values
        /// are set before the garage first opens.
        /// </summary>
        [Fact]
        public void SelectionsAndPlatesAreKeptPerCar()
        {
            DataController.instance.setCarPurchased("Sedan", true);
            DataController.instance.setLastSelectedColorForCar("Hatchback", 2);
            DataController.instance.setLastSelectedTiresForCar("Sedan", 1);
            Do("click MenuController buttonPlaynowClicked", "wait 1");
            // Hatchback's saved colour index 2 shows white; Sedan, next in the list, shows its
            // saved tire index 1.
            Assert.Equal(Color.white, BodyColor());
            Assert.Equal("tire0(Clone)", GarageController.instance.currentCar.tireContainers[3].GetChild(0).name);
            Do("send plate OnMouseDown", "send plate OnMouseUp", "keyboard HB 1", "click GarageController buttonNextClicked");
            Assert.Equal(Color.red, BodyColor());
            Assert.Equal("tire1(Clone)", GarageController.instance.currentCar.tireContainers[3].GetChild(0).name);
            // Sedan has no plate of its own yet, so it shows the default text, not Hatchback's "HB
            // 1".
            Assert.Equal("DRARERO", PlateRenderer.instance.textMesh.text);
            Do("send plate OnMouseDown", "send plate OnMouseUp", "keyboard SD 2", "click GarageController buttonPreviousClicked");
            Assert.Equal("HB 1", PlateRenderer.instance.textMesh.text);
            Assert.Equal("SD 2", DataController.instance.getPlateForCar("Sedan"));
        }

        /// <summary>
        /// A bundle car whose bundle is on the device shows its model in the garage; one without a
        /// bundle shows its picture instead, with no current car, a fixed camera position and no
        /// way to select it.
        /// </summary>
        [Fact]
        public void BundleCarShowsModelOnceDownloadedElsePicture()
        {
            string picture = "file://" + Png("baja.png", 140, 90);
            CacheFile(picture);
            Bundle("rally" + id);
            // The prefab the bundle yields: a renderer with the Body shader and a CarController
            // named after the car.
            GameObject prefab = Engine.CreatePrefab("Rally" + id);
            prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Body"));
            prefab.AddComponent<CarController>().model = "Rally" + id;
            StartWithExtraData(ExtraJson(1, AbCar(4, "Rally" + id, string.Empty) + ", " + AbCar(5, "Baja" + id, picture)));
            Engine.RegisterAsset("Rally" + id, prefab);
            Do("wait 0.1");
            // Key 4 holds the picture of Baja, InsertIndex 5.
            FramesUntil(() => newAbCarMag.Instance.CarLoadBG.ContainsKey(4));
            Assert.True(DataController.GetIsLoadABcar("Rally" + id));
            Assert.False(DataController.GetIsLoadABcar("Baja" + id));

            // Previous from the first car wraps to the last entry, Baja.
            Do("click MenuController buttonPlaynowClicked", "wait 1", "click GarageController buttonPreviousClicked");
            Assert.Null(GarageController.instance.currentCar);
            Assert.True(newAbCarMag.Instance.abCarimg.activeSelf);
            Assert.Equal(140, newAbCarMag.Instance.abCarimg.GetComponent<RawImage>().texture.width);
            Assert.Equal(new Vector3(4.6f, 3.5f, 4f), GarageCameraController.instance.transform.localPosition);
            Do("click GarageController buttonSelectClicked");
            Assert.Equal(MenuState.CARSELECT, MenuController.menuState);

            Do("click GarageController buttonPreviousClicked");
            Assert.Equal("Rally" + id, GarageController.instance.currentCar.model);
            Assert.False(newAbCarMag.Instance.abCarimg.activeSelf);
            Assert.Equal(Color.white, BodyColor());
        }

        /// <summary>
        /// The same extra data is not parsed twice, and the cars and levels it added survive a race
        /// and the return home. Older extra data changes this run's car list but keeps the stored
        /// version 3 and its JSON.
        /// </summary>
        [Fact]
        public void ExtraDataIsParsedOnceAndOnlyNewerVersionIsKept()
        {
            string first = ExtraJson(3, AbCar(4, "Rally" + id, string.Empty), Scene("Dune" + id, "2", string.Empty));
            StartWithExtraData(first);
            Do("wait 0.1");
            // Data parsed at start returns false when handed in again.
            Assert.False(newAbCarMag.Instance.ParseAB_CarJsonData(first));
            StartRace("oneWay");
            Do("click InputController pauseClicked", "click InputController homeClicked", "wait 1");
            Assert.Equal("mainmenu", Engine.LoadedScene);
            Assert.Equal(4, ApplicationController.instance.cars.Count);
            Do("click MenuController buttonPlaynowClicked", "wait 1", "click GarageController buttonSelectClicked");
            string shown = Show();
            Assert.Contains("LevelItem1/Name: Dune" + id, shown);
            Assert.Contains("LevelItem2/Tips/label: COMING SOON", shown);

            // Version 2 is older than the stored 3: Baja appears in this run's list, but the
            // stored version and JSON stay those of version 3, and initExtraData hands back the
            // stored JSON.
            StartWithExtraData(ExtraJson(2, AbCar(4, "Baja" + id, string.Empty)));
            Do("wait 0.1");
            Assert.Equal("Baja" + id, ApplicationController.instance.cars[3].model);
            Assert.Equal(3, ReadExtraJson.getExtraDataVersion());
            Assert.Equal(first, PlayerPrefs.GetString("ExtDt"));
            string later = null;
            ReadExtraJson.initExtraData(data => later = data);
            Assert.Equal(first, later);
        }

        /// <summary>
        /// Level badges from saved versions, bundle files and installed apps: UPDATE when the saved
        /// version is older and no bundle exists, no badge when the server's version is on the
        /// device, DOWNLOAD when nothing was saved, and RELEASE once the app is installed.
        /// </summary>
        [Fact]
        public void LevelBadgesFollowSavedVersionsAndBundleFiles()
        {
            DataController.SaveLoadSceneVersion("Dune" + id, "1");
            DataController.SaveLoadSceneVersion("Mesa" + id, "1");
            Bundle("mesa" + id + "3");
            StartWithExtraData(ExtraJson(1, string.Empty, Scene("Dune" + id, "2", string.Empty), Scene("Mesa" + id, "3", string.Empty),
                Scene("Cove" + id, "1", string.Empty)));
            Do("wait 0.1");
            // Dune keeps its saved version 1, older than the server's 2, which gives it the UPDATE
            // badge.
            Assert.Equal("1", newAbCarMag.Instance.levels[1].SubVersion);
            // Mesa's version 3 bundle exists, so it is playable and its saved version moves from 1
            // to 3.
            Assert.Equal(ABLevelItemState.CanPlay, DataController.GetLoadState("Mesa" + id));
            Assert.Equal("3", DataController.GetLoadSceneVersion("Mesa" + id));

            Do("click MenuController buttonPlaynowClicked", "wait 1", "click GarageController buttonSelectClicked");
            string shown = Show();
            Assert.Contains("LevelItem1/Updating/label: UPDATE", shown);
            // Removing the Mesa name line must leave nothing shown under LevelItem2, so it carries
            // no badge.
            Assert.DoesNotContain("LevelItem2/", shown.Replace("LevelItem2/Name: Mesa" + id, string.Empty));
            Assert.Contains("LevelItem3/Download/label: DOWNLOAD", shown);
            Do("click LevelItem1 OnClickItem", "wait 0.3");
            Assert.Contains("RiseSdk.GetApp com.example.dune" + id + "&referrer=utm_source%3DFrom__", Engine.Log);

            Assert.Equal(ABLevelItemState.NeedLoad, DataController.GetLoadState("Cove" + id));

            // Package=version pairs, parsed when Restart starts the host; GameTest's constructor
            // clears them before the next test.
            Environment.SetEnvironmentVariable("RISESDK_INSTALLED_APPS", "com.example.mesa" + id + "=3, com.example.cove" + id + "=1");
            Restart();
            Do("wait 0.1", "click MenuController buttonPlaynowClicked", "wait 1", "click GarageController buttonSelectClicked");
            Assert.Contains("LevelItem3/Release/label: RELEASE", Show());
            Do("click LevelItem3 OnClickItem", "wait 0.3");
            // On an installed level OnClickItem launches its app, and the label stays RELEASE.
            Assert.Contains("RiseSdk.LaunchApp com.example.cove" + id, Engine.Log);
            Assert.Contains("LevelItem3/Release/label: RELEASE", Show());
        }

        /// <summary>
        /// Nine server levels beyond the built-in one: items are reused as the list scrolls, each
        /// showing the picture of the level it holds, and scrolling back by the same amount
        /// restores the start.
        /// </summary>
        [Fact]
        public void LevelListRecyclesItemsPastTheEighthWhenScrolled()
        {
            string first = "file://" + Png("s1.png", 130, 90), last = "file://" + Png("s9.png", 150, 90);
            CacheFile(first);
            CacheFile(last);
            // Only S1 and S9 have pictures, of widths 130 and 150.
            StartWithExtraData(ExtraJson(1, string.Empty, Enumerable.Range(1, 9).Select(i => Scene("S" + i + id, "1", i == 1 ? first : i == 9 ? last : string.Empty)).ToArray()));
            Do("wait 0.1", "click MenuController buttonPlaynowClicked", "wait 1", "click GarageController buttonSelectClicked");
            Func<string, Texture> picture = name => GameObject.Find(name).transform.Find("img").GetComponent<RawImage>().texture;
            FramesUntil(() => picture("LevelItem1") != null);
            Assert.Equal(130, picture("LevelItem1").width);
            Assert.Contains("LevelItem0/Name: cityday", Show());

            // Two items take the ninth level before its picture has loaded, and one of them goes back to the first.
            LevelItem item1 = GameObject.Find("LevelItem1").GetComponent<LevelItem>(), item2 = GameObject.Find("LevelItem2").GetComponent<LevelItem>();
            item1.UpdateState(9);
            item2.UpdateState(9);
            item1.UpdateState(1);
            // The S9 picture finishes after item1 has gone back to level 1, so only item2, still
            // on level 9, may take it.
            Do("wait 0.2");
            Assert.Equal(130, picture("LevelItem1").width);
            Assert.Equal(150, picture("LevelItem2").width);
            item2.UpdateState(2);

            // Drags total -400, -800 and +1200, which sums to zero, so the last drag must return
            // to the start.
            Do("drag levelScroll OnDrag -400 0");
            string shown = Show();
            // Reused items show S8 and S9, and LevelItem2 keeps the level 2 set just above.
            Assert.Contains("LevelItem0/Name: S8" + id, shown);
            Assert.Contains("LevelItem0/Download/label: DOWNLOAD", shown);
            Assert.Contains("LevelItem1/Name: S9" + id, shown);
            Assert.Contains("LevelItem2/Name: S2" + id, shown);
            FramesUntil(() => picture("LevelItem1") != null);
            Assert.Equal(150, picture("LevelItem1").width);

            Do("drag levelScroll OnDrag -800 0");
            Assert.Contains("LevelItem2/Tips/label: COMING SOON", Show());
            Assert.Equal(600f, GameObject.Find("LevelItem3").transform.localPosition.x);

            Do("drag levelScroll OnDrag 1200 0");
            shown = Show();
            Assert.Contains("LevelItem0/Name: cityday", shown);
            Assert.Contains("LevelItem1/Name: S1" + id, shown);
            Assert.Equal(130, picture("LevelItem1").width);
            Assert.Equal(0f, GameObject.Find("LevelItem0").transform.localPosition.x);
        }

        /// <summary>
        /// With every other prize's realCount set to 0, the wheel must draw only the one weighted
        /// type; viewing a won car or tire opens the garage on it.
        /// </summary>
        [Fact]
        public void PrizeWheelDrawsOnlyWeightedPrizesAndViewOpensGarage()
        {
            Do("click MenuController buttonBonusGameClicked");
            MiniGameController wheel = MiniGameController.instance;
            foreach (MiniGamePieceData data in wheel.pieceDatas)
            {
                // Changes the wheel's pieces in place, so the next spin draws from them.
                data.realCount = data.type == MiniGamePieceType.CAR ? 1 : 0;
            }
            Do("click MiniGameController buttonSwipeClicked", "wait 18");
            Assert.Equal(MiniGamePieceType.CAR, MiniGameController.activePiece.data.type);
            // Winning the car buys Sedan and makes it the last selected car, index 1.
            Assert.True(DataController.instance.isCarPurchased("Sedan"));
            Assert.Equal(1, DataController.instance.lastSelectedCarIndex);
            Do("click piece5 buttonViewITEMClicked", "wait 1");
            Assert.False(MiniGameController.isOpen);
            Assert.Equal("Sedan", GarageController.instance.currentCar.model);

            Do("click MenuController buttonBonusGameClicked");
            foreach (MiniGamePieceData data in wheel.pieceDatas)
            {
                data.realCount = data.type == MiniGamePieceType.TIRE ? 1 : 0;
            }
            Do("click MiniGameController buttonSwipeClicked", "wait 18");
            Assert.Equal(MiniGamePieceType.TIRE, MiniGameController.activePiece.data.type);
            // The won tire is bought for Hatchback, and the garage shows its folder's model on the
            // first wheel.
            CarTire rim = MiniGameController.unlockedTireModel;
            Assert.True(DataController.instance.isGarageItemPurchased("Hatchback", rim));
            Do("click piece6 buttonViewITEMClicked", "wait 1");
            Assert.Equal("Hatchback", GarageController.instance.currentCar.model);
            Assert.Equal("tire" + rim.folder + "(Clone)", GarageController.instance.currentCar.tireContainers[0].GetChild(0).name);
            // Two spins leave one ticket.
            Assert.Equal(1, DataController.instance.tickets);
        }

        /// <summary>
        /// A store offer pays only after more than four seconds away: 3.5 seconds pays nothing, 4.5
        /// pays 1500. A done offer pays no more, and other offers still pay.
        /// </summary>
        [Fact]
        public void OfferPaysOnlyAfterMoreThanFourSecondsAway()
        {
            Do("click SharedMenusController buttonStoreClicked", "click StoreController tabFreeClicked", "click StoreController buttonOfferRateClicked",
                "pause 3.5", "wait 0.1");
            Assert.Contains("OpenURL https://play.example/rate", Engine.Log);
            Assert.Equal(1000, DataController.instance.coins);
            Assert.False(PopupController.isOpen);

            Do("pause 4.5", "wait 0.1");
            // 1000 + 1500 = 2500, and the rate offer is marked done.
            Assert.Equal(2500, DataController.instance.coins);
            Assert.True(DataController.instance.offerRateCompleted);
            // Closing the popup and ten more seconds away add nothing, as the offer is done.
            Do("click popupButton0", "pause 10", "wait 0.1");
            Assert.Equal(2500, DataController.instance.coins);

            Do("click StoreController buttonOfferFacebookClicked", "wait 1.1");
            Assert.Contains("OpenURL https://www.facebook.com/examplegamepage", Engine.Log);
            Do("pause 6", "wait 0.1");
            // The Facebook offer pays 1000: 2500 → 3500.
            Assert.Equal(3500, DataController.instance.coins);
            Assert.True(DataController.instance.offerFacebookCompleted);

            // A done offer pressed again pays nothing, and keeps no other offer from paying.
            Do("click " + PopupController.instance.activeButtons[0].gameObject.name, "click StoreController buttonOfferFacebookClicked", "wait 1.1", "pause 6", "wait 0.1");
            Assert.Equal(3500, DataController.instance.coins);
            // Pressing the done rate offer, then the game offer, and six seconds away pay only the
            // game's 1500: 3500 → 5000.
            Do("click StoreController buttonOfferRateClicked", "click StoreController downloadButton1Clicked", "pause 6", "wait 0.1");
            Assert.Equal(5000, DataController.instance.coins);
        }

        /// <summary>
        /// Entering one's own generated code asks for a friend's code, a seven-character code
        /// brings the length error, and at three codes the entry part is hidden with all three keys
        /// full.
        /// </summary>
        [Fact]
        public void PassCodeRefusesOwnCodeAndHidesEntryAtThreeCodes()
        {
            // Set before the screen opens, so Generate shows this code.
            PassCodeController.codeForFriend = "ABC123";
            Do("click MenuController buttonFreeCarClicked", "wait 0.1", "click PassCodeController buttonGenerateClicked");
            PassCodeController pass = PassCodeController.instance;
            Assert.Equal("ABC123", pass.forFriendKeyCode.GetComponent<Text>().text);
            Assert.False(pass.forFriendKeyWait.activeSelf);

            Do("click PassCodeController buttonEnterKeyClicked", "input keyInput ABC123", "click PassCodeController buttonSubmitKeyClicked");
            Assert.Equal(ScriptLocalization.freecaraskfriend, PopupController.instance.messageLabel.text);
            Do("click popupButton0", "input keyInput ABC1234", "click PassCodeController buttonSubmitKeyClicked");
            Assert.Equal(ScriptLocalization.freecarlength, PopupController.instance.messageLabel.text);
            Assert.False(pass.forSelfKeyWait.activeSelf);

            // Saved through DataController and read back by the new run, which must hide the entry
            // group.
            DataController.instance.codes = 3;
            Restart();
            Do("click MenuController buttonFreeCarClicked", "wait 1.2");
            Assert.False(PassCodeController.instance.forSelfGroupGO.activeSelf);
            Assert.Equal(new[] { 1f, 1f, 1f }, PassCodeController.instance.keyOn.Select(k => k.fillAmount));
        }
    }
}
