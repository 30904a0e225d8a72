using System;
using System.IO;
using TerraScape.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TerraScape.Tests
{
    /// <summary>Starts the game as `dotnet run --project host` does, with a fresh data folder, and types lines into it.</summary>
    public sealed class Start : IDisposable
    {
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "terrascape-tests-" + Guid.NewGuid().ToString("N"));
        private readonly StringWriter output = new StringWriter();

        public Start()
        {
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("TERRASCAPE_DATA", dataFolder);
            EngineLoop.Reset();
            Runner = Runner.Start(output);
            Runner.Settle();
            Runner.PrintChanges();
        }

        public Runner Runner { get; }

        /// <summary>Types the lines and returns what the program printed for them.</summary>
        public string Type(params string[] lines)
        {
            int from = output.GetStringBuilder().Length;
            foreach (string line in lines)
            {
                Runner.Execute(line);
                Runner.PrintChanges();
            }
            return output.ToString().Substring(from);
        }

        public string Output => output.ToString();

        public void Dispose()
        {
            Runner.Shutdown();
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable("TERRASCAPE_DATA", null);
            try
            {
                Directory.Delete(dataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
