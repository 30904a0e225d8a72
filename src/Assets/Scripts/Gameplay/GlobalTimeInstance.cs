/*
 * Requests a time once through Connectivity.GetNistTimeAsync when the component wakes, then
 * advances its local copy by whole seconds using frame time. Initialized turns true when the
 * request returns, even if it returned null, and Update does nothing until a value exists.
 */
using System;
using System.Threading.Tasks;
using TerraScape.Connection;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class GlobalTimeInstance : MonoBehaviour
    {
        private DateTime? currentDateTime;
        private DateTimeOffset? currentDateTimeUTC;
        private float timer;

        public DateTime? CurrentDateTime => currentDateTime;
        public DateTimeOffset? CurrentDateTimeUTC => currentDateTimeUTC;
        public bool Initialized { get; private set; }

        private void Awake()
        {
            // The task is not awaited, so Awake returns at once and the fields fill in later.
            RequestDateTime();
        }

        private async Task RequestDateTime()
        {
            currentDateTime = await Connectivity.GetNistTimeAsync();
            // The UTC copy is derived from the same result and stays null when no time came back.
            currentDateTimeUTC = currentDateTime.HasValue ? new DateTimeOffset(currentDateTime.Value).ToUniversalTime() : null;
            Initialized = true;
        }

        private void Update()
        {
            if (!currentDateTime.HasValue)
            {
                return;
            }

            timer += Time.deltaTime;

            // Example: frames of 0.6 s reach 1.2, so one second is added and 0.2 carries over; at
            // most one second is added per frame.
            if (timer >= 1.0f)
            {
                timer -= 1f;
                UpdateTime();
            }
        }

        private void UpdateTime()
        {
            currentDateTime = currentDateTime.Value.Add(new TimeSpan(0, 0, 1));
            // Both values advance together so they stay one second apart from nothing.
            currentDateTimeUTC = currentDateTimeUTC.Value.Add(new TimeSpan(0, 0, 1));
        }
    }
}
