// Stand-in for Steamworks.NET's SteamMatchmaking (Steamworks.NET): lobbies kept as files that every local process sees.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Steamworks
{
    internal sealed class SteamLobbyMember
    {
        public ulong steamID;
        public string name;
        public int pid;
        public string machine;
    }

    internal sealed class SteamLobbyFile
    {
        public ulong id;
        public ulong owner;
        public ELobbyType type;
        public bool joinable = true;
        public int maxMembers;
        public Dictionary<string, string> data = new Dictionary<string, string>();
        public List<SteamLobbyMember> members = new List<SteamLobbyMember>();
    }

    public static class SteamMatchmaking
    {
        private static readonly Dictionary<ulong, SteamLobbyFile> joined = new Dictionary<ulong, SteamLobbyFile>();
        private static readonly Dictionary<ulong, DateTime> seenWrites = new Dictionary<ulong, DateTime>();
        private static readonly List<CSteamID> lobbyList = new List<CSteamID>();
        private static readonly Stopwatch pollClock = Stopwatch.StartNew();
        private static readonly Random random = new Random();

        internal static CSteamID CurrentLobby { get; private set; }

        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            if (cMaxMembers < 1 || cMaxMembers > 250)
            {
                return SteamDispatcher.PostCallResult(new LobbyCreated_t { m_eResult = EResult.k_EResultFail });
            }
            SteamLobbyFile lobby = new SteamLobbyFile { owner = SteamStore.LocalUser.m_SteamID, type = eLobbyType, maxMembers = cMaxMembers };
            lobby.members.Add(Me());
            using (SteamStore.Lock())
            {
                do
                {
                    lobby.id = CSteamID.LobbyBase + (ulong)random.Next(1, int.MaxValue);
                }
                while (File.Exists(PathOf(lobby.id)));
                SteamStore.Write(PathOf(lobby.id), lobby);
            }
            Entered(lobby);
            SteamAPICall_t call = SteamDispatcher.PostCallResult(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.id });
            SteamDispatcher.Post(new LobbyEnter_t { m_ulSteamIDLobby = lobby.id, m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess });
            return call;
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            EChatRoomEnterResponse response = EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            SteamLobbyFile lobby;
            using (SteamStore.Lock())
            {
                lobby = Load(steamIDLobby.m_SteamID);
                if (lobby == null)
                {
                    response = EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
                }
                else if (!IsMember(lobby, SteamStore.LocalUser.m_SteamID))
                {
                    if (!lobby.joinable)
                    {
                        response = EChatRoomEnterResponse.k_EChatRoomEnterResponseNotAllowed;
                    }
                    else if (lobby.members.Count >= lobby.maxMembers)
                    {
                        response = EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
                    }
                    else
                    {
                        lobby.members.Add(Me());
                        SteamStore.Write(PathOf(lobby.id), lobby);
                    }
                }
            }
            SteamAPICall_t call = SteamDispatcher.PostCallResult(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response });
            if (response == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
            {
                Entered(lobby);
                // the member that enters is told the lobby's data
                SteamDispatcher.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.id, m_bSuccess = 1 });
            }
            return call;
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            ulong self = SteamStore.LocalUser.m_SteamID;
            using (SteamStore.Lock())
            {
                SteamLobbyFile lobby = Load(steamIDLobby.m_SteamID);
                if (lobby != null && lobby.members.RemoveAll(m => m.steamID == self) > 0)
                {
                    Save(lobby);
                }
            }
            joined.Remove(steamIDLobby.m_SteamID);
            seenWrites.Remove(steamIDLobby.m_SteamID);
            if (CurrentLobby == steamIDLobby)
            {
                CurrentLobby = joined.Count > 0 ? new CSteamID(joined.Keys.Last()) : CSteamID.Nil;
                SteamStore.WriteUser(CurrentLobby.m_SteamID);
            }
        }

        public static bool InviteUserToLobby(CSteamID steamIDLobby, CSteamID steamIDInvitee)
        {
            return joined.ContainsKey(steamIDLobby.m_SteamID) && steamIDInvitee.IsValid();
        }

        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter)
        {
        }

        public static SteamAPICall_t RequestLobbyList()
        {
            lobbyList.Clear();
            using (SteamStore.Lock())
            {
                foreach (string path in Directory.GetFiles(SteamStore.Folder("lobbies"), "*.json"))
                {
                    SteamLobbyFile lobby = ulong.TryParse(Path.GetFileNameWithoutExtension(path), out ulong id) ? Load(id) : null;
                    if (lobby != null && lobby.type == ELobbyType.k_ELobbyTypePublic && lobby.joinable)
                    {
                        lobbyList.Add(new CSteamID(lobby.id));
                    }
                }
            }
            lobbyList.Sort((a, b) => a.m_SteamID.CompareTo(b.m_SteamID));
            return SteamDispatcher.PostCallResult(new LobbyMatchList_t { m_nLobbiesMatching = (uint)lobbyList.Count });
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            return iLobby >= 0 && iLobby < lobbyList.Count ? lobbyList[iLobby] : CSteamID.Nil;
        }

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            if (!steamIDLobby.IsValid())
            {
                return false;
            }
            bool exists = File.Exists(PathOf(steamIDLobby.m_SteamID));
            SteamDispatcher.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_bSuccess = (byte)(exists ? 1 : 0) });
            return true;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            SteamLobbyFile lobby = Read(steamIDLobby);
            return lobby != null && pchKey != null && lobby.data.TryGetValue(pchKey, out string value) ? value : "";
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            return Change(steamIDLobby, lobby =>
            {
                if (string.IsNullOrEmpty(pchKey) || (lobby.data.TryGetValue(pchKey, out string old) && old == (pchValue ?? "")))
                {
                    return false;
                }
                lobby.data[pchKey] = pchValue ?? "";
                return true;
            }, true);
        }

        public static bool DeleteLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            return Change(steamIDLobby, lobby => pchKey != null && lobby.data.Remove(pchKey), true);
        }

        public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
        {
            return Change(steamIDLobby, lobby =>
            {
                bool changed = lobby.joinable != bLobbyJoinable;
                lobby.joinable = bLobbyJoinable;
                return changed;
            }, false);
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            SteamLobbyFile lobby = Read(steamIDLobby);
            return lobby == null ? 0 : lobby.members.Count(m => SteamStore.IsAlive(m.pid, m.machine));
        }

        internal static void Poll()
        {
            if (joined.Count == 0)
            {
                return;
            }
            bool full = pollClock.ElapsedMilliseconds >= 2000;
            if (full)
            {
                pollClock.Restart();
            }
            ulong self = SteamStore.LocalUser.m_SteamID;
            foreach (ulong id in joined.Keys.ToList())
            {
                string path = PathOf(id);
                DateTime written = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (!full && seenWrites.TryGetValue(id, out DateTime seen) && seen == written)
                {
                    continue;
                }
                seenWrites[id] = written;
                SteamLobbyFile now;
                using (SteamStore.Lock())
                {
                    now = Load(id);
                }
                SteamLobbyFile before = joined[id];
                if (now == null || !IsMember(now, self))
                {
                    joined.Remove(id);
                    continue;
                }
                joined[id] = now;
                foreach (SteamLobbyMember member in now.members.Where(m => m.steamID != self && !IsMember(before, m.steamID)))
                {
                    PostChat(id, member.steamID, EChatMemberStateChange.k_EChatMemberStateChangeEntered);
                }
                foreach (SteamLobbyMember member in before.members.Where(m => m.steamID != self && !IsMember(now, m.steamID)))
                {
                    PostChat(id, member.steamID, EChatMemberStateChange.k_EChatMemberStateChangeLeft);
                }
                bool sameData = now.owner == before.owner && now.data.Count == before.data.Count
                    && now.data.All(pair => before.data.TryGetValue(pair.Key, out string value) && value == pair.Value);
                if (!sameData)
                {
                    SteamDispatcher.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = id, m_bSuccess = 1 });
                }
            }
        }

        internal static void LeaveAll()
        {
            foreach (ulong id in joined.Keys.ToList())
            {
                LeaveLobby(new CSteamID(id));
            }
        }

        private static bool Change(CSteamID steamIDLobby, Func<SteamLobbyFile, bool> change, bool notify)
        {
            SteamLobbyFile lobby;
            using (SteamStore.Lock())
            {
                lobby = Load(steamIDLobby.m_SteamID);
                if (lobby == null || lobby.owner != SteamStore.LocalUser.m_SteamID)
                {
                    return false;
                }
                if (!change(lobby))
                {
                    return true;
                }
                SteamStore.Write(PathOf(lobby.id), lobby);
            }
            if (joined.ContainsKey(lobby.id))
            {
                joined[lobby.id] = lobby;
            }
            if (notify)
            {
                SteamDispatcher.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.id, m_bSuccess = 1 });
            }
            return true;
        }

        private static void Entered(SteamLobbyFile lobby)
        {
            joined[lobby.id] = lobby;
            CurrentLobby = new CSteamID(lobby.id);
            SteamStore.WriteUser(lobby.id);
        }

        private static void PostChat(ulong lobby, ulong user, EChatMemberStateChange change)
        {
            SteamDispatcher.Post(new LobbyChatUpdate_t { m_ulSteamIDLobby = lobby, m_ulSteamIDUserChanged = user, m_rgfChatMemberStateChange = (uint)change });
        }

        private static SteamLobbyMember Me()
        {
            return new SteamLobbyMember
            {
                steamID = SteamStore.LocalUser.m_SteamID,
                name = SteamStore.LocalName,
                pid = Environment.ProcessId,
                machine = Environment.MachineName,
            };
        }

        private static bool IsMember(SteamLobbyFile lobby, ulong user)
        {
            return lobby.members.Any(m => m.steamID == user);
        }

        private static string PathOf(ulong id)
        {
            return SteamStore.PathOf("lobbies", id.ToString());
        }

        private static SteamLobbyFile Read(CSteamID steamIDLobby)
        {
            return steamIDLobby.IsValid() ? SteamStore.Read<SteamLobbyFile>(PathOf(steamIDLobby.m_SteamID)) : null;
        }

        private static SteamLobbyFile Load(ulong id)
        {
            SteamLobbyFile lobby = id == 0 ? null : SteamStore.Read<SteamLobbyFile>(PathOf(id));
            if (lobby != null && lobby.members.RemoveAll(m => !SteamStore.IsAlive(m.pid, m.machine)) > 0)
            {
                Save(lobby);
            }
            return lobby == null || lobby.members.Count == 0 ? null : lobby;
        }

        private static void Save(SteamLobbyFile lobby)
        {
            if (lobby.members.Count == 0)
            {
                File.Delete(PathOf(lobby.id));
                return;
            }
            if (!IsMember(lobby, lobby.owner))
            {
                lobby.owner = lobby.members[0].steamID;
            }
            SteamStore.Write(PathOf(lobby.id), lobby);
        }
    }
}
