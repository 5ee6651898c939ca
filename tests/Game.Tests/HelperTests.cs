// The helpers that the game's code calls, through their own entry points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJsonX;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Calls the game's static helpers and extension methods directly, without driving any scene,
    /// and checks each exact result. The device-quality test writes the static hardware fields of
    /// SystemInfo and Screen before each call. Each of its later calls changes only some of those
    /// fields, so the expected tiers depend on the order of the assignments. The JSON test switches
    /// the current culture and restores it in a finally block, so a failed assertion cannot leave
    /// later tests running with a comma as the decimal separator.
    /// </summary>
    public class HelperTests : GameTest
    {
        /// <summary>
        /// Target type for both JSON mappers. Its camelCase fields must receive the snake_case keys
        /// of the input.
        /// </summary>
        private class Profile
        {
            public string playerName;
            public int bestScore;
            public bool premium;
            public double topSpeed;
        }

        [Fact]
        public void Md5GivesLowercaseHexDigestAndTimestampCountsUtcSeconds()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utilities.md5("abc"));
            // The empty input must still give a full 32-character lowercase digest, not an empty
            // string.
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Utilities.md5(string.Empty));
            // UtcNow is read before currentTimestamp, so a difference of at least zero shows the
            // helper does not round up. The upper bound of two seconds covers truncation to whole
            // seconds plus a slow run.
            Assert.InRange((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds - Utilities.currentTimestamp, 0, 2);
        }

        [Fact]
        public void AchievementsQueueEachIdOnce()
        {
            Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_01");
            Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_02");
            Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_01");
            // The repeated first id is not queued again, and the pending list keeps the order of
            // the first calls.
            Assert.Equal(new[] { "ACHIEVEMENT_ID_01", "ACHIEVEMENT_ID_02" }, Achievements.pendingAchievements);
        }

        [Fact]
        public void DeviceQualityTierCountsHardwarePoints()
        {
            // With 8 cores, shader level 50, 1024 MB of graphics memory, 4096 MB of system memory
            // and a 1920-pixel screen, the tier is 2. Shrinking the screen and system memory drops
            // it to 1, and then shrinking cores and shader level drops it to 0.
            SystemInfo.processorCount = 8;
            SystemInfo.graphicsShaderLevel = 50;
            SystemInfo.graphicsMemorySize = 1024;
            SystemInfo.systemMemorySize = 4096;
            Screen.width = 1920;
            Assert.Equal(2, Utilities.calculateDeviceQualityLevel());
            Screen.width = 800;
            SystemInfo.systemMemorySize = 512;
            Assert.Equal(1, Utilities.calculateDeviceQualityLevel());
            SystemInfo.processorCount = 2;
            SystemInfo.graphicsShaderLevel = 20;
            Assert.Equal(0, Utilities.calculateDeviceQualityLevel());
        }

        [Fact]
        public void NextWeekdayIsAlwaysLater()
        {
            DateTime monday = new DateTime(2026, 12, 14);
            // From a Monday, Wednesday is two days ahead and Sunday six. Asking for Monday gives
            // the Monday a week later, never the same day.
            Assert.Equal(new DateTime(2026, 12, 16), monday.Next(DayOfWeek.Wednesday));
            Assert.Equal(new DateTime(2026, 12, 21), monday.Next(DayOfWeek.Monday));
            Assert.Equal(new DateTime(2026, 12, 20), monday.Next(DayOfWeek.Sunday));
        }

        [Fact]
        public void SearchFindsNestedChildIgnoringCase()
        {
            GameObject root = new GameObject("Car");
            GameObject wheel = new GameObject("Back_Left_Wheel");
            wheel.transform.SetParent(new GameObject("body") { }.transform);
            wheel.transform.parent.SetParent(root.transform);
            // The wheel sits under body, which sits under Car, so the search goes below direct
            // children. A lowercase part of the name still matches it.
            Assert.Same(wheel.transform, root.transform.Search("back_left"));
            // The root itself is also checked, and a name with no match anywhere gives null.
            Assert.Same(root.transform, root.transform.Search("car"));
            Assert.Null(root.transform.Search("front"));
        }

        [Fact]
        public void ShuffleKeepsEveryElement()
        {
            List<int> list = Enumerable.Range(0, 50).ToList();
            list.Shuffle();
            // Sorting the shuffled list back gives 0 to 49, so no element is lost or duplicated.
            Assert.Equal(Enumerable.Range(0, 50), list.OrderBy(i => i));
            // A 50-element shuffle that leaves every item in place is unlikely enough that this
            // inequality serves as a sign that the order changed.
            Assert.NotEqual(Enumerable.Range(0, 50), list);
        }

        [Fact]
        public void PyJsonMapperTurnsSnakeCaseAndDropsHiddenKeys()
        {
            // The input has escaped quotes and a backslash inside a string, plus a
            // double-underscore key with nested object and array values. That key must be skipped
            // without breaking the parse of the keys that follow it.
            Profile profile = PyJsonMapper.ToObject<Profile>("{\"player_name\": \"ann \\\"A\\\" \\\\\", \"__meta\": {\"a\": [1, 2]}, \"best_score\": 42, \"premium\": true}");
            Assert.Equal("ann \"A\" \\", profile.playerName);
            Assert.Equal(42, profile.bestScore);
            Assert.True(profile.premium);
            // RJsonMapper must map the same snake_case key onto the camelCase field.
            Assert.Equal(7, RJsonMapper.ToObject<Profile>("{\"best_score\": 7}").bestScore);

            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture uses a comma as the decimal separator, so reading 212.5 correctly
            // shows the mapper parses numbers independently of the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(212.5, PyJsonMapper.ToObject<Profile>("{\"top_speed\": 212.5}").topSpeed);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
