// The start of the game on this machine: Unity is not here, so this host does the engine's part. It builds each
// scene's objects in code (Scenes.cs), loads the loading scene, runs frames and takes commands from standard input.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.CurrentDirectory, "data");
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--data") data = args[i + 1];
            var host = new GameHost(data);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!host.Execute(line, Console.Out)) break;
            }
            host.Quit();
            return 0;
        }
    }
}
