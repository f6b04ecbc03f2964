using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
    // One player's game: dotnet run --project host -- --data DIR
    // Sets up the engine with the player's data folder, registers the scenes, loads "Start Menu"
    // and steps frames in real time; typed commands (Commands) run between frames.
    public static class Program
    {
        public static int Main(string[] args)
        {
            int data = Array.IndexOf(args, "--data");
            if (data < 0 || data + 1 >= args.Length)
            {
                Console.WriteLine("usage: Host --data DIR");
                return 2;
            }

            EngineHost.Setup(args[data + 1]);
            Scenes.RegisterAll();
            EngineHost.SceneLoaded += name => Console.WriteLine("scene loaded: " + name);
            // Popups are copied under a canvas (or at the top); rows and effects inside views are not shown.
            EngineHost.Instantiated += copy =>
            {
                Transform parent = copy.transform.parent;
                if (parent == null || parent.GetComponent<Canvas>() != null)
                    Console.WriteLine("created: " + copy.name);
            };

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            UnityEngine.SceneManagement.SceneManager.LoadScene("Start Menu");
            // One command a frame, so each typed line sees what the one before it did.
            while (!lines.IsCompleted)
            {
                if (lines.TryTake(out string line) && !Commands.Run(line))
                    break;
                Thread.Sleep(20);
                Commands.Frame();
            }
            // The socket client's reader thread does not keep the game running.
            Environment.Exit(0);
            return 0;
        }
    }
}
