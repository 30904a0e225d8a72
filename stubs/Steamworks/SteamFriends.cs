// Stand-in for Steamworks.NET's SteamFriends (Steamworks.NET): names, the friends list (the other users of this steam folder) and the overlay.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public static class SteamFriends
    {
        private static readonly List<CSteamID> friends = new List<CSteamID>();

        public static string GetPersonaName()
        {
            return SteamStore.LocalName;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend == SteamStore.LocalUser)
            {
                return SteamStore.LocalName;
            }
            if (!steamIDFriend.IsValid())
            {
                return "";
            }
            SteamUserFile user = SteamStore.ReadUser(steamIDFriend);
            return user?.name ?? "";
        }

        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            friends.Clear();
            ulong self = SteamStore.LocalUser.m_SteamID;
            foreach (string path in Directory.GetFiles(SteamStore.Folder("users"), "*.json"))
            {
                if (ulong.TryParse(Path.GetFileNameWithoutExtension(path), out ulong id) && id != self)
                {
                    friends.Add(new CSteamID(id));
                }
            }
            friends.Sort((a, b) => a.m_SteamID.CompareTo(b.m_SteamID));
            return friends.Count;
        }

        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            return iFriend >= 0 && iFriend < friends.Count ? friends[iFriend] : CSteamID.Nil;
        }

        public static bool GetFriendGamePlayed(CSteamID steamIDFriend, out FriendGameInfo_t pFriendGameInfo)
        {
            pFriendGameInfo = new FriendGameInfo_t();
            SteamUserFile user = steamIDFriend.IsValid() ? SteamStore.ReadUser(steamIDFriend) : null;
            if (user == null || !SteamStore.IsAlive(user.pid, user.machine))
            {
                return false;
            }
            if (user.lobby != 0 && File.Exists(SteamStore.PathOf("lobbies", user.lobby.ToString())))
            {
                pFriendGameInfo.m_steamIDLobby = new CSteamID(user.lobby);
            }
            return true;
        }

        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
        {
        }
    }
}
