// The studios, effects and scene components: each added to a scene as a scene file would hold it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ComponentTests : GameTest
    {
        /// <summary>
        /// Creates a new object with the given name and adds T. The names matter because later
        /// steps reach objects by name, as in "send tile OnBecameInvisible".
        /// </summary>
        private static T Add<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        [Fact]
        public void StudiosWriteAPictureOfEachModelAndCycle()
        {
            // The asserts look for the pictures inside this folder once the working directory is
            // switched to it, so the tire folder is created first. The finally block restores the
            // process-wide directory for the tests that follow.
            string folder = Path.Combine(DataPath, "studio");
            Directory.CreateDirectory(Path.Combine(folder, "Assets/Resources/Tires/1"));
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                // studio.cars holds only the ids "0" and "1". Registering Hatchback and Sedan
                // under Cars/0 and Cars/1 gives those ids the models that the assertions name.
                Engine.RegisterAsset("Cars/0", Resources.Load("Cars/Hatchback"));
                Engine.RegisterAsset("Cars/1", Resources.Load("Cars/Sedan"));
                GameObject studioObject = new GameObject("studio");
                // The object stays inactive until cars is set, so the component does not start
                // with its default list. SetActive(true) then runs its startup.
                studioObject.SetActive(false);
                Studio studio = studioObject.AddComponent<Studio>();
                studio.cars = new[] { "0", "1" };
                studioObject.SetActive(true);
                Engine.Frame();
                Assert.Equal("Hatchback", GameObject.Find("carPos").GetComponentInChildren<CarController>().model);

                // After RightArrow and Space, current must be 1 and 1.png must exist. Its first
                // byte, 0x89, is the start of the PNG signature.
                Do("key RightArrow", "key Space");
                Assert.Equal(1, studio.current);
                Assert.Equal("Sedan", GameObject.Find("carPos").GetComponentsInChildren<CarController>().Last().model);
                byte[] picture = File.ReadAllBytes(Path.Combine(folder, "1.png"));
                Assert.Equal(0x89, picture[0]);

                GameObject tireObject = new GameObject("tireStudio");
                tireObject.SetActive(false);
                TireStudio tires = tireObject.AddComponent<TireStudio>();
                tires.cars = new[] { "0", "1" };
                tireObject.SetActive(true);
                Do("key RightArrow", "key Space");
                Assert.Equal(1, tires.current);
                Assert.True(File.Exists(Path.Combine(folder, "Assets/Resources/Tires/1/icon.png")));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }

        [Fact]
        public void EffectsTurnBlinkAndSortTheirObjects()
        {
            RotateGameObject rotate = Add<RotateGameObject>("rotate");
            ActRotatorExample rotator = Add<ActRotatorExample>("rotator");
            // The seed is set before RandomDir is added, so its random turn is the same on every
            // run. The checks below only need y away from 0 and x at 0.
            UnityEngine.Random.InitState(3);
            WFX_Demo_RandomDir randomDir = Add<WFX_Demo_RandomDir>("randomDir");
            WFX_LightFlicker flicker = Add<WFX_LightFlicker>("flicker");
            // The test adds no Light itself. It takes the one found on the flicker's object and
            // watches its enabled flag.
            Light light = flicker.GetComponent<Light>();
            // uiDepth keeps the default isUI, so its order is expected on a Canvas with
            // overrideSorting on. rendererDepth sets isUI to false, and its order lands on the
            // MeshRenderer instead.
            UIDepth uiDepth = Add<UIDepth>("uiDepth");
            uiDepth.order = 7;
            GameObject sorted = new GameObject("sorted");
            // The object stays inactive while the UIDepth, renderer, material and
            // ParticleSortingLayer are put together, so they start with isUI, order and
            // renderQueue already set.
            sorted.SetActive(false);
            UIDepth rendererDepth = sorted.AddComponent<UIDepth>();
            rendererDepth.isUI = false;
            rendererDepth.order = 3;
            MeshRenderer particleRenderer = sorted.AddComponent<MeshRenderer>();
            particleRenderer.sharedMaterial = new Material((Shader)null);
            sorted.AddComponent<ParticleSortingLayer>().renderQueue = 3100;
            sorted.SetActive(true);
            // This component has no assertion of its own. It only has to get through the frames
            // below without throwing.
            Add<test3>("batched");

            Engine.Frame();
            Assert.False(light.enabled);
            Assert.Equal(7, uiDepth.GetComponent<Canvas>().sortingOrder);
            Assert.True(uiDepth.GetComponent<Canvas>().overrideSorting);
            Assert.Equal(3, particleRenderer.sortingOrder);
            Assert.Equal(3100, particleRenderer.sharedMaterial.renderQueue);
            Assert.InRange(randomDir.transform.eulerAngles.y, 0.5f, 359.5f);
            Assert.Equal(0f, randomDir.transform.eulerAngles.x, 3);

            // Precision 0 rounds both sides to whole degrees, so any y from 29.5 to 30.5 after 10
            // s passes.
            Engine.Run(10f);
            Assert.Equal(30f, rotate.transform.eulerAngles.y, 0);
            Assert.True(Quaternion.Angle(Quaternion.identity, rotator.transform.rotation) > 10f);
            // Ten single frames must catch the light both on and off, which a light stuck in one
            // state would fail.
            bool[] states = new bool[10];
            for (int i = 0; i < states.Length; i++)
            {
                Engine.Frame();
                states[i] = light.enabled;
            }
            Assert.Contains(true, states);
            Assert.Contains(false, states);
        }

        [Fact]
        public void EffectsSpawnAndRemoveTheirObjects()
        {
            WFX_Demo_DeleteAfterDelay delayed = Add<WFX_Demo_DeleteAfterDelay>("delayed");
            CFX_AutoDestructShuriken destruct = Add<CFX_AutoDestructShuriken>("shuriken");
            // Only this shuriken is playing, so it should outlive 0.6 s. The unplayed shurikenKept
            // has OnlyDeactivate set and is expected to be switched off rather than destroyed.
            destruct.GetComponent<ParticleSystem>().Play();
            CFX_AutoDestructShuriken deactivate = Add<CFX_AutoDestructShuriken>("shurikenKept");
            deactivate.OnlyDeactivate = true;
            GameObject parent = new GameObject("road");
            test2 invisible = Add<test2>("tile");
            // The tile hangs under road. The check after OnBecameInvisible reads road's position,
            // not the tile's.
            invisible.transform.SetParent(parent.transform);

            GameObject particle = Engine.CreatePrefab("spark");
            particle.AddComponent<ParticleSystem>();
            WFX_Demo demo = Add<WFX_Demo>("demo");
            demo.particle = particle;
            // The wall is a 20 by 20 box, 1 deep, at the origin. With the camera at z -10 facing
            // +z and the mouse at screen centre, the click ray meets the box's front face at z
            // -0.5, which is where the spark clone is expected.
            GameObject wallObject = new GameObject("wall");
            wallObject.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 1f);
            wallObject.AddComponent<WFX_Demo_Wall>().demo = demo;
            Camera camera = Camera.main;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.transform.rotation = Quaternion.identity;
            Input.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), TouchPhase.Moved);

            Do("send wall OnMouseDown", "send tile OnBecameInvisible");
            GameObject spark = GameObject.Find("spark(Clone)");
            Assert.Equal(-0.5f, spark.transform.position.z, 3);
            Assert.Equal(180f, parent.transform.position.z);

            Engine.Run(0.6f);
            // These checks use Unity's Object equality, which reports a destroyed object as null
            // while the C# reference is still held. That is how the pair of checks tells alive
            // from destroyed.
            Assert.True(destruct != null);
            Assert.False(deactivate.gameObject.activeSelf);
            // Stopping the system lets the auto-destruct finish. One second later, both it and the
            // delayed object read as destroyed.
            destruct.GetComponent<ParticleSystem>().Stop();
            Engine.Run(1f);
            Assert.True(destruct == null);
            Assert.True(delayed == null);
        }

        [Fact]
        public void RenderEffectsFaceTheCamera()
        {
            GarageCameraController.instance.enabled = false;
            GameObject billboard = new GameObject("billboard");
            billboard.SetActive(false);
            ParticleSystemRenderer particles = billboard.AddComponent<ParticleSystemRenderer>();
            // The mesh has one vertex at (0, 0, 1), and Euler(0, 90, 0) maps (0, 0, 1) to (1, 0,
            // 0). An x of 1 after Render therefore shows the mesh was turned with the camera.
            particles.mesh = new Mesh { vertices = new[] { new Vector3(0f, 0f, 1f) } };
            billboard.AddComponent<WFX_ParticleMeshBillboard>();
            billboard.SetActive(true);
            Camera camera = Camera.main;
            camera.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            camera.Render();
            Assert.Equal(1f, particles.mesh.vertices[0].x, 3);

            GameObject car = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Cars/Hatchback"));
            GameFlareController flares = car.GetComponent<GameFlareController>();
            flares.prepare();
            flares.toggle(true);
            camera.transform.position = new Vector3(0f, 0f, 10f);
            Engine.Frame();
            Transform flare = flares.flares[0].flare;
            Assert.True(flare.GetComponent<MeshRenderer>().enabled);
            // With the camera at (0, 0, 10), a container at the origin would put the flare at (0,
            // 0, 0.45). The check asks for that 0.45 offset toward the camera from wherever the
            // container is.
            Assert.Equal(flares.flares[0].container.position + (camera.transform.position - flares.flares[0].container.position).normalized * 0.45f, flare.position);
            flares.toggle(false);
            Assert.False(flare.GetComponent<MeshRenderer>().enabled);

            GPUCacher cacher = Add<GPUCacher>("cacher");
            cacher._camera = camera;
            GameObject target = new GameObject("target");
            target.transform.position = new Vector3(0f, 0f, 500f);
            // After one frame, caching a target 500 units along z should put the camera 50 units
            // above it and aimed at it within 0.1 degrees.
            GPUCacher.cache(target);
            Engine.Frame();
            Assert.Equal(50f, camera.transform.position.y - target.transform.position.y, 3);
            Assert.True(Vector3.Angle(camera.transform.forward, target.transform.position - camera.transform.position) < 0.1f);
        }

        [Fact]
        public void SceneComponentsDoTheirPart()
        {
            ApplicationController.selectedLevel = "citynight";
            GameObject[] lights = new GameObject[2];
            // The two holders differ only in whether GarageController's object exists when they
            // start. With it present, light0 stays off; after DestroyImmediate removes it, light1
            // is switched on.
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i] = new GameObject("light" + i);
                lights[i].SetActive(false);
                GameObject holder = new GameObject("holder" + i);
                holder.SetActive(false);
                holder.AddComponent<LightActive>().light = lights[i];
                holder.SetActive(true);
                if (i == 0)
                {
                    UnityEngine.Object.DestroyImmediate(GarageController.instance.gameObject);
                }
            }
            Assert.False(lights[0].activeSelf);
            Assert.True(lights[1].activeSelf);

            Camera wheelCamera = Add<Camera>("wheelCamera");
            // The camera stays inactive while the wheel is made its child 2 units in front, so
            // SteeringWheel starts with wheelTransform already set.
            wheelCamera.gameObject.SetActive(false);
            SteeringWheel steering = wheelCamera.gameObject.AddComponent<SteeringWheel>();
            steering.wheelTransform = new GameObject("wheel").transform;
            steering.wheelTransform.SetParent(wheelCamera.transform);
            steering.wheelTransform.localPosition = new Vector3(0f, 0f, 2f);
            wheelCamera.gameObject.SetActive(true);
            Engine.Frame();
            // After a frame, the wheel's world x should match the viewport point 30% across the
            // bottom edge at depth 2, to 3 decimals.
            Assert.Equal(wheelCamera.ViewportToWorldPoint(new Vector3(0.3f, 0f, 2f)).x, steering.wheelTransform.position.x, 3);

            // The key is deleted first so that the 8000000 can only come from DebugTest.
            PlayerPrefs.DeleteKey("coins");
            Add<DebugTest>("debug");
            Assert.Equal(8000000, PlayerPrefs.GetInt("coins"));

            bool delayed = false;
            // The action is due after 2 s. It is still false at 1.9 s and true once 0.2 s more
            // carries it past the 2 s mark.
            DelayInvoke.delayDo(() => delayed = true, 2f);
            Engine.Run(1.9f);
            Assert.False(delayed);
            Engine.Run(0.2f);
            Assert.True(delayed);
        }

        [Fact]
        public void CheckboxAndSelectBoxReportOnlyChanges()
        {
            SettingsController settings = SettingsController.instance;
            Do("click MenuController buttonSettingsClicked");
            // The SFX toggle starts checked. Each click flips it: volume goes from 1 to 0 with the
            // knob moving from x 18 to -18, and then back again.
            Assert.True(settings.sfxToggle.isChecked);
            Do("click sfxToggle OnPointerClick");
            Assert.Equal(0f, DataController.instance.sfxVolume);
            Assert.Equal(-18f, settings.sfxToggle.toggleTransform.localPosition.x);
            Do("click sfxToggle OnPointerClick");
            Assert.Equal(1f, DataController.instance.sfxVolume);
            Assert.Equal(18f, settings.sfxToggle.toggleTransform.localPosition.x);

            int changes = 0;
            DataController.cameraChanged += () => changes++;
            Do("click cameraList OnPointerClick");
            Assert.True(GameObject.Find("Canvas/list") != null);
            // Opening the list builds Canvas/list. Clicking its TOP option sets the mode and
            // removes the list again.
            SelectBoxOption top = GameObject.Find("Canvas/list").GetComponentsInChildren<SelectBoxOption>().First(o => o.value == "TOP");
            top.OnPointerClick(new PointerEventData());
            Assert.Null(GameObject.Find("Canvas/list"));
            Assert.Equal(CameraMode.TOP, DataController.instance.cameraMode);
            // Three selections are made in all (the option, TOP again, then NONE), yet the count
            // ends at 1 and the label still reads TOP.
            Do("click cameraList setValue TOP", "click cameraList setValue NONE");
            Assert.Equal(1, changes);
            Assert.Equal("TOP", settings.cameraList.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void NotificationShowsTwoSecondsThenFadesAndTurnsOff()
        {
            StartRace("oneWay");
            NotificationWidget widget = Add<NotificationWidget>("notification");
            widget.notificationLabel = Add<Text>("label");
            widget.notificationBG = Add<Image>("bg");
            widget.widget = Add<Image>("widget");
            // Any type but OPPOSITE_DIRECTION stays 2 s.
            widget.Prepare((NotificationType)1, "HIGH SPEED");
            // At 1.9 s the widget is still opaque white. At 2.25 s its alpha is between 0.2 and
            // 0.8, mid-fade. At 2.6 s the widget, label and background are all off.
            Engine.Run(1.9f);
            Assert.Equal(Color.white, widget.widget.color);
            Engine.Run(0.35f);
            Assert.InRange(widget.widget.color.a, 0.2f, 0.8f);
            Engine.Run(0.35f);
            Assert.False(widget.enabled);
            Assert.False(widget.notificationLabel.enabled);
            Assert.False(widget.notificationBG.enabled);

            // OPPOSITE_DIRECTION turns the parts back on, and the notification is over within 0.6
            // s, well short of the 2 s above.
            widget.Prepare(NotificationType.OPPOSITE_DIRECTION, "WRONG WAY");
            Assert.True(widget.notificationLabel.enabled);
            Engine.Run(0.6f);
            Assert.False(widget.enabled);
        }

        [Fact]
        public void DecalTesterAndAdRewardCooldown()
        {
            // Play now plus half a second leaves the garage with a currentCar for DecalTester to
            // work on. A tenth of a second later, the car's material must carry a _DecalTex
            // texture.
            Do("click MenuController buttonPlaynowClicked", "wait 0.5");
            Add<DecalTester>("decalTester");
            Engine.Run(0.1f);
            Assert.NotNull(GarageController.instance.currentCar.GetComponent<Renderer>().sharedMaterial.GetTexture("_DecalTex"));

            GameObject buttonObject = new GameObject("adButton");
            // The button object stays inactive until interactable and timekeeping are set and the
            // cooldown is 50 s away, so ShowAdReward starts in cooldown.
            buttonObject.SetActive(false);
            ShowAdReward reward = buttonObject.AddComponent<ShowAdReward>();
            reward.interactable = true;
            reward.timekeeping = Add<Text>("timekeeping").gameObject;
            ShowAdReward.SetRewardCooldownTime(DateTime.Now.AddSeconds(50));
            buttonObject.SetActive(true);
            Engine.Frame();
            Assert.False(reward.GetComponent<Button>().interactable);
            // The label shows the time remaining. 00:49 is accepted as well because some time
            // passes between setting the cooldown and the frame.
            Assert.Matches("^00:(49|50)$", reward.timekeeping.GetComponent<Text>().text);
            // Clearing the cooldown should re-enable the Button and hide the timer after one
            // frame.
            ShowAdReward.ResetRewardCooldownTime();
            Engine.Frame();
            Assert.True(reward.GetComponent<Button>().interactable);
            Assert.False(reward.timekeeping.activeSelf);

            Empty4Raycast raycast = Add<Empty4Raycast>("raycast");
            // OnPopulateMesh is protected, so it is called through reflection. The test only
            // requires that it runs without throwing.
            typeof(Empty4Raycast).GetMethod("OnPopulateMesh", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(raycast, new object[] { new VertexHelper() });
            // Gizmo drawing is an editor callback, so it is sent by hand to run once.
            Add<CubemapNode>("cubemap").SendMessage("OnDrawGizmos");
        }
    }
}
