using System;
using UnityEngine;

namespace TerraScape.TickSystem
{
    /// <summary>
    /// A tick of the TimeTickSystem: it calls its listeners a set number of times per second, or every frame when the rate is 0.
    /// </summary>
    [Serializable]
    public class CustomTick
    {
        [SerializeField] private TickType tickType;
        [SerializeField, Tooltip("0 = every frame")] private float ticksPerSec;

        [NonSerialized] private float timer;

        public Action onTick;

        public CustomTick()
        {
        }

        public CustomTick(TickType tickType, float ticksPerSec)
        {
            this.tickType = tickType;
            this.ticksPerSec = ticksPerSec;
        }

        public TickType TickType => tickType;

        public float GetTicksPerSec => ticksPerSec > 0f ? ticksPerSec : 1f / Mathf.Max(Time.deltaTime, 0.0001f);

        public void Advance(float deltaTime)
        {
            if (ticksPerSec <= 0f)
            {
                onTick?.Invoke();
                return;
            }

            timer += deltaTime;
            float interval = 1f / ticksPerSec;
            if (timer >= interval)
            {
                timer %= interval;
                onTick?.Invoke();
            }
        }
    }
}
