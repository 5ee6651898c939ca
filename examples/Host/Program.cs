// The start: loads "mainmenu" and reads typed commands from standard input until quit, the end of
// input or Application.Quit. Log lines go to standard error.
using System;
using UnityEngine;

namespace GameHost
{
    public static class Program
    {
        // Forgets all state, registers the project's layers, the scenes and the assets, loads "mainmenu" and runs its first frame.
        public static void Start()
        {
            Engine.Reset();
            foreach (string layer in new[] { "AI_BACK", "AI_FRONT", "AI_LEFT", "AI_RIGHT", "EXTRA_TIME", "Tiles", "PLAYER" })
            {
                LayerMask.AddLayer(layer);
            }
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
