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
        /// <summary>
        /// Each start takes a unique temp folder; the "N" format gives 32 hex digits without
        /// hyphens. The static state reset below is shared by the whole process, so only one start
        /// may run at a time.
        /// </summary>
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "terrascape-tests-" + Guid.NewGuid().ToString("N"));
        private readonly StringWriter output = new StringWriter();
        private readonly bool keepDataFolder;

        /// <summary>A start on a fresh data folder, or on the given one, which then stays when the program ends (a restart finds it); offline, or online with the given time server.</summary>
        public Start(string keptDataFolder = null, string connectivityHost = null)
        {
            // A kept folder replaces the fresh one and is not deleted in Dispose, so a later start
            // on the same path finds what this one saved.
            dataFolder = keptDataFolder ?? dataFolder;
            keepDataFolder = keptDataFolder != null;
            // CreateDirectory does nothing for a folder that already exists, so a restart on a
            // kept folder keeps its files.
            Directory.CreateDirectory(dataFolder);
            // This is set before the file access is reset and the runner starts, so both see this
            // start's folder.
            Environment.SetEnvironmentVariable("TERRASCAPE_DATA", dataFolder);
            // a new process: the game's file access takes the data folder anew, the preview takes the new configuration, the pointer starts in the corner
            typeof(TerraScape.Saving.PCFileAccess).GetField("persitentPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, Application.persistentDataPath);
            typeof(TerraScape.Gameplay.PreviewSystem).GetField("_previewSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            UnityEngine.InputSystem.InputSimulation.SetPointer(Vector2.zero);
            // no configuration and no profile are loaded yet: the host and the game load them anew
            TerraScape.Configs.Configurations._configs = null;
            typeof(Scenes).GetField("configurations", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            typeof(TerraScape.Gameplay.MetaProgression).GetField("data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            typeof(TerraScape.Gameplay.PlayerInfo).GetField("_metaPlayerData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // the input actions as the program loads them, without the keybinds an earlier start loaded
            UnityEngine.InputSystem.InputSystem.actions?.LoadBindingOverridesFromJson(string.Empty);
            TerraScape.Gameplay.PlayerInput.InitialzedBindingOverrides = false;
            // and no gamepad connected yet
            foreach (UnityEngine.InputSystem.InputDevice device in UnityEngine.InputSystem.InputSystem.devices)
            {
                if (device is UnityEngine.InputSystem.Gamepad)
                {
                    UnityEngine.InputSystem.InputSystem.RemoveDevice(device);
                }
            }
            // Nothing is selected, whatever an earlier start left selected.
            TerraScape.UI.SelectionManager.Mode = TerraScape.UI.SelectionMode.None;
            // and nothing of an earlier start listens for the device in use (a camera lock of a panel left open would lock the new camera)
            TerraScape.Gameplay.PlayerInput.onControlsChanged = null;
            // and no leaderboard request of an earlier start is under way (one started as the program quit never ends)
            typeof(TerraScape.Leaderboards.SteamLeaderboard).GetProperty(nameof(TerraScape.Leaderboards.SteamLeaderboard.IsRequesting)).SetValue(null, false);
            ((System.Collections.IList)typeof(TerraScape.Leaderboards.SteamLeaderboard).GetField("requests", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            // Without a given host the start is offline, and the variable then names loopback port
            // 1.
            Environment.SetEnvironmentVariable("TERRASCAPE_CONNECTIVITY_HOST", connectivityHost ?? "127.0.0.1:1");
            Environment.SetEnvironmentVariable("TERRASCAPE_KCP_PORT", "0");
            // The engine loop is reset before the runner starts, so no update of an earlier start
            // runs in this one.
            EngineLoop.Reset();
            Runner = Runner.Start(output);
            // The startup output is printed now, so Type returns only text printed for its own
            // lines.
            Runner.Settle();
            Runner.PrintChanges();
        }

        public Runner Runner { get; }

        /// <summary>Types the lines and returns what the program printed for them.</summary>
        public string Type(params string[] lines)
        {
            // The current length of the output marks where the text for these lines begins.
            int from = output.GetStringBuilder().Length;
            foreach (string line in lines)
            {
                Runner.Execute(line);
                // Changes are printed after every line, so each line's output follows it in order.
                Runner.PrintChanges();
            }
            return output.ToString().Substring(from);
        }

        public string Output => output.ToString();

        public void Dispose()
        {
            // The runner shuts down before the loop is reset, so its shutdown still runs on this
            // start's state.
            Runner.Shutdown();
            EngineLoop.Reset();
            // The variables are cleared so a later start does not inherit this folder or host.
            Environment.SetEnvironmentVariable("TERRASCAPE_DATA", null);
            Environment.SetEnvironmentVariable("TERRASCAPE_CONNECTIVITY_HOST", null);
            // A folder that cannot be deleted stays in the temp path instead of failing the test.
            try
            {
                if (!keepDataFolder)
                {
                    Directory.Delete(dataFolder, true);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
