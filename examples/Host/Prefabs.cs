// The prefabs and resources that the scripts load by path or reference: cars, tires, the level, the
// traffic, particles, the tutorial, pictures. Art is blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Builds every prefab and resource that the scripts load, and registers each one with Engine
    /// under the path the scripts ask for.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// One prefab per entry of Data.CarModels, in the same order; filled when Register's build
        /// callback runs.
        /// </summary>
        public static List<GameObject> Cars;
        /// <summary>
        /// Two tire prefabs, indexed 0 and 1 to match their asset paths.
        /// </summary>
        public static GameObject[] Tires;

        public static void Register()
        {
            Engine.Build(() =>
            {
                // The muzzle, skid-mark and flare prefabs are made once and shared as references
                // by every car.
                GameObject muzzle = Engine.CreatePrefab("muzzle");
                muzzle.AddComponent<ParticleSystem>();
                GameObject skid = Engine.CreatePrefab("skidMark");
                skid.AddComponent<TrailRenderer>();
                skid.AddComponent<ParticleSystem>();
                GameObject flare = Engine.CreatePrefab("flare");
                flare.AddComponent<MeshRenderer>();

                Cars = new List<GameObject>();
                foreach (string model in Data.CarModels)
                {
                    GameObject car = Car(model, muzzle, skid, flare);
                    Cars.Add(car);
                    // For a model "m", the prefab is registered at "Cars/m" and its 128×128
                    // picture at "Car Pictures/m".
                    Engine.RegisterAsset("Cars/" + model, car);
                    Engine.RegisterAsset("Car Pictures/" + model, new Texture2D(128, 128) { name = model });
                }
                // A generic picture under "Car Pictures/car", in addition to the per-model ones.
                Engine.RegisterAsset("Car Pictures/car", new Texture2D(128, 128) { name = "car" });

                Tires = new GameObject[2];
                for (int i = 0; i < Tires.Length; i++)
                {
                    Tires[i] = Engine.CreatePrefab("tire" + i);
                    Tires[i].AddComponent<MeshRenderer>();
                    // For i = 0 this gives the paths "Tires/0/model" and "Tires/0/icon"; for i =
                    // 1, "Tires/1/model" and "Tires/1/icon".
                    Engine.RegisterAsset("Tires/" + i + "/model", Tires[i]);
                    Engine.RegisterAsset("Tires/" + i + "/icon", new Texture2D(64, 64) { name = "tire" + i });
                }

                Engine.RegisterAsset("Theme/cityday", Level("cityday"));
                Engine.RegisterAsset("General/TrafficControllerLow", Traffic());
                GameObject crash = Engine.CreatePrefab("crashParticle");
                crash.AddComponent<ParticleSystem>();
                Engine.RegisterAsset("Particles/crashParticle", crash);
                Engine.RegisterAsset("UI/Tutorial", Tutorial());
                Engine.RegisterAsset("Sounds/Car/[000001]engine_10", new AudioClip { name = "engine_10" });
            });
        }

        private static GameObject Car(string model, GameObject muzzle, GameObject skid, GameObject flare)
        {
            GameObject car = Engine.CreatePrefab(model);
            // Both this material and bodyShader below come from Shader.Find("Body").
            car.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Body"));
            CarController controller = car.AddComponent<CarController>();
            controller.model = model;
            // The half sizes match the BoxCollider added below: 2 × 0.9 = 1.8 wide and 2 × 2.2 =
            // 4.4 long.
            controller.halfWidth = 0.9f;
            controller.halfLength = 2.2f;
            controller.bodyShader = Shader.Find("Body");
            controller.bodyWithDecalShader = Shader.Find("BodyWithDecal");
            controller.muzzlePrefab = muzzle;
            controller.skidMark = skid;

            // Name order must fit the position rule below: an even i is on the left (x = -0.8) and
            // i < 2 is at the front (z = 1.4). So i = 3, "back_right", lands at (0.8, 0.35, -1.4).
            string[] tireNames = { "front_left", "front_right", "back_left", "back_right" };
            controller.tireContainers = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                controller.tireContainers[i] = Make.Obj(tireNames[i], car).transform;
                controller.tireContainers[i].localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.4f : -1.4f);
            }
            controller.muzzleContainers = new[] { Make.Obj("muzzle", car).transform };
            GameObject plate = Make.Obj("plate", car);
            plate.AddComponent<PlateCollider>();
            plate.AddComponent<MeshCollider>();
            controller.plateTransform = plate.transform;
            controller.lightProbeAnchor = Make.Obj("lightProbeAnchor", car).transform;
            // Program.Start adds the "PLAYER" layer before calling Prefabs.Register, so this
            // lookup finds it.
            car.layer = LayerMask.NameToLayer("PLAYER");
            car.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.4f, 4.4f);
            car.AddComponent<Rigidbody>();
            controller.shadowGameTransform = Make.Add<MeshRenderer>("shadowGame", car).transform;
            controller.shadowGarageTransform = Make.Add<MeshRenderer>("shadowGarage", car).transform;
            // The middle stop light gets its own material built from the "Stops" shader, and the
            // controller keeps it as stopsRenderer.
            MeshRenderer stops = Make.Add<MeshRenderer>("stop_middle", car);
            stops.sharedMaterial = new Material(Shader.Find("Stops"));
            controller.stopsRenderer = stops;

            // Two stop flares, left and right, each placed in its own child container and both
            // using the shared flare prefab.
            GameFlareController flares = car.AddComponent<GameFlareController>();
            flares.flarePrefab = flare;
            flares.flares = new[]
            {
                new GameStopFlare { container = Make.Obj("flare_left", car).transform },
                new GameStopFlare { container = Make.Obj("flare_right", car).transform }
            };
            return car;
        }

        private static GameObject Level(string id)
        {
            GameObject level = Engine.CreatePrefab(id);
            LevelController controller = level.AddComponent<LevelController>();
            controller.enabled = false;
            controller.lightZoneTransform = Make.Obj("lightZone", level).transform;
            controller.darkZoneTransform = Make.Obj("darkZone", level).transform;
            // The dark zone sits 10 units below the light zone's origin.
            controller.darkZoneTransform.localPosition = new Vector3(0f, -10f, 0f);
            controller.skyboxTexture = new Texture2D(4, 4) { name = "sky" };
            controller.fogColor = Color.gray;
            controller.FogDensity = 0.01f;
            // By these values, a straight tile (type 0, 60 long) may be followed by type 0 or 1
            // and repeats 1 to 3 times. A bridge (type 1, 40 long) may be followed only by type 0
            // and appears exactly once.
            Tile(level, "straight", 0, new[] { 0, 1 }, 1, 3, 60f);
            LevelTile bridge = Tile(level, "bridge", 1, new[] { 0 }, 1, 1, 40f);
            // The dark zone under the bridge.
            BoxCollider shade = Make.Add<BoxCollider>("shade", bridge.gameObject);
            shade.gameObject.AddComponent<lightProbeTrigger>();
            shade.isTrigger = true;
            // Centre z 20 with depth 40 spans z 0 to 40, the bridge's full tileLength; x spans -6
            // to 6 and y spans 0 to 2.
            shade.center = new Vector3(0f, 1f, 20f);
            shade.size = new Vector3(12f, 2f, 40f);
            return level;
        }

        private static LevelTile Tile(GameObject level, string name, int type, int[] next, int minRepeat, int maxRepeat, float length)
        {
            LevelTile tile = Make.Add<LevelTile>(name, level);
            tile.tileType = type;
            tile.nextTileTypes = next;
            tile.minRepeat = minRepeat;
            tile.maxRepeat = maxRepeat;
            tile.tileLength = length;
            return tile;
        }

        private static GameObject Traffic()
        {
            GameObject traffic = Engine.CreatePrefab("TrafficControllerLow");
            TrafficController controller = traffic.AddComponent<TrafficController>();
            controller.enabled = false;
            // Four lanes 3 units apart, symmetric about the centre line.
            controller.lanePositions = new[] { -4.5f, -1.5f, 1.5f, 4.5f };
            // One material shared by the renderers of all 14 traffic cars.
            Material material = new Material(Shader.Find("Traffic"));
            for (int i = 0; i < 14; i++)
            {
                GameObject car = Make.Obj("ai" + i, traffic);
                MeshRenderer body = car.AddComponent<MeshRenderer>();
                body.sharedMaterial = material;
                AIController ai = car.AddComponent<AIController>();
                ai.halfLength = 2.2f;
                ai.halfWidth = 0.9f;
                ai.hornType = AudioType.HIT;
                ai.renderers = new[] { body };
                ai.lightProbeAnchor = Make.Obj("lightProbeAnchor", car).transform;
                car.AddComponent<Rigidbody>();
                foreach (string part in new[] { "AI_FRONT", "AI_BACK" })
                {
                    BoxCollider box = Make.Add<BoxCollider>(part, car);
                    box.gameObject.layer = LayerMask.NameToLayer(part);
                    // The front box is centred at z 1.1 and the back box at z -1.1, each 2.2 long.
                    // Together they cover z -2.2 to 2.2, twice halfLength. Each box is put on the
                    // layer named like itself.
                    box.center = new Vector3(0f, 0.7f, part == "AI_FRONT" ? 1.1f : -1.1f);
                    box.size = new Vector3(1.8f, 1.4f, 2.2f);
                }
                ai.shadowTransform = Make.Obj("shadow", car).transform;
                ai.blinkerLeft = Make.Add<MeshRenderer>("blinker_left", car);
                ai.blinkerRight = Make.Add<MeshRenderer>("blinker_right", car);
                ai.stopsLeft = Make.Add<MeshRenderer>("stop_left", car);
                ai.stopsRight = Make.Add<MeshRenderer>("stop_right", car);
            }
            return traffic;
        }

        private static GameObject Tutorial()
        {
            GameObject root = Engine.CreatePrefab("Tutorial");
            TutorialController tutorial = root.AddComponent<TutorialController>();
            tutorial.controlsGO = Make.Hidden(Make.Obj("controlsGO", root));
            tutorial.highSpeedGO = Make.Hidden(Make.Obj("highSpeedGO", root));
            Make.Label("label", tutorial.highSpeedGO, "HIGH SPEED");
            tutorial.slowMotionGO = Make.Hidden(Make.Obj("slowMotionGO", root));
            Make.Label("label", tutorial.slowMotionGO, "SLOW MOTION");
            tutorial.descriptionLabel = Make.Label("descriptionLabel", tutorial.controlsGO, string.Empty);
            // Fill only gives placeholder children to engine-typed fields still empty after the
            // assignments above, and it puts them under controlsGO.
            Make.Fill(tutorial, tutorial.controlsGO);
            // buttonGO gets its object from the Fill call above, so this line must come after that
            // call.
            tutorial.buttonGO.SetActive(false);
            return root;
        }
    }
}
