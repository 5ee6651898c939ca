// Base of the tests: each starts the game as a new process would, in its own data folder, drives it
// with the host's commands, and fails when the game logged an error or an exception.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;

        protected GameTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("RISESDK_EXTRA_DATA", null);
            Environment.SetEnvironmentVariable("RISESDK_INSTALLED_APPS", null);
            Restart();
        }

        // The game's static fields as a new process has them, taken before any test runs.
        private static readonly List<KeyValuePair<FieldInfo, object>> initialStatics = new List<KeyValuePair<FieldInfo, object>>();

        static GameTest()
        {
            foreach (Assembly assembly in new[] { typeof(GameController).Assembly, typeof(RiseSdk).Assembly })
            {
                foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                {
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsLiteral && !field.IsInitOnly)
                        {
                            initialStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
                        }
                    }
                }
            }
        }

        // A new run of the program: the game's static state as at its first load, then the host's start;
        // beforeStart runs between the two.
        protected void Restart(Action beforeStart = null)
        {
            foreach (KeyValuePair<FieldInfo, object> entry in initialStatics)
            {
                entry.Key.SetValue(null, entry.Value);
            }
            if (beforeStart != null)
            {
                beforeStart();
            }
            Program.Start();
        }

        // Runs host commands, one a line.
        protected void Do(params string[] lines)
        {
            foreach (string line in lines)
            {
                Commands.Execute(line);
            }
        }

        // What the show command prints.
        protected string Show()
        {
            StringWriter writer = new StringWriter();
            Commands.Output = writer;
            try
            {
                Commands.Execute("show");
            }
            finally
            {
                Commands.Output = Console.Out;
            }
            return writer.ToString();
        }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // From the main menu through the garage, the level list and a mode into a race.
        protected void StartRace(string mode)
        {
            Do("click MenuController buttonPlaynowClicked", "wait 0.5", "click GarageController buttonSelectClicked",
                "click LevelItem0 buttonLevelClicked", "click ModeSelectController buttonModeClicked " + mode, "wait 3");
        }

        public virtual void Dispose()
        {
            string errors = string.Join("\n", Engine.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")));
            Engine.Reset();
            Directory.Delete(DataPath, true);
            Assert.True(errors.Length == 0, errors);
        }
    }
}
