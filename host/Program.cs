using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The start: the game server stand-in in-process, the scene table, "Login", then the player loop
    /// with the user's commands read from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Shell.Server = new GameServer.Server(Casino.Utility.Config.SFS_DEFAULT_TCP_PORT);
            try
            {
                Shell.Server.Start();
            }
            catch (System.Net.Sockets.SocketException)
            {
                // the port is taken: another start runs the server; this one is a second player, its client
                Shell.Server = null;
                Console.WriteLine("the server runs in another start: playing as its client");
            }
            Scenes.Register(args);
            SceneManager.LoadScene("Login");

            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Console.WriteLine("commands: call <Component>.<Method> [args] | set <Component>.<field> <value> | show [object] | wait <seconds> | click <object> | push <target> <cmd> <json> | load <scene> | mouse <x> <y> [<x2> <y2>] | quit");
            while (!lines.IsCompleted)
            {
                Engine.Frame();
                if (!lines.TryTake(out string line, 10))
                    continue;
                if (line.Trim() == "quit")
                    break;
                try
                {
                    string result = Shell.Execute(line);
                    if (result.Length > 0)
                        Console.WriteLine(result);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
            }
            Shell.Server?.Stop();
        }
    }
}
