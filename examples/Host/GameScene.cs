// The "game" scene as its scene file would hold it: the race's controllers, its camera, sound, extra-time
// strips and HUD. The level, the traffic and the car are loaded by GameController.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Objects are created in order, and later steps use earlier ones; for example, every UI
    /// controller is placed under the canvas made first.
    /// </summary>
    public static class GameScene
    {
        public static void Build()
        {
            // The game controller sits on its own object without a parent, apart from the canvas.
            Make.Script<GameController>(null);

            GameObject canvas = Shared.Canvas();
            InGame(canvas);
            Controls(canvas);

            // The pause panel's container, wrong-lane row and label are set by hand before
            // Make.Fill is called with the container.
            PauseController pause = Make.Script<PauseController>(canvas);
            pause.container = Make.Hidden(Make.Obj("container", pause.gameObject));
            pause.wrongLaneRowGO = Make.Obj("wrongLaneRowGO", pause.container);
            pause.wronglanePointsLabel = Make.Label("wronglanePointsLabel", pause.wrongLaneRowGO, string.Empty);
            Make.Fill(pause, pause.container);

            GameOverController over = Make.Script<GameOverController>(canvas);
            // The game-over controller starts disabled, as do the HUD, camera, sound and
            // extra-time controllers. Pause and free-mode settings keep the default enabled state.
            over.enabled = false;
            over.container = Make.Hidden(Make.Obj("container", over.gameObject));
            over.wrongLaneRowGO = Make.Obj("wrongLaneRowGO", over.container);
            over.wronglanePointsLabel = Make.Label("wronglanePointsLabel", over.wrongLaneRowGO, string.Empty);
            over.wronglaneCoinsLabel = Make.Label("wronglaneCoinsLabel", over.wrongLaneRowGO, string.Empty);
            Make.Fill(over, over.container);

            FreeModeSettingsController free = Make.Script<FreeModeSettingsController>(canvas);
            free.container = Make.Hidden(Make.Obj("container", free.gameObject));
            Make.Fill(free, free.container);
            // Neither slider is assigned in this method, so these two lines rely on the sliders
            // being present once Make.Fill has run.
            free.densitySlider.onValueChanged.AddListener(free.densityChanged);
            free.speedSlider.onValueChanged.AddListener(free.speedChanged);

            Shared.Popup(canvas);
            Shared.Settings(canvas);
            Shared.Loading(canvas, true);

            CameraController camera = Make.Script<CameraController>(null);
            camera.enabled = false;
            // The tag lets Camera.main find this camera. Only the controller script is disabled,
            // not the Camera component.
            camera.tag = "MainCamera";
            camera.cam = camera.gameObject.AddComponent<Camera>();
            // The curve eases from (0,0) to (1,1).
            camera.starterAnimationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            camera.skyboxGO = Make.Hidden(Make.Obj("skyboxGO", camera.gameObject));
            camera.skyboxGO.AddComponent<MeshRenderer>();
            // The start position (0, 3.5, -7) equals the BACK view's height and offsetZ below.
            camera.transform.position = new Vector3(0f, 3.5f, -7f);
            // One setting is made per listed mode. The arguments are, in order: height, offsetZ,
            // angle, fixedAngle, fov, fog and car rotation multiplier. Only TOP uses fog and a
            // free angle, and only HOOD uses a multiplier of 0.5.
            camera.cameraSettings = new[]
            {
                View(CameraMode.BACK, 3.5f, -7f, 15f, true, 60f, false, 1f),
                View(CameraMode.HOOD, 1.2f, 0.5f, 5f, true, 70f, false, 0.5f),
                View(CameraMode.TOP, 9.6f, -10f, 28f, false, 60f, true, 1f),
                View(CameraMode.CHASE, 4.5f, -9f, 20f, true, 65f, false, 1f),
                View(CameraMode.SLOWMOTION, 18f, -16.2f, 72f, true, 60f, false, 1f)
            };

            SoundController sound = Make.Script<SoundController>(null);
            sound.enabled = false;
            sound.musicSounds = new[] { new AudioClip { name = "music" } };
            sound.pool = Data.Pools();
            Make.Fill(sound, sound.gameObject);

            ExtraTimeController extraTime = Make.Script<ExtraTimeController>(null);
            extraTime.enabled = false;
            // Four lanes lie 3 apart, symmetric about x = 0.
            extraTime.lanePositions = new[] { -4.5f, -1.5f, 1.5f, 4.5f };
            // Three identical strips are made, each disabled and placed at (0, 0, -2000), and each
            // is added to extraTimes in the order it is created.
            for (int i = 0; i < 3; i++)
            {
                ExtraTime strip = Make.Add<ExtraTime>("extraTime" + i, extraTime.gameObject);
                strip.enabled = false;
                strip.transform.position = new Vector3(0f, 0f, -2000f);
                // Each strip gets its own mesh of 12 vertices and 12 UVs, all left at zero. No
                // triangles are set.
                strip.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[12], uv = new Vector2[12] };
                extraTime.extraTimes.Add(strip);
            }

            LightActive lightActive = Make.Script<LightActive>(null);
            lightActive.light = Make.Hidden(Make.Obj("light", lightActive.gameObject));
        }

        /// <summary>
        /// carDependentPosition is true for every view, and each view's name is the text of its
        /// mode.
        /// </summary>
        private static CameraSettings View(CameraMode mode, float height, float offsetZ, float angle, bool fixedAngle, float fov, bool fog, float carRotationMultiplier)
        {
            return new CameraSettings
            {
                name = mode.ToString(),
                mode = mode,
                height = height,
                offsetZ = offsetZ,
                angle = angle,
                carDependentPosition = true,
                fixedAngle = fixedAngle,
                fov = fov,
                fog = fog,
                carRotationMultiplier = carRotationMultiplier
            };
        }

        private static void InGame(GameObject canvas)
        {
            InGameController hud = Make.Script<InGameController>(canvas);
            hud.enabled = false;
            hud.container = Make.Obj("container", hud.gameObject);
            hud.distanceContainer = Make.Obj("distanceContainer", hud.container);
            hud.distanceAmountLabel = Make.Label("distanceAmountLabel", hud.distanceContainer, string.Empty);
            // The unit label is fixed text "KM". The amount labels start empty.
            hud.distanceUnitLabel = Make.Label("distanceUnitLabel", hud.distanceContainer, "KM");
            hud.timeLeftContainer = Make.Obj("timeLeftContainer", hud.container);
            hud.timeLeftAmountLabel = Make.Label("timeLeftAmountLabel", hud.timeLeftContainer, string.Empty);
            hud.scoreContainer = Make.Obj("scoreContainer", hud.container);
            hud.scoreLabel = Make.Label("scoreLabel", hud.scoreContainer, string.Empty);
            hud.scoreMultiplierLabel = Make.Label("scoreMultiplierLabel", hud.scoreContainer, string.Empty);
            // The score multiplier and timer labels exist from the start but begin disabled, while
            // the two notification objects are passed through Make.Hidden.
            hud.scoreMultiplierLabel.enabled = false;
            hud.notificationForHighSpeedGO = Make.Hidden(Make.Obj("notificationForHighSpeedGO", hud.container));
            hud.notificationForHighSpeedText = Make.Label("notificationForHighSpeedText", hud.notificationForHighSpeedGO, string.Empty);
            hud.notificationForWrongLaneGO = Make.Hidden(Make.Obj("notificationForWrongLaneGO", hud.container));
            hud.notificationForWrongLaneText = Make.Label("notificationForWrongLaneText", hud.notificationForWrongLaneGO, string.Empty);
            hud.timerLabel = Make.Label("timerLabel", hud.container, string.Empty);
            hud.timerLabel.enabled = false;
            hud.nearPassContainer = (RectTransform)Make.Obj("nearPassContainer", hud.container).transform;
            // The container takes the screen size read at build time; a later resize does not
            // change it.
            hud.nearPassContainer.sizeDelta = new Vector2(Screen.width, Screen.height);
            // Three near-pass labels are made, each with a Shadow and each starting disabled.
            hud.nearPassTexts = new Text[3];
            for (int i = 0; i < hud.nearPassTexts.Length; i++)
            {
                hud.nearPassTexts[i] = Make.Label("nearPassText" + i, hud.nearPassContainer.gameObject, string.Empty);
                hud.nearPassTexts[i].gameObject.AddComponent<Shadow>();
                hud.nearPassTexts[i].enabled = false;
            }
            // The positions sit at y = 220 and are 300 apart along x, from 200 to 1100.
            hud.nearPassPositions = new[] { new Vector2(200f, 220f), new Vector2(500f, 220f), new Vector2(800f, 220f), new Vector2(1100f, 220f) };
            Make.Fill(hud, hud.container);
            // The broken-glass objects are not created in this method, so they must exist after
            // Make.Fill. Each gets a RawImage with its own material from the "BrokenGlass" shader
            // and is then deactivated.
            hud.brokenGlassLeftGO.AddComponent<RawImage>().material = new Material(Shader.Find("BrokenGlass"));
            hud.brokenGlassRightGO.AddComponent<RawImage>().material = new Material(Shader.Find("BrokenGlass"));
            hud.brokenGlassLeftGO.SetActive(false);
            hud.brokenGlassRightGO.SetActive(false);
        }

        // A control mapping for every pair of control mode and acceleration mode.
        private static void Controls(GameObject canvas)
        {
            InputController input = Make.Script<InputController>(canvas);
            List<ControlModeMapping> mappings = new List<ControlModeMapping>();
            foreach (ControlMode control in Enum.GetValues(typeof(ControlMode)))
            {
                foreach (AccelerationMode acceleration in Enum.GetValues(typeof(AccelerationMode)))
                {
                    // The id joins the enum member names, for example "A_B". The nested loops make
                    // one mapping for every pair, so the count equals the product of the two
                    // enums' member counts.
                    string id = control + "_" + acceleration;
                    GameObject root = Make.Obj(id, input.gameObject);
                    ControlModeMapping mapping = new ControlModeMapping { id = id, controlMode = control, accelerationMode = acceleration, rootGO = root };
                    // The slow-motion image is set by hand before Make.Fill is called with the
                    // mapping's root.
                    mapping.slowMotionFGGO = Make.Add<Image>("slowMotionFGGO", root).gameObject;
                    mappings.Add(Make.Fill(mapping, root));
                }
            }
            input.controlModeMappings = mappings.ToArray();

            // The steering-wheel camera is a root object of its own, and the wheel transform is
            // its child.
            Camera wheelCamera = Make.Add<Camera>("steeringWheelCamera", null);
            SteeringWheel wheel = wheelCamera.gameObject.AddComponent<SteeringWheel>();
            wheel.wheelTransform = Make.Obj("wheel", wheelCamera.gameObject).transform;
            // The wheel sits 1 below and 2 ahead of that camera in its local space.
            wheel.wheelTransform.localPosition = new Vector3(0f, -1f, 2f);
            input.steeringWheelCameraGO = wheelCamera.gameObject;
            input.steeringWheelTransform = wheel.wheelTransform;
            Make.Fill(input, input.gameObject);
        }
    }
}
