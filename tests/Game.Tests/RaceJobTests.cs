// The race: start, driving, traffic, near passes, collisions, game over, the pause menu,
// time attack, free ride, slow motion, tutorials, level tiles, camera and sound.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RaceJobTests : GameTest
    {
        /// <summary>
        /// Shorthand for CarController.instance. The getter reads the static field on every access,
        /// so after a restart or a new race it returns whichever car is current at that moment.
        /// </summary>
        private static CarController Car
        {
            get { return CarController.instance; }
        }

        /// <summary>
        /// Picks the first pool entry whose type matches and returns only its first AudioSource, so
        /// the sound checks look at that one source. First throws if no entry has the type, which
        /// fails the test rather than skipping the check.
        /// </summary>
        private static AudioSource Pool(AudioType type)
        {
            return SoundController.instance.pool.First(p => p.type == type).sources[0];
        }

        // Takes the traffic off the road and stops new cars from coming.
        private static void ClearTraffic()
        {
            TrafficController.instance.resetTraffic();
            // Disabling the component stops Unity from calling its Update for the rest of the
            // test. Place still works afterwards because it calls placeCar directly through
            // reflection.
            TrafficController.instance.enabled = false;
        }

        // Puts a pooled traffic car in a lane, distance ahead of the player, as the traffic controller does.
        private static AIController Place(int lane, float distance, float speed)
        {
            TrafficController traffic = TrafficController.instance;
            // This always takes index 0. Tests that place several cars in a row therefore rely on
            // placeCar moving the chosen car out of usableAI. With an empty pool the index access
            // fails.
            AIController ai = traffic.usableAI[0];
            // placeCar is non-public, so it is reached with Instance | NonPublic binding flags.
            // Its arguments are car, lane, speed, distance, while Place takes lane, distance,
            // speed, so the array reorders them. If the method is renamed, GetMethod returns null
            // and the Invoke call throws.
            typeof(TrafficController).GetMethod("placeCar", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(traffic, new object[] { ai, lane, speed, distance });
            // Cleared after placing so the car keeps its lane while a test measures it. The
            // lane-change test sets the flag back to true on purpose.
            ai.willSwitchLane = false;
            return ai;
        }

        // A traffic car put against the player at dx, dz, slower than the player by the given speed; then one frame.
        private static AIController Hit(float dx, float dz, float slower)
        {
            // Lane 0 and 100 ahead only serve to claim a pooled car at the wanted speed; the next
            // line overrides the position. For example, with the player at 120 and slower 20, the
            // car drives at 100. A negative slower value makes it faster than the player.
            AIController ai = Place(0, 100f, Car.currentSpeed - slower);
            // The offset is relative to the player's current position. A dz of 4.3 puts the car
            // just ahead, −4.3 just behind, and a dx of ±1.5 beside the player.
            ai.transform.position = Car.transform.position + new Vector3(dx, 0f, dz);
            // One frame lets the collision handling run before the caller asserts on its outcome.
            Engine.Frame();
            return ai;
        }

        // Runs frames until the condition holds, at most the given seconds.
        private static void Until(Func<bool> condition, float seconds)
        {
            // The frame budget is seconds times 60, so a budget of 2 allows up to 120 frames. The
            // condition is checked before each frame, and the loop stops as soon as it holds.
            for (int i = 0; i < seconds * 60 && !condition(); i++)
            {
                Engine.Frame();
            }
            // Checked again after the loop, so a condition met on the last allowed frame still
            // passes. The message names the budget when the condition was not met.
            Assert.True(condition(), "not reached within " + seconds + " s");
        }

        // Whether a car at z overlaps the dark zone that a bridge on the road holds.
        private static bool UnderBridge(float z)
        {
            // Only tiles of type 1 count. The car's z is widened by 2.2 on each side and tested
            // for overlap with the span from the tile's z to z plus its length. Example: a tile at
            // 100 with length 50 and a car at z 98 gives 100.2 ≥ 100 and 95.8 ≤ 150, so the car
            // counts as under the bridge.
            return LevelController.instance.activeTiles.Any(t => t.tileType == 1 && z + 2.2f >= t.transform.position.z && z - 2.2f <= t.transform.position.z + t.tileLength);
        }

        // The light-probe anchor's place for a car that was (or was not) under a bridge.
        private static Vector3 ProbePlace(bool dark)
        {
            // Tests compare a light probe anchor against this position. It is the dark zone
            // transform for a car judged under a bridge and the light zone transform otherwise.
            return (dark ? LevelController.instance.darkZoneTransform : LevelController.instance.lightZoneTransform).position;
        }

        /// <summary>
        /// Finds the first line of Show output that contains "/name: " and parses the integer after
        /// ": ", dropping a leading plus sign. Example: "Canvas/totalCoinsLabel: +42" gives 42.
        /// int.Parse rejects group separators and decimals, so this only suits labels that show
        /// plain integers.
        /// </summary>
        private static int Label(string shown, string name)
        {
            // The slash before the name pins the match to the start of a path segment.
            // "/scoreLabel: " therefore never matches a line ending in "highscoreLabel: ".
            string line = shown.Split('\n').First(l => l.Contains("/" + name + ": "));
            return int.Parse(line.Substring(line.IndexOf(": ") + 2).TrimStart('+'));
        }

        private void EnterRace(string mode)
        {
            // Goes from the main menu through the garage and the first level to the mode button.
            // There is no wait after the last click, so the countdown test below can watch the
            // race from its first frame.
            Do("click MenuController buttonPlaynowClicked", "wait 0.5", "click GarageController buttonSelectClicked",
                "click LevelItem0 buttonLevelClicked", "click ModeSelectController buttonModeClicked " + mode);
        }

        [Fact]
        public void RaceStartsWithCountdownThenHudShowsSpeedScoreDistance()
        {
            EnterRace("oneWay");
            List<string> steps = new List<string>();
            for (int i = 0; i < 180; i++)
            {
                Engine.Frame();
                InGameController hud = Find<InGameController>();
                // Frames where the HUD does not exist yet, or where its timer label is disabled,
                // give null and record nothing.
                string step = hud != null && hud.timerLabel.enabled ? hud.timerLabel.text + " " + GameController.gameStatus : null;
                // A step is appended only when it differs from the last one recorded, so each
                // countdown state appears once however many frames it lasts.
                if (step != null && (steps.Count == 0 || steps[steps.Count - 1] != step))
                {
                    steps.Add(step);
                }
            }
            // Within 180 frames the timer must show 3, 2 and 1 while the status is STARTING, then
            // GO once the status turns INGAME.
            Assert.Equal(new[] { "3 STARTING", "2 STARTING", "1 STARTING", "GO INGAME" }, steps);
            Assert.Equal("Hatchback", Car.model);
            // 14 is counted across both lists, so the check holds however many cars are on the
            // road at this moment.
            Assert.Equal(14, TrafficController.instance.usableAI.Count + TrafficController.instance.activeAI.Count);
            Assert.True(TrafficController.instance.enabled);
            Assert.NotEmpty(LevelController.instance.activeTiles);
            Do("wait 2");
            string shown = Show();
            // The speed label may read one below the floored speed, and the score label up to 5
            // below the score. These ranges allow the HUD to show values from the frame before.
            Assert.InRange(Label(shown, "speedAmountLabel"), Mathf.FloorToInt(Car.currentSpeed) - 1, Mathf.FloorToInt(Car.currentSpeed));
            Assert.InRange(Label(shown, "scoreLabel"), (int)GameController.score - 5, (int)GameController.score);
            // The distance label is z / 3600 / 0.52, shown with one decimal. Example: z 1872 gives
            // 1872 / 3600 = 0.52, then 0.52 / 0.52 = 1.0, so the label reads "1.0".
            Assert.Contains("distanceAmountLabel: " + (Car.transform.position.z / 3600f / 0.52f).ToString("0.0"), shown);
            Assert.True(Car.currentSpeed > 60f && GameController.score > 0f);
        }

        [Fact]
        public void GasBrakeAndSteerButtonsDriveTheCar()
        {
            StartRace("oneWay");
            ClearTraffic();
            // The settings are switched through the settings UI rather than through fields, so the
            // assert checks that the control list reaches InputController.
            Do("click InputController settingsClicked", "click controlList setValue BUTTONS", "click accelerationList setValue MANUAL",
                "click SettingsController buttonCloseClicked");
            Assert.Equal(ControlMode.BUTTONS, InputController.instance.controlMode);
            float coasting = Car.currentSpeed;
            Do("wait 1");
            // With manual acceleration and no gas held, the car loses about 1.5 speed per second,
            // checked to one decimal.
            Assert.Equal(coasting - 1.5f, Car.currentSpeed, 1);
            Do("click InputController gasPressed", "wait 35");
            // Thirty-five seconds of gas lift the unupgraded hatchback to its 150 top speed and no
            // further.
            Assert.InRange(Car.currentSpeed, 149.9f, 150f);
            Do("click InputController steerRightPressed true");
            Until(() => Car.transform.position.x >= 7.09f, 5f);
            // Holding right until x reaches 7.09 costs about 15 of the 150 speed and plays the HIT
            // sound.
            Assert.InRange(Car.currentSpeed, 134f, 136f);
            Assert.True(Pool(AudioType.HIT).isPlaying);
            Do("click InputController steerRightPressed false", "click InputController gasReleased", "click InputController brakePressed", "wait 5");
            // Five seconds of braking stop exactly at 25. Braking does not go below that speed.
            Assert.Equal(25f, Car.currentSpeed);
            float score = GameController.score;
            Do("wait 1");
            // At 25 the score does not change over a whole second.
            Assert.Equal(score, GameController.score);
        }

        [Fact]
        public void SteeringFollowsEachControlMode()
        {
            StartRace("oneWay");
            ClearTraffic();
            InputController input = InputController.instance;
            Do("tilt -0.1", "wait 0.2");
            // A tilt of −0.1 reads as a steering angle of −0.6, while an acceleration x of 1 reads
            // as 1 rather than 6. The angle is therefore capped at ±1.
            Assert.Equal(-0.6f, InputController.steeringAngle, 3);
            Assert.True(Car.transform.position.x < 0f);
            Input.SetAcceleration(new Vector3(1f, 0f, 0f));
            Do("wait 0.2");
            Assert.Equal(1f, InputController.steeringAngle);

            // The mode is set on DataController directly, without the settings UI. The
            // wheel-camera assert further down runs with no frame in between, so the switch takes
            // effect at once.
            DataController.instance.controlMode = ControlMode.BUTTONS;
            Do("click InputController steerLeftPressed true", "wait 0.3");
            Assert.Equal(-1f, InputController.steeringAngle);
            // Releasing the left button brings the angle back to exactly 0 within 0.2 s.
            Do("click InputController steerLeftPressed false", "wait 0.2");
            Assert.Equal(0f, InputController.steeringAngle);

            DataController.instance.controlMode = ControlMode.STEERING_WHEEL;
            Assert.True(input.steeringWheelCameraGO.activeSelf);
            Do("click InputController steerPressed true", "drag InputController steerDragged 32 0");
            // A 32-pixel drag gives an angle of 0.5. The wheel's z angle then reads about 330,
            // hence the minus 360 to compare it with −30.
            Assert.Equal(0.5f, InputController.steeringAngle, 3);
            Assert.Equal(-30f, input.steeringWheelTransform.localEulerAngles.z - 360f, 1);
            // Releasing the wheel brings the angle back to 0 within half a second.
            Do("click InputController steerPressed false", "wait 0.5");
            Assert.Equal(0f, InputController.steeringAngle);

            DataController.instance.controlMode = ControlMode.JOYSTICK;
            Assert.False(input.steeringWheelCameraGO.activeSelf);
            float x = Car.transform.position.x;
            // In joystick mode the Horizontal axis drives the angle directly. At −1 the car moves
            // more than one unit left in half a second.
            Do("axis Horizontal -1", "wait 0.5");
            Assert.Equal(-1f, InputController.steeringAngle);
            Assert.True(Car.transform.position.x < x - 1f);
        }

        [Fact]
        public void GearsAndUpgradesSetPaceTopSpeedAndPrices()
        {
            CarData hatchback = ApplicationController.getCarWithModel("Hatchback");
            int[] prices = new int[4];
            // In each of the four levels, the max speed and acceleration prices are read before
            // that level's upgrades, and the two prices must be equal.
            for (int level = 0; level < 4; level++)
            {
                prices[level] = hatchback.upgradeMaxSpeedPrice;
                Assert.Equal(prices[level], hatchback.upgradeAccelerationPrice);
                hatchback.increaseMaxSpeedUpgradeLevel();
                hatchback.increaseAccelerationUpgradeLevel();
            }
            Assert.Equal(new[] { 1500, 2200, 3000, 3700 }, prices);
            // After four levels of each, the upgraded max speed is 150 + 4 × 9 = 186 and the
            // acceleration is 30 + 4 × 7.5 = 60. Handling stays 60 and braking stays 40.
            Assert.Equal(new[] { 150f + 4 * 9f, 30f + 4 * 7.5f, 60f, 40f },
                new[] { hatchback.upgradedMaxSpeed, hatchback.upgradedAcceleration, hatchback.upgradedHandling, hatchback.upgradedBraking });
            // Braking was never upgraded, so its price is still the level-0 price of 1500. One
            // handling upgrade then gives the level-1 price of 2200 and adds 6 handling, for 66.
            Assert.Equal(1500, hatchback.upgradeBrakingPrice);
            hatchback.increaseHandlingUpgradeLevel();
            Assert.Equal(2200, hatchback.upgradeHandlingPrice);
            Assert.Equal(66f, hatchback.upgradedHandling);

            StartRace("oneWay");
            ClearTraffic();
            // Braking for three seconds brings the car down to its floor near 25, so the next two
            // steps measure acceleration from low speed.
            Do("click InputController brakePressed", "wait 3", "click InputController brakeReleased");
            Assert.InRange(Car.currentSpeed, 25f, 27f);
            float start = Car.currentSpeed;
            Do("wait 0.4");
            // Below 55 the car gains 60 minus the 1.5 coasting loss per second. Over 0.4 s that is
            // 0.4 × 58.5 = 23.4.
            Assert.Equal(0.4f * (60f - 1.5f), Car.currentSpeed - start, 1);
            Until(() => Car.currentSpeed > 55f, 2f);
            start = Car.currentSpeed;
            Do("wait 0.4");
            // Past 55 the rate is divided by 1.9. Over 0.4 s that gives 0.4 × (31.58 − 1.5) ≈
            // 12.03.
            Assert.Equal(0.4f * (60f / 1.9f - 1.5f), Car.currentSpeed - start, 1);
            Do("wait 40");
            // The upgrades made on the CarData above carry into the race: top speed ends at the
            // upgraded 186, not at 150.
            Assert.InRange(Car.currentSpeed, 185.9f, 186f);
        }

        [Fact]
        public void TrafficSpawnsAheadInLanesWithOncomingCarsInTwoWay()
        {
            // Full right tilt is set before the race starts. Oncoming cars use lanes 0 and 1, and
            // the status must still be INGAME after the 600 frames.
            Input.SetAcceleration(new Vector3(1f, 0f, 0f));
            StartRace("twoWay");
            TrafficController traffic = TrafficController.instance;
            HashSet<AIController> seen = new HashSet<AIController>(traffic.activeAI);
            int old = seen.Count;
            bool darkSeen = false;
            for (int i = 0; i < 600; i++)
            {
                // Which cars are under a bridge is recorded before the frame. Each anchor's place
                // is then checked against where the car was when the frame began.
                Dictionary<AIController, bool> dark = traffic.activeAI.ToDictionary(ai => ai, ai => UnderBridge(ai.transform.position.z));
                darkSeen |= dark.ContainsValue(true);
                Engine.Frame();
                // Cars recycled during the frame are skipped, because they no longer sit where the
                // snapshot was taken.
                foreach (KeyValuePair<AIController, bool> ai in dark.Where(a => a.Key.isActive))
                {
                    Assert.Equal(ProbePlace(ai.Value), ai.Key.lightProbeAnchor.position);
                }
                // Each car is checked once, on the first frame it shows up in activeAI. The cars
                // already on the road at the start were put in seen, so they are not checked.
                foreach (AIController ai in traffic.activeAI.Where(a => !seen.Contains(a)))
                {
                    seen.Add(ai);
                    Assert.Equal(traffic.lanePositions[ai.currentLaneIndex], ai.transform.position.x);
                    Assert.InRange(ai.transform.position.z - Car.transform.position.z, 140f, 160f);
                    // Lanes 0 and 1 are oncoming: such a car must face 180° and drive at 25 to 33.
                    // A car in any other lane faces 0° and drives at 40 to 80.
                    bool oncoming = ai.currentLaneIndex < 2;
                    Assert.Equal(!oncoming, ai.isSameDirection);
                    Assert.Equal(oncoming ? 180f : 0f, ai.transform.eulerAngles.y, 1);
                    Assert.InRange(ai.speed, oncoming ? 25f : 40f, oncoming ? 33f : 80f);
                }
            }
            Assert.True(darkSeen);
            Assert.Equal(GameStatus.INGAME, GameController.gameStatus);
            // More than two new cars must have spawned during the 600 frames.
            Assert.True(seen.Count > old + 2);
            Assert.Contains(seen, ai => !ai.isSameDirection);
            Assert.Contains(seen, ai => ai.isSameDirection);
            // A car that has gone back to the pool must be inactive and parked at z −200. The pool
            // total stays 14.
            AIController back = seen.First(ai => traffic.usableAI.Contains(ai));
            Assert.False(back.isActive);
            Assert.Equal(-200f, back.transform.position.z);
            Assert.Equal(14, traffic.usableAI.Count + traffic.activeAI.Count);
        }

        [Fact]
        public void TrafficBrakesBehindSlowerCarAndChangesLane()
        {
            StartRace("oneWay");
            ClearTraffic();
            // The slow car is 60 ahead at 40, and the fast car is 40 ahead at 80 in the same lane,
            // so the fast one closes from behind.
            AIController slow = Place(3, 60f, 40f);
            AIController fast = Place(3, 40f, 80f);
            Until(() => fast.speed < 40f, 3f);
            // Braking behind the slow car turns on the stopsLeft lights. Speed settles between 36
            // and 40, and x stays at lane 3's 4.5 because willSwitchLane was cleared by Place.
            Assert.True(fast.stopsLeft.enabled);
            Assert.InRange(fast.speed, 36f, 40f);
            Assert.Equal(4.5f, fast.transform.position.x);

            // The changer is faster than the player and starts 30 ahead, so it does not fall
            // behind during the move.
            AIController changer = Place(3, 30f, Car.currentSpeed + 20f);
            changer.willSwitchLane = true;
            Do("wait 1.5");
            // After 1.5 s the lane index already reads 2 while x is at 3, halfway between lane 3
            // at 4.5 and lane 2 at 1.5. Two seconds later it sits at 1.5 with its blinker off.
            Assert.Equal(2, changer.currentLaneIndex);
            Assert.Equal(3f, changer.transform.position.x, 1);
            Do("wait 2");
            Assert.Equal(1.5f, changer.transform.position.x, 1);
            Assert.False(changer.blinkerLeft.enabled);
            Do("wait 10");
            // After ten more seconds the slow car is back in the pool.
            Assert.Contains(slow, TrafficController.instance.usableAI);
        }

        [Fact]
        public void NearPassesScoreHundredTimesGrowingMultiplierThatFallsBackAfterFourSeconds()
        {
            StartRace("oneWay");
            ClearTraffic();
            // Speed above 101 is reached first. Only then does the small left tilt move the player
            // to x below −0.5, off the centre line.
            Until(() => Car.currentSpeed > 101f, 10f);
            Input.SetAcceleration(new Vector3(-0.05f, 0f, 0f));
            Until(() => Car.transform.position.x < -0.5f, 1f);
            Input.SetAcceleration(Vector3.zero);
            Do("wait 0.5");
            // Two cars in lane 2 at x 1.5 pass close beside the player. The lane 3 car, at x 4.5,
            // must not count as a near pass.
            Place(2, 15f, 60f);
            Place(2, 30f, 60f);
            Place(3, 20f, 60f);
            List<int> gains = new List<int>();
            string shown = string.Empty;
            for (int i = 0; i < 120; i++)
            {
                float score = GameController.score;
                Engine.Frame();
                // Only a frame whose score jumps by more than 50 is taken as a near pass, so
                // ordinary driving score is ignored.
                if (GameController.score - score > 50f)
                {
                    gains.Add(Mathf.FloorToInt(GameController.score - score));
                    shown += Show();
                }
            }
            // Each pass adds 100 times the current multiplier plus about 1 of ordinary score,
            // floored. The first gives 100 × 1 + 1 = 101, the second 100 × 2 + 1 = 201, and the
            // multiplier ends at 3.
            Assert.Equal(new[] { 101, 201 }, gains);
            Assert.Equal(2, GameController.getFinalNearPass());
            Assert.Equal(3, GameController.scoreMultiplier);
            Assert.Contains("nearPassText0: +100", shown);
            Assert.Contains("nearPassText1: +200", shown);
            Assert.Contains("scoreMultiplierLabel: x3", Show());
            Assert.True(Pool(AudioType.NEAR_PASS).isPlaying);
            // About four seconds after the last pass, counting the rest of the loop and this wait,
            // the multiplier is back to 1 and its label is hidden.
            Do("wait 3.5");
            Assert.Equal(1, GameController.scoreMultiplier);
            Assert.DoesNotContain("scoreMultiplierLabel", Show());
        }

        [Fact]
        public void CrashEndsTheRunWithGameOverAfterOneSecond()
        {
            StartRace("oneWay");
            ClearTraffic();
            // The car is placed 12 ahead in lane 2, 40 slower than the player, so the player runs
            // into it.
            AIController ai = Place(2, 12f, Car.currentSpeed - 40f);
            Until(() => GameController.carStatus == CarStatus.CRASHED, 2f);
            Assert.True(ai.isCrashed);
            // On a crash the player's speed is set to the struck car's speed, compared to whole
            // units.
            Assert.Equal(ai.speed, Car.currentSpeed, 0);
            Assert.True(Pool(AudioType.CRASH).isPlaying);
            // The status stays INGAME for 0.9 s after the crash and turns GAMEOVER by 1.1 s, with
            // speed 0 and the HUD gone.
            Do("wait 0.9");
            Assert.Equal(GameStatus.INGAME, GameController.gameStatus);
            Do("wait 0.2");
            Assert.Equal(GameStatus.GAMEOVER, GameController.gameStatus);
            Assert.Equal(0f, Car.currentSpeed);
            Assert.True(GameOverController.isOpen);
            Assert.DoesNotContain("speedAmountLabel", Show());
        }

        [Fact]
        public void CollisionSideDecidesWhatTheHitDoes()
        {
            StartRace("oneWay");
            ClearTraffic();
            foreach (float side in new[] { 1f, -1f })
            {
                // A side contact with no speed difference crashes the traffic car, and its
                // yRotation is set to the side sign. The player stays NORMAL, but its strafe speed
                // drops to 5 on the next frame and recovers to 60 within two seconds.
                AIController ai = Hit(1.5f * side, 0f, 0f);
                Assert.True(ai.isCrashed);
                Assert.Equal(side, ai.yRotation);
                Assert.Equal(CarStatus.NORMAL, GameController.carStatus);
                Engine.Frame();
                Assert.Equal(5f, Car.currentStrafeSpeed);
                Until(() => Car.currentStrafeSpeed == 60f, 2f);
                // The car is handed back to the pool, so the next Hit picks up a pooled car again.
                TrafficController.instance.makeReusable(ai);
            }

            float speed = Car.currentSpeed;
            // Hitting a car 4.3 ahead that is 20 slower is a SMALL_HIT. The player loses 30 speed
            // and is pushed back to at least 4.4 behind the car.
            AIController front = Hit(0f, 4.3f, 20f);
            Assert.Equal(CarStatus.SMALL_HIT, GameController.carStatus);
            Assert.Equal(speed - 30f, Car.currentSpeed, 0);
            Assert.True(Car.transform.position.z <= front.transform.position.z - 4.4f + 0.001f);
            Assert.True(front.isCrashed);
            // Moving the car 20 sideways ends the contact, and the status is NORMAL again on the
            // next frame.
            front.transform.position += new Vector3(20f, 0f, 0f);
            Engine.Frame();
            Assert.Equal(CarStatus.NORMAL, GameController.carStatus);
            TrafficController.instance.makeReusable(front);

            // A negative slower makes this car 20 faster, coming from behind. The hit sets its
            // speed to 2 below the player's.
            AIController back = Hit(0f, -4.3f, -20f);
            Assert.Equal(CarStatus.SMALL_HIT, GameController.carStatus);
            Assert.Equal(Car.currentSpeed - 2f, back.speed, 0);
            Assert.True(back.isCrashed);
            back.transform.position += new Vector3(20f, 0f, 0f);
            Engine.Frame();
            Assert.Equal(CarStatus.NORMAL, GameController.carStatus);
            TrafficController.instance.makeReusable(back);

            // An oncoming car in the player's own lane is a full crash. The player's speed becomes
            // −30, the oncoming car's 30 in reverse.
            AIController oncoming = Place(0, 100f, 30f);
            oncoming.setSameDirection(false);
            oncoming.transform.position = Car.transform.position + new Vector3(0f, 0f, 4.3f);
            Engine.Frame();
            Assert.Equal(CarStatus.CRASHED, GameController.carStatus);
            Assert.Equal(-30f, Car.currentSpeed, 0);
        }

        [Fact]
        public void ExtraLifeRealignsTheCarBlinkingOnce()
        {
            DataController.instance.setCarPurchased("Sedan", true);
            // Selecting the next garage entry picks the Sedan bought above. Unlike the hatchback,
            // it carries an extra life.
            Do("click MenuController buttonPlaynowClicked", "wait 0.5", "click GarageController buttonNextClicked",
                "click GarageController buttonSelectClicked", "click LevelItem0 buttonLevelClicked",
                "click ModeSelectController buttonModeClicked oneWay", "wait 3");
            Assert.Equal("Sedan", Car.model);
            Assert.True(Car.hasExtraLife);
            ClearTraffic();
            Place(2, 12f, Car.currentSpeed - 40f);
            Until(() => GameController.carStatus == CarStatus.CRASHED, 2f);
            // Just over a second after the crash, where a car without an extra life gets game
            // over, the Sedan instead blinks. The extra life is used and x is reset to 0.
            Do("wait 1.05");
            Assert.Equal(CarStatus.BLINKING, GameController.carStatus);
            Assert.False(Car.hasExtraLife);
            Assert.Equal(0f, Car.transform.position.x);
            Assert.Equal(GameStatus.INGAME, GameController.gameStatus);
            // Blinking ends within 1.1 s. A second crash then ends the run, since no extra life is
            // left.
            Do("wait 1.1");
            Assert.Equal(CarStatus.NORMAL, GameController.carStatus);
            Place(2, 12f, Car.currentSpeed - 40f);
            Until(() => GameController.carStatus == CarStatus.CRASHED, 2f);
            Do("wait 1.1");
            Assert.Equal(GameStatus.GAMEOVER, GameController.gameStatus);
        }

        [Fact]
        public void GameOverPaysCoinsPerKindAndKeepsHighscoreAndAchievements()
        {
            StartRace("oneWay");
            ClearTraffic();
            // Twenty-two seconds of driving before the crash give every coin kind except near
            // passes a non-zero amount.
            Do("wait 22");
            Place(2, 12f, Car.currentSpeed - 40f);
            Do("wait 3");
            string shown = Show();
            Assert.Contains("scorePointsLabel: " + GameController.getFinalScore().ToString("N0"), shown);
            Assert.Contains("distancePointsLabel: " + GameController.getFinalDistance().ToString("0.0") + " KM", shown);
            Assert.Contains("highspeedPointsLabel: " + GameController.finalHighspeedDuration.ToString("0.0") + " SEC", shown);
            Assert.DoesNotContain("wronglane", shown);
            // Coins per kind: score × 0.01, distance × 100 and high-speed seconds × 10, each
            // truncated. Example: a score of 12,345 gives 123 coins.
            int scoreCoins = (int)(GameController.getFinalScore() * 0.01f);
            int distanceCoins = (int)(GameController.getFinalDistance() * 100f);
            int speedCoins = (int)(GameController.finalHighspeedDuration * 10f);
            Assert.True(scoreCoins > 0 && distanceCoins > 0 && speedCoins > 0);
            Assert.Equal(scoreCoins, Label(shown, "scoreCoinsLabel"));
            Assert.Equal(distanceCoins, Label(shown, "distanceCoinsLabel"));
            // No traffic was left on the road, so the near-pass row pays 0.
            Assert.Equal(0, Label(shown, "nearpassCoinsLabel"));
            Assert.Equal(speedCoins, Label(shown, "highspeedCoinsLabel"));
            Assert.Equal(scoreCoins + distanceCoins + speedCoins, Label(shown, "totalCoinsLabel"));
            // The wallet ends at 1000 plus the three kinds, and the one-way highscore is set while
            // the two-way highscore stays 0.
            Assert.Equal(1000 + scoreCoins + distanceCoins + speedCoins, DataController.instance.coins);
            Assert.Equal((int)GameController.getFinalScore(), DataController.instance.highscoreForOneWay);
            Assert.Equal(0, DataController.instance.highscoreForTwoWay);
            Assert.True(GameOverController.instance.newHighScore.enabled);
            // This run queues the first achievement ID but not the second.
            Assert.Contains("ACHIEVEMENT_ID_01", Achievements.pendingAchievements);
            Assert.DoesNotContain("ACHIEVEMENT_ID_02", Achievements.pendingAchievements);
        }

        [Fact]
        public void WrongLaneInTwoWayPaysAndLowerScoreKeepsTheHighscore()
        {
            StartRace("twoWay");
            ClearTraffic();
            // A small left tilt moves the car to x below −1.2, into the oncoming lanes, which
            // counts as wrong-lane time.
            Input.SetAcceleration(new Vector3(-0.05f, 0f, 0f));
            Until(() => Car.transform.position.x < -1.2f, 2f);
            Input.SetAcceleration(Vector3.zero);
            Do("wait 2");
            // The HUD updates before the car, so its label shows the duration of the frame before.
            Assert.Contains("notificationForWrongLaneText: WRONG LANE  " + (GameController.currentOppositeLaneDuration - Engine.FrameStep).ToString("0.0") + " SEC", Show());
            // An oncoming car placed 20 ahead in lane 1 ends the run.
            AIController ai = Place(1, 20f, 30f);
            Until(() => GameController.gameStatus == GameStatus.GAMEOVER, 3f);
            Do("wait 1.5");
            string shown = Show();
            int best = (int)GameController.getFinalScore();
            Assert.True(GameController.finalWrongLaneDuration > 2f);
            // Wrong-lane time pays 4 coins per second, truncated. Example: 2.6 s gives 10 coins.
            Assert.Equal((int)(GameController.finalWrongLaneDuration * 4f), Label(shown, "wronglaneCoinsLabel"));
            Assert.Contains("wronglanePointsLabel: " + GameController.getFinalWrongLane() + " SEC", shown);
            Assert.Equal(best, DataController.instance.highscoreForTwoWay);
            Assert.Equal(0, DataController.instance.highscoreForOneWay);

            // Restart clears the wrong-lane duration. The second run is ended quickly by a lane 2
            // crash, so its score stays below the first run's best.
            Do("click InputController restartClicked", "wait 2");
            Assert.False(GameOverController.isOpen);
            Assert.Equal(0f, GameController.finalWrongLaneDuration);
            Place(2, 12f, Car.currentSpeed - 40f);
            Do("wait 2.5");
            Assert.Equal(GameStatus.GAMEOVER, GameController.gameStatus);
            Assert.True((int)GameController.getFinalScore() < best);
            // A lower score leaves the two-way highscore unchanged and the new-highscore badge
            // off.
            Assert.Equal(best, DataController.instance.highscoreForTwoWay);
            Assert.False(GameOverController.instance.newHighScore.enabled);
        }

        [Fact]
        public void PauseResumeRestartSettingsAndHome()
        {
            StartRace("oneWay");
            ClearTraffic();
            Do("click InputController pauseClicked");
            Assert.Equal(GameStatus.PAUSED, GameController.gameStatus);
            // Pausing sets the time scale to 0. The car's z does not change over a one-second
            // wait, and the engine and music volumes drop to 0.
            Assert.Equal(0f, Time.timeScale);
            float z = Car.transform.position.z;
            Do("wait 1");
            Assert.Equal(z, Car.transform.position.z);
            SoundController sound = SoundController.instance;
            Assert.Equal(new[] { 0f, 0f }, new[] { sound.audioCarEngine.volume, sound.audioMusic.volume });
            string shown = Show();
            Assert.Contains("scorePointsLabel: " + GameController.getFinalScore().ToString("N0"), shown);
            // The one-way pause panel shows the score row but no wrong-lane row.
            Assert.DoesNotContain("wronglanePointsLabel", shown);
            Do("click InputController resumeClicked", "wait 2");
            Assert.False(PauseController.isOpen);
            Assert.Equal(GameStatus.INGAME, GameController.gameStatus);
            // Resuming restores the time scale and both volumes to 1, and the car moves on.
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Car.transform.position.z > z);
            Assert.Equal(new[] { 1f, 1f }, new[] { sound.audioCarEngine.volume, sound.audioMusic.volume });

            // Escape opens the pause menu again, and restart asks for confirmation first.
            Do("key Escape", "click InputController restartClicked", "wait 0.1");
            Assert.Contains("messageLabel: " + ScriptLocalization.areyousuretorestart, Show());
            // Button 0 of the popup closes it without restarting, so the game stays paused.
            Do("click popupButton0", "wait 0.1");
            Assert.False(PopupController.isOpen);
            Assert.Equal(GameStatus.PAUSED, GameController.gameStatus);
            Do("click InputController restartClicked", "wait 0.1");
            PopupButton yes = PopupController.instance.activeButtons[1];
            Assert.Equal(ScriptLocalization.yes, yes.buttonLabel.text);
            // Confirming with button 1 restarts at once: the car is back within the first unit of
            // z, the first tile starts at or behind it, and the score is 0.
            Do("click " + yes.gameObject.name);
            Assert.False(PauseController.isOpen);
            Assert.InRange(Car.transform.position.z, 0f, 1f);
            Assert.True(LevelController.instance.activeTiles[0].transform.position.z <= Car.transform.position.z);
            Assert.Equal(0f, GameController.score);
            Do("wait 2");
            Assert.Equal(GameStatus.INGAME, GameController.gameStatus);

            Do("click InputController settingsClicked", "wait 0.1");
            // Settings opened during a race show the camera list at BACK.
            Assert.Contains("cameraList/label: BACK", Show());
            Do("click SettingsController buttonCloseClicked", "key Escape", "click InputController homeClicked", "wait 1");
            // Going home from the pause menu loads the main menu and puts the time scale back to
            // 1.
            Assert.Equal("mainmenu", Engine.LoadedScene);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(PauseController.isOpen);
            Assert.Contains("PLAY NOW", Show());
        }

        [Fact]
        public void TimeAttackCountsDownGainsExtraTimeWarnsAndEndsAtZero()
        {
            StartRace("timeAttack");
            ClearTraffic();
            string shown = Show();
            // Time attack shows a time-left label in place of the distance label. It starts
            // between 58 and 59 seconds, with the countdown already past.
            Assert.Contains("timeLeftAmountLabel: " + GameController.getTimeLeft(), shown);
            Assert.DoesNotContain("distanceAmountLabel", shown);
            Assert.InRange(GameController.timeAttackLeftTime, 58f, 59f);
            Until(() => GameController.isInExtraTime, 30f);
            float left = GameController.timeAttackLeftTime;
            Do("wait 0.3");
            // In extra time the clock gains speed / 25 per second. At 150, 0.3 s adds 1.8.
            // Comparing to whole units also absorbs the 0.3 s that passes.
            Assert.Equal(left + 0.3f * Car.currentSpeed / 25f, GameController.timeAttackLeftTime, 0);
            // From here on, full right tilt for the rest of the run, until the clock runs out.
            Input.SetAcceleration(new Vector3(1f, 0f, 0f));
            Until(() => InGameController.timeAttackTimerAnimationEnumerator != null, 60f);
            // The warning animation starts when about 11 seconds are left, the clock sound plays,
            // and extra time has ended.
            Assert.InRange(GameController.timeAttackLeftTime, 10.9f, 11f);
            Assert.True(Pool(AudioType.UI_CLOCK).isPlaying);
            Assert.False(GameController.isInExtraTime);
            Until(() => GameController.gameStatus == GameStatus.GAMEOVER, 12f);
            Assert.True(GameController.timeAttackLeftTime <= 0f);
            // The run lasts more than 60 seconds because extra time was added. After game over the
            // animation enumerator is cleared and the time-attack highscore is saved.
            Assert.True(GameController.timeAttackTotalDuration > 60f);
            Do("wait 1.5");
            Assert.True(GameOverController.isOpen);
            Assert.Equal((int)GameController.getFinalScore(), DataController.instance.highscoreForTimeAttack);
            Assert.Null(InGameController.timeAttackTimerAnimationEnumerator);
        }

        [Fact]
        public void FreeRideSettingsSetTrafficWithoutScoreAndCrashesRealign()
        {
            StartRace("freeRide");
            // Free ride opens its settings panel first and holds the time scale at 0 until the
            // panel is closed.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(FreeModeSettingsController.instance.container.activeSelf);
            Do("click densitySlider set_value 0.2", "click speedSlider set_value 1", "click FreeModeSettingsController buttonCloseClicked", "wait 3");
            Assert.Equal(0.2f, PlayerPrefs.GetFloat("freeModeDensity"));
            Assert.Equal(1f, DataController.instance.freeModeSpeed);
            // A density of 0.2 allows 3 cars, and a density of 1 allows 14. A speed slider at 1
            // gives traffic speeds of 100 to 140, and at 0 gives 40 to 80.
            Assert.Equal(3, TrafficController.instance.maxAICount);
            Assert.NotEmpty(TrafficController.instance.activeAI);
            Assert.All(TrafficController.instance.activeAI, ai => Assert.InRange(ai.speed, 100f, 140f));
            string shown = Show();
            // Free ride shows distance but no score.
            Assert.DoesNotContain("scoreLabel", shown);
            Assert.Contains("distanceAmountLabel", shown);

            ClearTraffic();
            Place(2, 12f, Car.currentSpeed - 40f);
            Until(() => GameController.carStatus == CarStatus.CRASHED, 2f);
            // In free ride a crash makes the car blink without ending the run.
            Do("wait 1.05");
            Assert.Equal(CarStatus.BLINKING, GameController.carStatus);
            Assert.Equal(GameStatus.INGAME, GameController.gameStatus);

            // Restarting from the pause menu opens the free ride settings again. Closing them puts
            // the car back at the start.
            Do("click InputController pauseClicked", "click InputController restartClicked", "wait 0.1");
            Assert.True(FreeModeSettingsController.instance.container.activeSelf);
            Do("click densitySlider set_value 1", "click speedSlider set_value 0", "click FreeModeSettingsController buttonCloseClicked");
            Assert.Equal(14, TrafficController.instance.maxAICount);
            Assert.InRange(Car.transform.position.z, 0f, 1f);
            Do("wait 3");
            Until(() => TrafficController.instance.activeAI.Count > 8, 10f);
            Assert.All(TrafficController.instance.activeAI, ai => Assert.InRange(ai.speed, 40f, 80f));
        }

        [Fact]
        public void SlowMotionLastsAtMostOneAndHalfSecondsAndRecharges()
        {
            StartRace("oneWay");
            ClearTraffic();
            Do("click InputController slowmotionClicked", "wait 0.1");
            // Slow motion sets the time scale and the music pitch to 0.25, the strafe speed to 300
            // and the camera to its SLOWMOTION mode.
            Assert.Equal(0.25f, Time.timeScale);
            Assert.Equal(300f, Car.currentStrafeSpeed);
            Assert.Equal(0.25f, SoundController.instance.audioMusic.pitch);
            Assert.Equal(CameraMode.SLOWMOTION, CameraController.instance.currentCameraSettings.mode);
            // The effect is still on after 5.7 s of wait and off by 6.0 s. At a 0.25 scale, 6 s of
            // wait gives 6 × 0.25 = 1.5 s.
            Do("wait 5.7");
            Assert.True(GameController.isSlowMotionActive);
            Do("wait 0.3");
            Assert.False(GameController.isSlowMotionActive);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(60f, Car.currentStrafeSpeed);
            Assert.Equal(CameraMode.BACK, CameraController.instance.currentCameraSettings.mode);
            float left = GameController.slowmotionTimeLeft;
            Do("wait 10");
            // The charge grows by 0.5 over ten seconds.
            Assert.Equal(left + 0.5f, GameController.slowmotionTimeLeft, 2);
            // The button fill is 0.734 times the charge over 1.5. Example: a charge of 0.5 gives a
            // fill of about 0.245.
            Assert.Equal(0.734f * GameController.slowmotionTimeLeft / 1.5f, InputController.instance.currentMapping.slowMotionFGImage.fillAmount, 3);
            // A second click while slow motion is on ends it early and restores the time scale and
            // the music pitch.
            Do("click InputController slowmotionClicked", "wait 1", "click InputController slowmotionClicked");
            Assert.False(GameController.isSlowMotionActive);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1f, SoundController.instance.audioMusic.pitch);
        }

        [Fact]
        public void TutorialsStopTimeUntilClosedAndControlsTutorialSteps()
        {
            PlayerPrefs.SetInt("tutorialHighSpeed", 1);
            // Restart runs after setting the pref, so the high-speed tutorial flag is read from
            // it.
            Restart();
            DataController.instance.shouldDisplayTutorialForSlowMotion = true;
            StartRace("oneWay");
            // The controls tutorial is shown directly with the time scale already 0. It keeps the
            // scale at 0 until it is closed.
            Time.timeScale = 0f;
            TutorialController.displayControls();
            Do("wait 0.1");
            TutorialController tutorial = TutorialController.instance;
            // The label shows the localization key itself, not a translation.
            Assert.Equal("ScriptLocalization.tutorialcontrols", tutorial.descriptionLabel.text);
            Do("wait 3.1");
            // After 3.1 s the button and the gas highlight are shown and the brake highlight is
            // not. Clicking the button moves on to the steering page.
            Assert.True(tutorial.buttonGO.activeSelf && tutorial.gasBGGO.activeSelf && !tutorial.brakeBGGO.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Do("click TutorialController buttonClicked");
            Assert.Equal("ScriptLocalization.steerbyrotation", tutorial.descriptionLabel.text);
            Assert.True(tutorial.carIconGO.activeSelf && !tutorial.buttonGO.activeSelf);
            // Escape closes the tutorial, the time scale returns to 1 and the controls pref is set
            // to 0.
            Do("key Escape", "wait 2");
            Assert.False(TutorialController.isOpen);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(GameStatus.INGAME, GameController.gameStatus);
            Assert.Equal(0, PlayerPrefs.GetInt("tutorialControls"));

            ClearTraffic();
            // With the road empty, the high-speed tutorial opens once the speed passes 100, and it
            // stops time within a second.
            Until(() => TutorialController.isOpen, 10f);
            Assert.True(Car.currentSpeed > 100f);
            Assert.Contains("highSpeedGO/label: HIGH SPEED", Show());
            Do("wait 1");
            Assert.Equal(0f, Time.timeScale);
            Do("key Escape", "wait 2");
            Assert.False(TutorialController.isOpen);
            Assert.Equal(1f, Time.timeScale);
            // Closing it clears both the flag and its pref.
            Assert.False(DataController.instance.shouldDisplayTutorialForHighSpeed);
            Assert.Equal(0, PlayerPrefs.GetInt("tutorialHighSpeed"));
            // The slow-motion tutorial opens above 120. Its own button closes it and clears its
            // flag.
            Until(() => TutorialController.isOpen, 10f);
            Assert.True(Car.currentSpeed > 120f);
            Assert.Contains("slowMotionGO/label: SLOW MOTION", Show());
            Do("click TutorialController slowMotionButtonClicked", "wait 2");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(DataController.instance.shouldDisplayTutorialForSlowMotion);
        }

        [Fact]
        public void LevelTilesAreLaidAheadByTypeAndRecycledBehind()
        {
            StartRace("oneWay");
            ClearTraffic();
            LevelController level = LevelController.instance;
            List<LevelTile> laid = new List<LevelTile>();
            bool darkSeen = false;
            for (int i = 0; i < 1200; i++)
            {
                // As in the traffic test, the bridge check is taken before the frame and the car's
                // anchor is compared after it.
                bool dark = UnderBridge(Car.transform.position.z);
                darkSeen |= dark;
                Engine.Frame();
                Assert.Equal(ProbePlace(dark), Car.lightProbeAnchor.position);
                List<LevelTile> tiles = level.activeTiles;
                for (int t = 1; t < tiles.Count; t++)
                {
                    // Tiles are contiguous: each active tile starts where the one before ends, to
                    // two decimals.
                    Assert.Equal(tiles[t - 1].transform.position.z + tiles[t - 1].tileLength, tiles[t].transform.position.z, 2);
                }
                LevelTile end = tiles[tiles.Count - 1];
                // The last tile always ends at least 250 ahead of the car. The first tile ends no
                // more than 5 behind the camera's near limit.
                Assert.True(end.transform.position.z + end.tileLength >= Car.transform.position.z + 250f);
                Assert.True(tiles[0].transform.position.z + tiles[0].tileLength >= CameraController.instance.cameraNearLimit - 5f);
                // Only tiles after the last one recorded are added, so each laid tile is counted
                // once.
                int from = laid.Count == 0 ? 0 : tiles.IndexOf(laid[laid.Count - 1]) + 1;
                laid.AddRange(tiles.Skip(from));
            }
            // The sequence writes "s" for type 0 and "b" for any other type. A "b" must follow an
            // "s" somewhere, and two "b" tiles never follow each other.
            string sequence = string.Concat(laid.Select(t => t.tileType == 0 ? "s" : "b"));
            Assert.Contains("sb", sequence);
            Assert.DoesNotContain("bb", sequence);
            // More tiles were laid than twice the number of active LevelTile components under the
            // controller, so tiles must be reused.
            Assert.True(laid.Count > 2 * level.GetComponentsInChildren<LevelTile>().Length);
            Assert.True(darkSeen);
        }

        [Fact]
        public void CameraFollowsItsModeTogglesAndShakesWhileSoundFollowsTheEngine()
        {
            EnterRace("oneWay");
            Do("wait 0.5");
            CameraController camera = CameraController.instance;
            // During the countdown the camera sits between 0 and 3 units ahead of the car. Once
            // racing, it settles 7 behind, at a height of 3.5 with a field of view of 60.
            Assert.InRange(camera.transform.position.z - Car.transform.position.z + 7f, 7f, 10f);
            Do("wait 3");
            ClearTraffic();
            Assert.Equal(Car.transform.position.z - 7f, camera.transform.position.z, 2);
            Assert.Equal(3.5f, camera.transform.position.y);
            Assert.Equal(60f, camera.cam.fieldOfView);

            // C switches to HOOD and saves 1 in the cameraMode pref, with the height at 1.2 and
            // the field of view at 70. Pressing C again returns the height to 3.5.
            Do("key C", "wait 0.6");
            Assert.Equal(CameraMode.HOOD, DataController.instance.cameraMode);
            Assert.Equal(1, PlayerPrefs.GetInt("cameraMode"));
            Assert.Equal(1.2f, camera.transform.position.y, 2);
            Assert.Equal(70f, camera.cam.fieldOfView, 1);
            Do("key C", "wait 0.6");
            Assert.Equal(3.5f, camera.transform.position.y, 2);
            Do("click InputController settingsClicked", "click cameraList setValue TOP", "click SettingsController buttonCloseClicked", "wait 0.6");
            // TOP chosen in settings raises the height to 9.6 and shows the skybox and fog.
            // Pressing C while in TOP leaves the mode at TOP.
            Assert.Equal(9.6f, camera.transform.position.y, 2);
            Assert.True(camera.skyboxGO.activeSelf && RenderSettings.fog);
            Do("key C", "wait 0.6");
            Assert.Equal(CameraMode.TOP, DataController.instance.cameraMode);

            SoundController sound = SoundController.instance;
            Assert.True(sound.audioMusic.isPlaying && sound.audioCarEngine.isPlaying);
            Assert.Equal("music", sound.audioMusic.clip.name);
            Engine.Frame();
            float speed = Car.currentSpeed;
            Assert.InRange(speed, 75f, 102f);
            // Engine pitch is (70 × (speed − 75) + 1100) / 3000 + 1. Example: at 90, (1050 + 1100)
            // / 3000 + 1 ≈ 1.717.
            Assert.Equal((70f * (speed - 75f) + 1100f) / 3000f + 1f, sound.audioCarEngine.pitch, 3);
            Do("click InputController brakePressed", "wait 0.1");
            // The brake sound plays while braking and has stopped half a second after release.
            Assert.True(sound.audioCarBrake.isPlaying);
            Do("click InputController brakeReleased", "wait 0.5");
            Assert.False(sound.audioCarBrake.isPlaying);

            Input.SetAcceleration(new Vector3(1f, 0f, 0f));
            Until(() => Car.transform.position.x >= 7.09f, 3f);
            Do("wait 0.05");
            // At the right edge the camera's x trails the car at first and matches it within half
            // a second.
            Assert.NotEqual(Car.transform.position.x, camera.transform.position.x);
            Do("wait 0.5");
            Assert.Equal(Car.transform.position.x, camera.transform.position.x, 3);

            // The sfx toggle mutes the engine and the pooled sounds and stores 0 in the sfx pref.
            // The music toggle mutes the music.
            Do("click InputController settingsClicked", "click sfxToggle OnPointerClick", "click musicToggle OnPointerClick");
            Assert.Equal(0f, sound.audioCarEngine.volume);
            Assert.Equal(0f, Pool(AudioType.CRASH).volume);
            Assert.Equal(0f, sound.audioMusic.volume);
            Assert.Equal(0f, PlayerPrefs.GetFloat("sfx"));
        }
    }
}
