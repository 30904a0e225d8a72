/*
 * Lazily creates a single GameObject carrying a GlobalTimeInstance and forwards time queries to
 * it. Every public member calls CreateInstance first, so whichever is used first spawns the object
 * and starts its time request. Callers can poll Initialized and HasValue, or await
 * WaitForInitalization.
 */
using System;
using System.Threading.Tasks;
using TerraScape.Connection;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public static class GlobalTime
    {
        private static GlobalTimeInstance instance;

        public static bool Initialized
        {
            get
            {
                CreateInstance();
                return instance.Initialized;
            }
        }
        public static bool HasValue
        {
            get
            {
                CreateInstance();
                if (Initialized)
                {
                    return instance.CurrentDateTime.HasValue;
                }

                // Still false while the time request is pending, even though CurrentDateTime would
                // also be null then.
                return false;
            }
        }

        public static DateTime? GetTime()
        {
            CreateInstance();
            return instance.CurrentDateTime;
        }

        public static DateTimeOffset? GetTimeUTC()
        {
            CreateInstance();
            return instance.CurrentDateTimeUTC;
        }

        private static void CreateInstance()
        {
            if (instance == null)
            {
                instance = new GameObject("Global Time Instance").AddComponent<GlobalTimeInstance>();
            }
        }

        public static async Task<bool> WaitForInitalization()
        {
            CreateInstance();
            // Polls every 100 ms until the request has finished, whether or not it produced a
            // time.
            while (!instance.Initialized)
            {
                await Task.Delay(100);
            }
            // False here means the request completed without a time.
            return instance.CurrentDateTime.HasValue;
        }
    }
}
