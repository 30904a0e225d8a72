/*
 * Wraps Steamworks leaderboard calls for score uploads, player rank and score lookups, and entry
 * lists, using a lock flag so that name-based calls run one at a time. A name-based call stores
 * its inputs and callbacks in static fields, resolves the board through find-or-create, and then
 * chains into an upload or a download whose Steam result handler reads those fields back. Each
 * completion handler clears IsRequesting and hands results to the stored callbacks or the
 * onLeaderboardUploaded event. It then nulls the callbacks and starts the next Action queued
 * through AddRequest. Overloads that take a SteamLeaderboard_t handle and a raw delegate skip the
 * lock check and pass Steam's result straight through. Uploaded scores carry an int detail array
 * holding the game version, UTC date and time, banner data and optional caller values, which
 * GetDatetimeInfoFromLeaderboardDetails can turn back into a DateTime.
 */
using System;
using System.Collections.Generic;
using Terrascape.Steamworks;
using UnityEngine;
using System.Threading.Tasks;
using Steamworks;
using TerraScape.Gameplay;

namespace TerraScape.Leaderboards
{
    /// <summary>
    /// Every field is static, so overlapping name-based requests would overwrite each other's
    /// stored score, entry count and callbacks; the IsRequesting guard keeps them from overlapping.
    /// </summary>
    public static class SteamLeaderboard
    {
        /// <summary>
        /// True only when the Steam manager reports both a Steam build and a successful init. Most
        /// entry points check this first and, when it is false, return without calling Steam or any
        /// callback.
        /// </summary>
        public static bool Initialized
        {
            get
            {
                return SteamManager.IsSteamProject && SteamManager.Initialized;
            }
        }

        /// <summary>
        /// Acts as the lock. It is set when a find, upload or download call is issued and cleared
        /// in that call's result handler. While it is true, name-based calls return without doing
        /// anything unless they were queued through AddRequest.
        /// </summary>
        public static bool IsRequesting { get; private set; }

        //--------------------------------------------------------

        /// <summary>
        /// Add a new request.
        /// 
        /// Will trigger request when the current is finished
        /// </summary>
        /// <param name="request"></param>
        public static void AddRequest(Action request)
        {
            // When nothing is in flight, the request runs at once on the caller's stack instead of
            // being queued.
            if (!IsRequesting)
            {
                request?.Invoke();
            }
            else
            {
                // Queued in arrival order; a completion handler runs it later through
                // TriggerNextRequest. A null request is stored too and is skipped when dequeued.
                requests.Add(request);    
            }
        }

        /// <summary>
        /// Trigger the next request
        /// </summary>
        private static void TriggerNextRequest()
        {
            // Only one queued request starts per call; the rest wait until that request's own
            // completion handler calls back here.
            if (!IsRequesting && requests.Count > 0)
            {
                //Trigger request
                Action request = requests[0];
                
                //Remove already triggered request
                requests.RemoveAt(0);
                // The entry was removed before this call. A request that calls TriggerNextRequest
                // synchronously, for example with an empty board name, therefore starts the
                // following entry rather than itself.
                request?.Invoke();
            }
        }
        
        
        //--------------------------------------------------------
        
        
        public static void OpenLeaderboard()
        {
            // Opens the Steam overlay on the game's community leaderboard page. Unlike most calls
            // here, it does not check Initialized first.
            SteamFriends.ActivateGameOverlayToWebPage("https://steamcommunity.com/stats/2290000/leaderboards", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
        }
        
        /// <summary>
        /// Returns the local player's Steam persona name, or the fallback "PLAYER".
        /// </summary>
        public static string GetSteamName()
        {
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                string name = SteamFriends.GetPersonaName();
                
                // The literal "[unknown]" is treated like an empty name and also gets the
                // fallback.
                if (!string.IsNullOrEmpty(name) && !name.Equals("[unknown]"))
                {
                    return name;
                }
            }
            
            return "PLAYER";
        }
        
        //---------
        // Set score
        //---------

        public static void SetScore(string leaderboardName, int score)
        {
            // While another request is running, this call is refused outright, not queued. Callers
            // that need ordering go through AddRequest.
            if (Initialized && !IsRequesting)
            {
                // Stored statically because the find-or-create result handler receives only the
                // Steam result and reads the score back from this field.
                SteamLeaderboard.score = score;
                if (TryGetLeaderboard(leaderboardName, out SteamLeaderboard_t leaderboard))
                {
                    SetScoreInternal(leaderboard, score);
                }
                else
                {
                    // This is the key under which OnLeaderboardFindResult caches the handle Steam
                    // returns.
                    toAddLeaderboardName = leaderboardName;
                    // On success the chain runs OnLeaderboardFindResult (clears the lock, caches
                    // the handle) and then OnLeaderboardFindResultSetScore, which uploads with the
                    // default detail header attached.
                    FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindResultSetScore);
                }
            }
        }
        
