// Stand-in for Steamworks.NET's handle types (Steamworks.NET): Steam IDs, app ids, call and leaderboard handles.
using System;

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID();
        internal const ulong IndividualBase = 0x0110000100000000UL;
        internal const ulong LobbyBase = 0x0172000000000000UL;

        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public bool IsValid()
        {
            uint account = (uint)m_SteamID;
            uint instance = (uint)(m_SteamID >> 32) & 0xFFFFF;
            int type = (int)(m_SteamID >> 52) & 0xF;
            int universe = (int)(m_SteamID >> 56);
            if (universe < 1 || universe > 4 || type < 1 || type > 10)
            {
                return false;
            }
            if (type == 1 && instance > 4)
            {
                return false;
            }
            return account != 0 || type == 4 || type == 10;
        }

        public bool Equals(CSteamID other)
        {
            return m_SteamID == other.m_SteamID;
        }

        public override bool Equals(object other)
        {
            return other is CSteamID id && id.m_SteamID == m_SteamID;
        }

        public override int GetHashCode()
        {
            return m_SteamID.GetHashCode();
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }

        public static bool operator ==(CSteamID a, CSteamID b)
        {
            return a.m_SteamID == b.m_SteamID;
        }

        public static bool operator !=(CSteamID a, CSteamID b)
        {
            return a.m_SteamID != b.m_SteamID;
        }

        public static explicit operator CSteamID(ulong value)
        {
            return new CSteamID(value);
        }

        public static explicit operator ulong(CSteamID id)
        {
            return id.m_SteamID;
        }
    }

    public struct AppId_t
    {
        public static readonly AppId_t Invalid = new AppId_t(0);

        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }

        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t(value);
        }

        public static explicit operator uint(AppId_t id)
        {
            return id.m_AppId;
        }
    }

    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public override string ToString()
        {
            return m_SteamAPICall.ToString();
        }
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value)
        {
            m_SteamLeaderboard = value;
        }

        public override string ToString()
        {
            return m_SteamLeaderboard.ToString();
        }
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;

        public SteamLeaderboardEntries_t(ulong value)
        {
            m_SteamLeaderboardEntries = value;
        }
    }

    public struct SteamNetworkingIdentity
    {
        private ulong steamID64;

        public ulong GetSteamID64()
        {
            return steamID64;
        }

        public void SetSteamID64(ulong steamID)
        {
            steamID64 = steamID;
        }
    }
}
