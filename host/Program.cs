// The start of TerraScape on .NET: does Unity's part and no more. It registers each scene's builder,
// runs the start-up methods, loads the first scene, runs the frame loop and delivers the input that a
// person types, one line at a time (see Commands.cs), printing what the game shows.
using System;
using System.IO;
using UnityEngine;

namespace TerraScape.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Runner host = Runner.Start(Console.Out);
            host.Settle();
            host.PrintChanges();
            string line;
            while (!host.QuitRequested && (line = Console.In.ReadLine()) != null)
            {
                host.Execute(line);
                host.PrintChanges();
            }
            host.Shutdown();
            return 0;
        }
    }
}
