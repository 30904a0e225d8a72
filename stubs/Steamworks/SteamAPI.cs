// Stand-in for Steamworks.NET's SteamAPI (Steamworks.NET): start, stop and the callback pump of the Steam client.
namespace Steamworks
{
    public static class SteamAPI
    {
        private static bool initialized;

        public static bool Init()
        {
            SteamStore.WriteUser(SteamMatchmaking.CurrentLobby.m_SteamID);
            initialized = true;
            return true;
        }

        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return false;
        }

        public static void RunCallbacks()
        {
            if (initialized)
            {
                SteamMatchmaking.Poll();
            }
            SteamDispatcher.Run();
        }

        public static void Shutdown()
        {
            if (initialized)
            {
                SteamMatchmaking.LeaveAll();
                SteamStore.WriteUser(0, false);
            }
            initialized = false;
            SteamDispatcher.Clear();
            SteamUserStats.Reset();
            SteamStore.ResetLocalUser();
        }
    }
}
