// The start: loads "mainmenu" and reads typed commands from standard input until quit, the end of
// input or Application.Quit. Log lines go to standard error.
using System;
using UnityEngine;

namespace GameHost
{
    public static class Program
    {
        // Forgets all state, registers the scenes and assets, loads "mainmenu" and runs its first frame.
        public static void Start()
        {
            Engine.Reset();
            Prefabs.Register();
            Engine.RegisterScene("mainmenu", MainMenuScene.Build);
            Engine.RegisterScene("game", GameScene.Build);
            Engine.LoadScene("mainmenu");
            Engine.Frame();
        }

        public static void Main(string[] args)
        {
            Engine.Echo = true;
            Start();
            string line;
            while ((line = Console.ReadLine()) != null && Commands.Execute(line))
            {
            }
        }
    }
}
