// Stand-in for the Steam client's own storage (Steam client): the local user and the files under the data folder's steam/ folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace Steamworks
{
    internal sealed class SteamUserFile
    {
        public ulong steamID;
        public string name;
        public int pid;
        public string machine;
        public ulong lobby;
    }

    internal static class SteamStore
    {
        private static readonly object gate = new object();
        private static int depth;
        private static FileStream lockFile;
        private static CSteamID localUser;
        private static string localName;

        internal static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("TERRASCAPE_STEAM_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(UnityEngine.Application.persistentDataPath, "steam");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static CSteamID LocalUser
        {
            get
            {
                EnsureLocalUser();
                return localUser;
            }
        }

        internal static string LocalName
        {
            get
            {
                EnsureLocalUser();
                return localName;
            }
        }

        internal static void ResetLocalUser()
        {
            localUser = CSteamID.Nil;
            localName = null;
        }

        private static void EnsureLocalUser()
        {
            if (localName != null)
            {
                return;
            }
            // Unlike Steam, the ID comes from the OS user name or TERRASCAPE_STEAM_ID, not from an
            // account.
            string user = Environment.UserName;
            string setting = Environment.GetEnvironmentVariable("TERRASCAPE_STEAM_ID");
            ulong id;
            if (string.IsNullOrEmpty(setting) || !ulong.TryParse(setting.Trim(), out id) || id == 0)
            {
                uint hash = 2166136261;
                foreach (char c in user)
                {
                    hash = (hash ^ c) * 16777619;
                }
                id = hash == 0 ? 1u : hash;
            }
            localUser = new CSteamID(id <= uint.MaxValue ? CSteamID.IndividualBase + id : id);
            string name = Environment.GetEnvironmentVariable("TERRASCAPE_STEAM_NAME");
            localName = string.IsNullOrEmpty(name) ? user : name;
            WriteUser(0);
        }

        internal static string Folder(string folder)
        {
            string dir = Path.Combine(Root, folder);
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static string PathOf(string folder, string name)
        {
            return Path.Combine(Folder(folder), name + ".json");
        }

        internal static IDisposable Lock()
        {
            Monitor.Enter(gate);
            if (depth++ == 0)
            {
                string path = Path.Combine(Root, ".lock");
                Stopwatch waited = Stopwatch.StartNew();
                while (lockFile == null && waited.ElapsedMilliseconds < 10000)
                {
                    try
                    {
                        lockFile = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(2);
                    }
                }
            }
            return new Releaser();
        }

        private sealed class Releaser : IDisposable
        {
            private bool done;

            public void Dispose()
            {
                if (done)
                {
                    return;
                }
                done = true;
                if (--depth == 0 && lockFile != null)
                {
                    lockFile.Dispose();
                    lockFile = null;
                }
                Monitor.Exit(gate);
            }
        }

        internal static T Read<T>(string path) where T : class
        {
            try
            {
                return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                return null;
            }
        }

        internal static void Write<T>(string path, T value)
        {
            string temp = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(value, Formatting.Indented));
            File.Move(temp, path, true);
        }

        internal static bool IsAlive(int pid, string machine)
        {
            if (pid == 0)
            {
                return false;
            }
            if (machine != Environment.MachineName || pid == Environment.ProcessId)
            {
                return true;
            }
            try
            {
                using (Process process = Process.GetProcessById(pid))
                {
                    return !process.HasExited;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
            {
                return false;
            }
        }

        internal static SteamUserFile ReadUser(CSteamID id)
        {
            return Read<SteamUserFile>(PathOf("users", id.m_SteamID.ToString()));
        }

        internal static void WriteUser(ulong lobby, bool online = true)
        {
            using (Lock())
            {
                Write(PathOf("users", LocalUser.m_SteamID.ToString()), new SteamUserFile
                {
                    steamID = LocalUser.m_SteamID,
                    name = LocalName,
                    pid = online ? Environment.ProcessId : 0,
                    machine = Environment.MachineName,
                    lobby = lobby,
                });
            }
        }
    }
}