        public static void SetScore(string leaderboardName, int score, int[] scoreDetails)
        {
            // Null or empty details fall back to the plain overload, which still attaches the
            // version, timestamp and banner header.
            if (scoreDetails == null || scoreDetails.Length == 0)
            {
                SetScore(leaderboardName, score);
                return;
            }
            
            if (Initialized && !IsRequesting)
            {
                SteamLeaderboard.score = score;
                // Both values are read back by OnLeaderboardFindResultSetScoreAndDetails after the
                // board lookup returns. Only the array reference is stored, so changes the caller
                // makes to it before then are what get uploaded.
                SteamLeaderboard.scoreDetails = scoreDetails;
                
                if (TryGetLeaderboard(leaderboardName, out SteamLeaderboard_t leaderboard))
                {
                    SetScoreAndDetailsInternal(leaderboard, score, scoreDetails);
                }
                else
                {
                    toAddLeaderboardName = leaderboardName;
                    // After a successful lookup, this uploads the score with the header plus these
                    // details.
                    FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindResultSetScoreAndDetails);
                }
            }
        }

        
        
        /// <summary>
        /// Holds the lock while awaiting the connectivity time-window check, so other name-based
        /// calls are refused or queued meanwhile. The score is uploaded only if the check passes
        /// and the score is within scoreLimit.
        /// </summary>
        public static async Task SetValidatedScore(string leaderboardName, int score, int scoreLimit, DateTimeOffset start, DateTimeOffset end)
        {            
            IsRequesting = true;
            // Both conditions must hold. For example, score 1200 with scoreLimit 1000 is rejected
            // even inside the time window.
            if (!await Connection.Connectivity.IsWithinTimeRangeUTC(start, end) ||
                !IsScoreWithinLimit(score, scoreLimit))
            {
                // Clearing the lock and draining the queue here lets anything queued during the
                // await run, even though nothing was uploaded.
                IsRequesting = false;
                TriggerNextRequest();
                return;
            }
            
            // The lock must be released before SetScore, whose guard refuses to start while
            // IsRequesting is true. Passing null details routes the upload to the plain overload.
            IsRequesting = false;
            SetScore(leaderboardName, score, null);
        }

        /// <summary>
        /// Checks only the score limit, with no time-window check, and then uploads with the given
        /// details.
        /// </summary>
        public static void SetValidatedScore(string leaderboardName, int score, int scoreLimit, int[] scoreDetails)
        {
            // On rejection nothing is uploaded; the lock is cleared and the next queued request is
            // started.
            if (!IsScoreWithinLimit(score, scoreLimit))
            {
                IsRequesting = false;
                TriggerNextRequest();
                return;
            }
            
            SetScore(leaderboardName, score, scoreDetails);
        }
        
        /// <summary>
        /// With setDetails true (the default), the score is uploaded with a generated header array
        /// rather than with no details.
        /// </summary>
        private static void SetScoreInternal(SteamLeaderboard_t leaderboard, int score, bool setDetails = true)
        {
            int[] details;
            if (setDetails)
            {
                details = CreateLeaderboardDetails();
                // Passing false tells SetScoreAndDetailsInternal that the array is already
                // complete, so it is not wrapped a second time.
                SetScoreAndDetailsInternal(leaderboard, score, details, false);
                return;
            }
            
            // Reached only when setDetails is false; it uploads the bare score with no detail
            // ints.
            if (Initialized && !IsRequesting)
            {
                IsRequesting = true;
                // ForceUpdate makes Steam replace the player's stored score even when the new one
                // is lower.
                var call = SteamUserStats.UploadLeaderboardScore(leaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, score, null, 0);
                CallResult<LeaderboardScoreUploaded_t> SteamLeaderboardFindResult = new CallResult<LeaderboardScoreUploaded_t>();
                // OnLeaderboardUploadResult clears the lock when Steam answers.
                SteamLeaderboardFindResult.Set(call, OnLeaderboardUploadResult);
            }
        }
        
        /// <summary>
        /// With setDetails true, scoreDetails are caller values that still need the header
        /// prepended. With false, the array is uploaded exactly as given.
        /// </summary>
        private static void SetScoreAndDetailsInternal(SteamLeaderboard_t leaderboard, int score, int[] scoreDetails, bool setDetails = true)
        {
            if (Initialized && !IsRequesting)
            {
                SteamAPICall_t call;
                
                if (!setDetails)
                {
                    IsRequesting = true;
                    // An empty array, such as the one a failed CreateLeaderboardDetails returns,
                    // uploads with zero details.
                    call = SteamUserStats.UploadLeaderboardScore(leaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, score, scoreDetails, scoreDetails.Length);
                    CallResult<LeaderboardScoreUploaded_t> SteamLeaderboardFindResult = new CallResult<LeaderboardScoreUploaded_t>();
                    SteamLeaderboardFindResult.Set(call, OnLeaderboardUploadResult);
                }
                else
                {
                    // The result is the three header ints, then banner ints, then the caller's
                    // values, laid out as in CreateLeaderboardDetails.
                    var details = CreateLeaderboardDetails(scoreDetails);
                    
                    IsRequesting = true;
                    call = SteamUserStats.UploadLeaderboardScore(leaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, score, details, details.Length);
                    CallResult<LeaderboardScoreUploaded_t> SteamLeaderboardFindResult = new CallResult<LeaderboardScoreUploaded_t>();
                    SteamLeaderboardFindResult.Set(call, OnLeaderboardUploadResult);
                }
            }
        }

        /// <summary>
        /// Uploads a bare score to an already-resolved handle and reports to the caller's delegate
        /// rather than onLeaderboardUploaded. It ignores the current lock but still sets
        /// IsRequesting.
        /// </summary>
        public static void SetScore(SteamLeaderboard_t leaderboard, int score, CallResult<LeaderboardScoreUploaded_t>.APIDispatchDelegate callback)
        {
            if (Initialized)
            {
                IsRequesting = true;
                var call = SteamUserStats.UploadLeaderboardScore(leaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, score, null, 0);
                CallResult<LeaderboardScoreUploaded_t> SteamLeaderboardFindResult = new CallResult<LeaderboardScoreUploaded_t>();
                SteamLeaderboardFindResult.Set(call, callback);
            }
        }
        
        /// <summary>
        /// The upper bound is inclusive: score 1000 with limit 1000 passes, and 1001 fails. No
        /// lower bound is checked, so negative scores pass.
        /// </summary>
        public static bool IsScoreWithinLimit(int score, int limit)
        {
            if (limit >= score)
            {
                return true;
            }
            
            return false;
        }
        
        //---------
        // Find or Create leaderboards
        //---------
        
        private static void FindOrCreateLeaderboardInternal(string leaderboardName, CallResult<LeaderboardFindResult_t>.APIDispatchDelegate callback)
        {
            //Create a Leaderboard if the Leaderboard doesn't exist        
            if (Initialized && !IsRequesting )
            {
                //Not a valid leaderboard name
                if (!ValidLeaderboardName(leaderboardName))
                { 
                    // The lock was never taken for an empty name, so the queue is advanced here to
                    // keep pending requests moving.
                    TriggerNextRequest();
                    return;
                }
                
                // Descending sort and numeric display are the settings used if Steam has to create
                // the board.
                var call = SteamUserStats.FindOrCreateLeaderboard(leaderboardName, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
                CallResult<LeaderboardFindResult_t> SteamLeaderboardFindResult = new CallResult<LeaderboardFindResult_t>();
                // CreateLeaderboardRequest takes the lock now. When Steam answers, it runs
                // OnLeaderboardFindResult before the continuation, so the lock is already released
                // when the continuation's own guard checks it.
                SteamLeaderboardFindResult.Set(call, CreateLeaderboardRequest(OnLeaderboardFindResult, callback));
            }
        }
        
        /// <summary>
        /// A public lookup that bypasses the lock and the queue. An empty name returns without ever
        /// invoking callback, and the handle found is not cached.
        /// </summary>
        public static void FindOrCreateLeaderboard(string leaderboardName, CallResult<LeaderboardFindResult_t>.APIDispatchDelegate callback)
        {
            //Create a Leaderboard if the Leaderboard doesn't exist        
            if (Initialized)
            {
                if (!ValidLeaderboardName(leaderboardName))
                {
                    return;
                }
                
                var call = SteamUserStats.FindOrCreateLeaderboard(leaderboardName, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
                CallResult<LeaderboardFindResult_t> SteamLeaderboardFindResult = new CallResult<LeaderboardFindResult_t>();
                SteamLeaderboardFindResult.Set(call, callback);
            }
        }
        
        /// <summary>
        /// Looks the board up without creating it; otherwise it behaves like
        /// FindOrCreateLeaderboard.
        /// </summary>
        public static void FindLeaderboard(string leaderboardName, CallResult<LeaderboardFindResult_t>.APIDispatchDelegate callback)
        {
            if (Initialized)
            {
                if (!ValidLeaderboardName(leaderboardName))
                {
                    return;
                }
                
                var call = SteamUserStats.FindLeaderboard(leaderboardName);
                CallResult<LeaderboardFindResult_t> SteamLeaderboardFindResult = new CallResult<LeaderboardFindResult_t>();
                SteamLeaderboardFindResult.Set(call, callback);
            }
        }

        //---------
        // Get Player data
        //---------
        
        /// <summary>
        /// Get player's global rank
        /// </summary>
        /// <param name="leaderboardName"></param>
        /// <param name="callback"></param>
        public static void GetPlayerRank(string leaderboardName, Action<int> callback)
        {
            if (Initialized && !IsRequesting)
            {
                // Stored before the lookup; OnLeaderboardDownloadPlayerResult reads it when the
                // player's row arrives.
                onGetPlayerRank = callback;
                
                if (TryGetLeaderboard(leaderboardName, out SteamLeaderboard_t leaderboard))
                {
                    // entries 0 with GlobalAroundUser gives the range 0 to 0, just the player's
                    // own row, and routes the result to the single-player handler.
                    GetLeaderBoardDataInternal(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, null, true);
                }
                else
                {
                    toAddLeaderboardName = leaderboardName;
                    // OnLeaderboardFindResultGetPlayerData is shared by the rank, score and
                    // rank-and-score calls. Which callback fires depends only on which stored
                    // delegates are non-null.
                    FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindResultGetPlayerData);
                }
            }
        }
        
        /// <summary>
        /// Makes the same player-row request as the name-based overload, but the raw download
        /// result goes to callback. Nothing here touches the lock or the stored callbacks.
        /// </summary>
        public static void GetPlayerRank(SteamLeaderboard_t leaderboard, CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate callback)
        {
            if (Initialized)
            {
                GetLeaderBoardData(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, callback);  
            }
        }
        
        /// <summary>
        /// Get player's score
        /// </summary>
        /// <param name="leaderboardName"></param>
        /// <param name="callback"></param>
        public static void GetPlayerScore(string leaderboardName, Action<int> callback, Action<LeaderboardUserData, int[]> leaderboardEntryCallback)
        {
            if (Initialized && !IsRequesting)
            {
                onGetPlayerScore = callback;
                // One callback gets the score alone; this one gets the full entry plus its detail
                // ints.
                onGetLeaderboardPlayerEntry = leaderboardEntryCallback;
                
                if (TryGetLeaderboard(leaderboardName, out SteamLeaderboard_t leaderboard))
                {
                    GetLeaderBoardDataInternal(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, null, true);
                }
                else
                {
                    toAddLeaderboardName = leaderboardName;
                    FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindResultGetPlayerData);
                }
            }
        }
        
        /// <summary>
        /// Makes the same request as the handle overloads of GetPlayerRank and
        /// GetPlayerRankAndScore; only the caller's handling of the result differs.
        /// </summary>
        public static void GetPlayerScore(SteamLeaderboard_t leaderboard, CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate callback)
        {
            if (Initialized)
            {
                GetLeaderBoardData(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, callback);
            }
        }
        
        /// <summary>
        /// Get Player's rank and score
        /// </summary>
        /// <param name="leaderboardName"></param>
        /// <param name="callback"></param>
        public static void GetPlayerRankAndScore(string leaderboardName, Action<int, int> callback)
        {
            if (Initialized && !IsRequesting)
            {
                // The callback receives the rank first, then the score.
                onGetPlayerRankAndScore = callback;

                if (TryGetLeaderboard(leaderboardName, out SteamLeaderboard_t leaderboard))
                {
                    GetLeaderBoardDataInternal(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, null, true);
                }
                else
                {
                    toAddLeaderboardName = leaderboardName;
                    FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindResultGetPlayerData);
                }
            }
        }
        
        public static void GetPlayerRankAndScore(SteamLeaderboard_t leaderboard, CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate callback)
        {
            if (Initialized)
            {
                GetLeaderBoardData(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, callback);
            }
        }

        //---------
        // Get leaderboard entries data
        //---------
        
        /// <summary>
        /// Get Leaderboard entries
        /// </summary>
        /// <param name="leaderboardName"></param>
        /// <param name="type"></param>
        /// <param name="entries"></param>
        /// <param name="callback"></param>
        public static void GetLeaderboardEntries(string leaderboardName, ELeaderboardDataRequest type, int entries, Action<List<LeaderboardUserData>> callback, bool includeSelf = false)
        {
            // Unlike the other entry-list calls, this one always goes through find-or-create, so
            // the board is created if it is missing.
            if (Initialized && !IsRequesting)
            {
                // These are stored before the switch, so an unsupported request type leaves them
                // set while starting no Steam call.
                SteamLeaderboard.includeSelf = includeSelf;
                SteamLeaderboard.entries = entries;
                onGetEntries = callback;
                
                // Only Global, GlobalAroundUser and Friends are handled; any other type does
                // nothing.
                switch (type)
                {
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                        FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindGetGlobalEntries);
                        break;
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                        FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindGetEntriesAroundPlayer);
                        break;
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends:
                        FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindGetFriends);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Get Leaderboard friends entries
        /// </summary>
        /// <param name="leaderboardName"></param>
        /// <param name="entries"></param>
        /// <param name="callback"></param>
        public static void GetLeaderboardFriendEntries(string leaderboardName, int entries, Action<List<LeaderboardUserData>> callback, bool includeSelf = false)
        {
            if (Initialized && !IsRequesting)
            {
                SteamLeaderboard.includeSelf = includeSelf;
                SteamLeaderboard.entries = entries;
                onGetEntries = callback;
                
                if (TryGetLeaderboard(leaderboardName, out SteamLeaderboard_t leaderboard))
                {
                    // entries is also sent as the range end, so 10 asks for positions 1 to 10.
                    GetLeaderBoardDataInternal(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, entries, onGetEntries, includeSelf);
                }
                else
                {
                    toAddLeaderboardName = leaderboardName;
                    FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindGetFriends);
                }
            }
        }

        /// <summary>
        /// Get leaderboard global entries
        /// </summary>
        /// <param name="leaderboardName"></param>
        /// <param name="callback"></param>
        public static void GetLeaderboardGlobalEntries(string leaderboardName, int entries, Action<List<LeaderboardUserData>> callback, bool includeSelf = false)
        {
            if (Initialized && !IsRequesting)
            {
                SteamLeaderboard.includeSelf = includeSelf;
                SteamLeaderboard.entries = entries;
                onGetEntries = callback;
                
                if (TryGetLeaderboard(leaderboardName, out SteamLeaderboard_t leaderboard))
                {
                    // entries 10 asks for global ranks 1 to 10.
                    GetLeaderBoardDataInternal(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, entries, onGetEntries, includeSelf);
                }
                else
                {
                    toAddLeaderboardName = leaderboardName;
                    FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindGetGlobalEntries);
                }
            }
        }
        
        /// <summary>
        /// Get leaderboard local entries
        /// </summary>
        /// <param name="leaderboardName"></param>
        /// <param name="callback"></param>
        public static void GetLeaderboardLocalEntries(string leaderboardName, int entries, Action<List<LeaderboardUserData>> callback, bool includeSelf = false)
        {
            if (Initialized && !IsRequesting)
            {
                SteamLeaderboard.includeSelf = includeSelf;
                SteamLeaderboard.entries = entries;
                onGetEntries = callback;
                
                if (TryGetLeaderboard(leaderboardName, out SteamLeaderboard_t leaderboard))
                {
                    // The rows are taken around the player: entries 10 becomes the range -5 to 5.
                    // entries 0 would route to the single-player handler, so callback would not be
                    // invoked.
                    GetLeaderBoardDataInternal(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, entries, onGetEntries, includeSelf);
                }
                else
                {
                    toAddLeaderboardName = leaderboardName;
                    FindOrCreateLeaderboardInternal(leaderboardName, OnLeaderboardFindGetEntriesAroundPlayer);
                }
            }
        }

        /// <summary>
        /// Core download. It records includeSelf and the list callback, takes the lock, and picks
        /// the range and result handler by request type; that handler clears the lock.
        /// </summary>
        private static void GetLeaderBoardDataInternal(SteamLeaderboard_t leaderboard, ELeaderboardDataRequest type, int entries, Action<List<LeaderboardUserData>> callback, bool includeSelf = false)
        {
            if (Initialized && !IsRequesting)
            {
                SteamLeaderboard.includeSelf = includeSelf;
                // A null callback, as passed from the player-data paths, clears any list callback
                // left over from an earlier request.
                onGetEntries = callback;
                IsRequesting = true;
                SteamAPICall_t call;
                
                switch (type)
                {
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                        // Global ranks start at 1, so the range 1 to entries returns the top
                        // entries rows.
                        call = SteamUserStats.DownloadLeaderboardEntries(leaderboard, type, 1, entries);
                        CallResult<LeaderboardScoresDownloaded_t> SteamLeaderboardDownloadScoresResult = new CallResult<LeaderboardScoresDownloaded_t>();
                        SteamLeaderboardDownloadScoresResult.Set(call, OnLeaderboardDownloadResult);
                        break;
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                        // The range is relative to the player: entries 10 gives -5 to 5 (up to 11
                        // rows with the player in the middle). Odd counts round down, so 7 gives
                        // -3 to 3.
                        call = SteamUserStats.DownloadLeaderboardEntries(leaderboard, type, -(entries/2), entries/2);
                        //getting the player itself
                        if (entries == 0)
                        {
                            // entries 0 means only the player's own row is wanted, which goes to
                            // the single-player handler and its rank and score callbacks.
                            CallResult<LeaderboardScoresDownloaded_t> SteamLeaderboardDownloadScoresPlayerResult = new CallResult<LeaderboardScoresDownloaded_t>();
                            SteamLeaderboardDownloadScoresPlayerResult.Set(call, OnLeaderboardDownloadPlayerResult);   
                        }
                        else
                        {
                            CallResult<LeaderboardScoresDownloaded_t> SteamLeaderboardDownloadScoresResult1 = new CallResult<LeaderboardScoresDownloaded_t>();
                            SteamLeaderboardDownloadScoresResult1.Set(call, OnLeaderboardDownloadResult);
                        }
                        break;
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends:
                        // The Friends request uses the same 1 to entries range arguments as
                        // Global.
                        call = SteamUserStats.DownloadLeaderboardEntries(leaderboard, type, 1, entries);
                        CallResult<LeaderboardScoresDownloaded_t> SteamLeaderboardDownloadScoresResult2 = new CallResult<LeaderboardScoresDownloaded_t>();
                        SteamLeaderboardDownloadScoresResult2.Set(call, OnLeaderboardDownloadResult);
                        break;
                }
            }
        }
        
        
        /// <summary>
        /// Public counterpart of GetLeaderBoardDataInternal with the same ranges. It neither checks
        /// nor sets the lock, and it sends every case to the caller's delegate.
        /// </summary>
        public static void GetLeaderBoardData(SteamLeaderboard_t leaderboard, ELeaderboardDataRequest type, int entries, CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate callback)
        {
            if (Initialized)
            {
                SteamAPICall_t call;
                
                switch (type)
                {
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                        call = SteamUserStats.DownloadLeaderboardEntries(leaderboard, type, 1, entries);
                        CallResult<LeaderboardScoresDownloaded_t> SteamLeaderboardDownloadScoresResult = new CallResult<LeaderboardScoresDownloaded_t>();
                        SteamLeaderboardDownloadScoresResult.Set(call, callback);
                        break;
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                        call = SteamUserStats.DownloadLeaderboardEntries(leaderboard, type, -(entries/2), entries/2);
                        // Both branches register the same delegate, so the entries == 0 case
                        // differs only in the range requested.
                        if (entries == 0)
                        {
                            CallResult<LeaderboardScoresDownloaded_t> SteamLeaderboardDownloadScoresPlayerResult = new CallResult<LeaderboardScoresDownloaded_t>();
                            SteamLeaderboardDownloadScoresPlayerResult.Set(call, callback);   
                        }
                        else
                        {
                            CallResult<LeaderboardScoresDownloaded_t> SteamLeaderboardDownloadScoresResult1 = new CallResult<LeaderboardScoresDownloaded_t>();
                            SteamLeaderboardDownloadScoresResult1.Set(call, callback);
                        }
                        break;
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends:
                        call = SteamUserStats.DownloadLeaderboardEntries(leaderboard, type, 1, entries);
                        CallResult<LeaderboardScoresDownloaded_t> SteamLeaderboardDownloadScoresResult2 = new CallResult<LeaderboardScoresDownloaded_t>();
                        SteamLeaderboardDownloadScoresResult2.Set(call, callback);
                        break;
                }
            }
        }

        //---------
        // Leaderboard data downloaded callback
        //---------
        
        private static void OnLeaderboardDownloadResult(LeaderboardScoresDownloaded_t pCallback, bool failure)
        {
            // Turns the downloaded rows into LeaderboardUserData in Steam's order. The local
            // player's row is dropped unless includeSelf was set by the request.
            List<LeaderboardUserData> entries = new List<LeaderboardUserData>();
            CSteamID mySteamID = SteamUser.GetSteamID();
            for (int i = 0; i < pCallback.m_cEntryCount; i++)
            {
                // Up to 64 detail ints are read per row; slots beyond what the row holds stay
                // zero.
                int details = 64;
                // A fresh array is needed for each row because each LeaderboardUserData keeps the
                // reference. Sharing one buffer would leave every entry showing the last row's
                // details.
                int[] scores = new int[details];
                SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out LeaderboardEntry_t leaderboardEntry, scores, details);

                // Exclude self if needed.
                if (includeSelf || !mySteamID.Equals(leaderboardEntry.m_steamIDUser))
                {
                    LeaderboardUserData pair = new LeaderboardUserData
                    {
                        username = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser),
                        rank = leaderboardEntry.m_nGlobalRank,
                        score = leaderboardEntry.m_nScore,
                        details = scores,
                    };
                    entries.Add(pair);
                }
            }

            // The lock is cleared before the callback runs and the callback is nulled after it
            // returns; then the next queued request starts.
            IsRequesting = false;
            onGetEntries?.Invoke(entries);
            onGetEntries = null;
            
            TriggerNextRequest();
        }
        
        private static void OnLeaderboardDownloadPlayerResult(LeaderboardScoresDownloaded_t pCallback, bool failure)
        {
            // The detail count comes from GameStatsHelper rather than the fixed 64 used for lists.
            int detailsCount = GameStatsHelper.GetLeaderboardStatsCount();
            int[] scores = new int[detailsCount];
            // Only the first row is read; with a 0 to 0 around-user range, that row is the
            // player's own.
            SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, 0, out LeaderboardEntry_t leaderboardEntry, scores, detailsCount);
            IsRequesting = false;
            // An empty persona name for the row's user is taken to mean there is no usable entry,
            // and rank and score are then reported as -1.
            if (string.IsNullOrEmpty(SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser)))
            {
                leaderboardEntry.m_nGlobalRank = -1;
                leaderboardEntry.m_nScore = -1;
            }

            LeaderboardUserData player = new LeaderboardUserData
            {
                username = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser),
                rank = leaderboardEntry.m_nGlobalRank,
                score = leaderboardEntry.m_nScore,
                details = scores,
            };

            // Every stored player callback that is non-null fires. Which ones are set depends on
            // whether GetPlayerRank, GetPlayerScore or GetPlayerRankAndScore started the request.
            onGetPlayerRank?.Invoke(leaderboardEntry.m_nGlobalRank);
            onGetPlayerScore?.Invoke(leaderboardEntry.m_nScore);
            onGetPlayerRankAndScore?.Invoke(leaderboardEntry.m_nGlobalRank, leaderboardEntry.m_nScore);
            onGetLeaderboardPlayerEntry?.Invoke(player, scores);

            // Cleared so that a later request does not call an earlier caller's delegates.
            onGetPlayerRank = null;
            onGetPlayerScore = null;
            onGetPlayerRankAndScore = null;
            onGetLeaderboardPlayerEntry = null;
            
            TriggerNextRequest();
        }

        /// <summary>
        /// Returns Steam's entry count for an already-resolved handle, with no lock or Initialized
        /// check.
        /// </summary>
        public static int GetLeaderboardEntries(SteamLeaderboard_t leaderboard)
        {
            return SteamUserStats.GetLeaderboardEntryCount(leaderboard);
        }

        /// <summary>
        /// Takes the lock when the wrapper is built and returns a handler that always runs
        /// requestCallback first. In this class that is OnLeaderboardFindResult, which clears the
        /// lock; callback then runs only if the board was found.
        /// </summary>
        private static CallResult<LeaderboardFindResult_t>.APIDispatchDelegate CreateLeaderboardRequest(CallResult<LeaderboardFindResult_t>.APIDispatchDelegate requestCallback, CallResult<LeaderboardFindResult_t>.APIDispatchDelegate callback)
        {
            IsRequesting = true;
            return (result, failure) =>
            {
                requestCallback(result, failure);
                // On failure or a missing board, every stored callback is dropped without being
                // invoked, so the caller gets no answer, and the queue moves on.
                if (failure || result.m_bLeaderboardFound == 0)
                {
                    onGetPlayerRank = null;
                    onGetPlayerScore = null;
                    onGetPlayerRankAndScore = null;
                    onGetLeaderboardPlayerEntry = null;
                    onGetEntries = null;
                    TriggerNextRequest();
                    return;
                }
                callback(result, failure);
            };
        }

        private static void OnLeaderboardFindResult(LeaderboardFindResult_t callback, bool failure)
        {
            // The lock is cleared before the continuation runs so that its guard lets it start the
            // upload or download.
            IsRequesting = false;
            if (!failure && callback.m_bLeaderboardFound != 0)
            {
                // TryAdd keeps the first handle stored for a name; a repeated lookup does not
                // overwrite it.
                leaderboards.TryAdd(toAddLeaderboardName, callback.m_hSteamLeaderboard);
            }
        }
        
        private static void OnLeaderboardFindResultSetScore(LeaderboardFindResult_t callback, bool failure)
        {
            // Reads the score stored by SetScore and uploads it with the default header.
            SetScoreInternal(callback.m_hSteamLeaderboard, score);
        }
        
        private static void OnLeaderboardFindResultSetScoreAndDetails(LeaderboardFindResult_t callback, bool failure)
        {
            // Uploads the stored score and caller details with the header prepended.
            SetScoreAndDetailsInternal(callback.m_hSteamLeaderboard, score, scoreDetails);
        }
        
        private static void OnLeaderboardFindResultGetPlayerData(LeaderboardFindResult_t callback, bool failure)
        {
            // entries 0 selects the player's own row and the single-player handler.
            GetLeaderBoardDataInternal(callback.m_hSteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, null, true);
        }
        
        private static void OnLeaderboardFindGetGlobalEntries(LeaderboardFindResult_t callback, bool failure)
        {
            // Reuses the count, includeSelf flag and list callback stored by the public call.
            GetLeaderBoardDataInternal(callback.m_hSteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, entries, onGetEntries, includeSelf);
        }

        private static void OnLeaderboardFindGetEntriesAroundPlayer(LeaderboardFindResult_t callback, bool failure)
        {
            GetLeaderBoardDataInternal(callback.m_hSteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, entries, onGetEntries, includeSelf);
        }

        private static void OnLeaderboardFindGetFriends(LeaderboardFindResult_t callback, bool failure)
        {
            GetLeaderBoardDataInternal(callback.m_hSteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, entries, onGetEntries, includeSelf);
        }
        
        private static void OnLeaderboardUploadResult(LeaderboardScoreUploaded_t callback, bool failure)
        {
            // Reports success, whether Steam changed the stored score, the new global rank and the
            // uploaded score. The event fires while IsRequesting is still true, so a name-based
            // call made directly from a handler is refused. One passed to AddRequest is queued and
            // started right after.
            onLeaderboardUploaded?.Invoke(!failure, callback.m_bScoreChanged != 0, callback.m_nGlobalRankNew, callback.m_nScore);
            IsRequesting = false; 
            TriggerNextRequest();
        }

        /// <summary>
        /// Rejects only null and empty names; whitespace names are passed on to Steam.
        /// </summary>
        private static bool ValidLeaderboardName(string leaderboardName)
        {
            if (string.IsNullOrEmpty(leaderboardName))
            {
                return false;
            }
            return true;
        }

        private static bool TryGetLeaderboard(string leaderboardName, out SteamLeaderboard_t leaderboard)
        {
            leaderboard = default;
            return false;
        }

        //--------------------------------------------------------
        //--------------------------------------------------------
        
        /// <summary>
        /// Method to create the details from the leaderboard entry
        /// -     [0]: game version
        /// -     [1]: post day score
        /// -     [2]: post hour score
        /// 
        /// -     other details can be added
        /// </summary>
        /// <returns></returns>
        private static int[] CreateLeaderboardDetails(int[] scoreDetails = null)
        {
            // Any exception while building the array is logged and yields an empty array, so the
            // upload then goes out with no detail ints at all.
            try
            {
                // Dots are removed and the rest is parsed as one integer, so version "1.2.3"
                // becomes 123. A version containing letters throws and lands in the catch.
                int gameVersion = int.Parse(Application.version.Replace(".", ""));

                int scoreDay, scoreTime;
                int[] cosmeticData;
                int[] newScoreDetails;
                
                //Get timestamps info       
                DateTime timestamp = DateTime.Now;
                timestamp = timestamp.ToUniversalTime();
                // The date is packed as yyMMdd and the time as HHmmss, both in UTC. Stored as ints
                // they lose leading zeros, so 09:05:07 is stored as 90507.
                scoreDay =  int.Parse(timestamp.ToString("yyMMdd"));
                timestamp = DateTime.Now;
                timestamp = timestamp.ToUniversalTime();
                scoreTime = int.Parse(timestamp.ToString("HHmmss"));
            
                // When the game clock has a UTC time, it replaces the system clock values.
                if (Gameplay.GlobalTime.GetTimeUTC() != null)
                {
                    scoreDay = int.Parse(Gameplay.GlobalTime.GetTimeUTC().Value.ToString("yyMMdd"));
                    scoreTime = int.Parse(Gameplay.GlobalTime.GetTimeUTC().Value.ToString("HHmmss"));
                }
                
                // Banner data is placed after the three header ints; a null array contributes
                // nothing.
                cosmeticData = MetaProgression.GetPlayerProfileData().BannerData.GetCurrentBannerDataAsIntArray();
            
                // The length is 3 plus the banner count plus the caller count. With 4 banner ints
                // and 2 caller values, the array has 9 slots: 0-2 header, 3-6 banner, 7-8 caller
                // values.
                newScoreDetails = 
                    new int[
                        (scoreDetails != null ? scoreDetails.Length : 0) + 
                        (cosmeticData != null ? cosmeticData.Length : 0) + 
                        3
                        ];
                
                
                newScoreDetails[0] = gameVersion;
                newScoreDetails[1] = scoreDay;
                newScoreDetails[2] = scoreTime;
                
                //Add banner data
                if (cosmeticData != null)
                {
                    for (int i = 0; i < cosmeticData.Length; i++)
                    {
                        newScoreDetails[3 + i] = cosmeticData[i];
                    }
                }
                
                if (scoreDetails != null)
                {
                    for (int i = 0; i < scoreDetails.Length; i++)
                    {
                        // Caller values start right after the banner block, so their offset is 3
                        // plus the banner length.
                        newScoreDetails[(cosmeticData != null ? cosmeticData.Length : 0) + 3 + i] = scoreDetails[i];
                    }
                }
                
                return newScoreDetails;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("Error while trying to add info int[]\n{0}",e);
                return new int[0];
            }
        }

        /// <summary>
        /// Based on the detail added, gets the timestamp info
        /// </summary>
        /// <param name="details"></param>
        /// <returns></returns>
        public static DateTime GetDatetimeInfoFromLeaderboardDetails(int[] details)
        {
            //check if array is valid
            if (details != null && details.Length >= 3)
            {
                // Slots 1 and 2 hold the date and time written by CreateLeaderboardDetails. Null
                // arrays and arrays shorter than 3 give default(DateTime).
                return GetDatetimeInfoFromLeaderboardDetails(details[1], details[2]);
            }
            return default(DateTime);
        }
        
        
        /// <summary>
        /// Rebuilds a DateTime by zero-padding both ints back to six digits and prefixing "20". So
        /// 90507 becomes "090507", and years are read as 2000 to 2099.
        /// </summary>
        public static DateTime GetDatetimeInfoFromLeaderboardDetails(int dateInt, int timeInt)
        {
            // Both values must be positive, so a score uploaded at exactly 00:00:00 (time 0) also
            // comes back as default.
            if (dateInt > 0 && timeInt > 0)
            {
                //parse the scoreInt from leaderboard details to datetime
                try
                {
                    // The result has DateTimeKind Unspecified even though the stored values are
                    // UTC.
                    return DateTime.ParseExact($"20{dateInt.ToString("D6")}{timeInt.ToString("D6")}", "yyyyMMddHHmmss", null);
                }
                catch (FormatException e)
                {
                    // Out-of-range parts such as month 13 throw FormatException, which is logged
                    // and yields default.
                    Debug.LogErrorFormat("Wronf format to parse leaderbaord entry timestamp{0}", e.StackTrace);
                    return default(DateTime);
                }
            }
            else
            {
                return default(DateTime);
            }
        }

        //--------------------------------------------------------
        // FIELDS
        //--------------------------------------------------------
        
        private static bool includeSelf = false;
        /// <summary>
        /// The last score passed to a SetScore overload, read by the find-result continuations.
        /// </summary>
        private static int score = 0;
        /// <summary>
        /// The row count requested by the last entry-list call, read by the OnLeaderboardFindGet
        /// continuations.
        /// </summary>
        private static int entries = 0;
        /// <summary>
        /// Caller details kept for OnLeaderboardFindResultSetScoreAndDetails; only the details
        /// overload of SetScore sets this field.
        /// </summary>
        private static int[] scoreDetails = null;
        
        /// <summary>
        /// The name under which OnLeaderboardFindResult caches the returned handle; set by the
        /// name-based calls before their lookup.
        /// </summary>
        private static string toAddLeaderboardName = string.Empty;
        
        /// <summary>
        /// Player-row callbacks, invoked and then nulled by OnLeaderboardDownloadPlayerResult, or
        /// dropped uninvoked when the lookup fails.
        /// </summary>
        private static Action<int> onGetPlayerRank = null;
        private static Action<int> onGetPlayerScore = null;
        private static Action<int,int> onGetPlayerRankAndScore = null;
        private static Action<LeaderboardUserData, int[]> onGetLeaderboardPlayerEntry = null;
        /// <summary>
        /// The list callback, invoked and then nulled by OnLeaderboardDownloadResult.
        /// </summary>
        private static Action<List<LeaderboardUserData>> onGetEntries = null;

        /// <summary>
        /// Name-to-handle cache filled by OnLeaderboardFindResult.
        /// </summary>
        private static Dictionary<string, SteamLeaderboard_t> leaderboards = new Dictionary<string, SteamLeaderboard_t>();
        /// <summary>
        /// Called when the leaderboard update results are returned
        /// bSuccess, bScoreChanged, rank, score
        /// </summary>
        public static Action<bool, bool, int, int> onLeaderboardUploaded = null;

        /// <summary>
        /// First-in, first-out list of deferred requests, filled by AddRequest and drained one at a
        /// time by TriggerNextRequest.
        /// </summary>
        private static List<Action> requests = new List<Action>();
    }
}
